// Stand-in for the Unity engine's immediate-mode GUI (GUILayout, GUIUtility), Cursor and UnityException: not
// Unity, only what the project's scripts call. Nothing is drawn. The host clicks a button with
// GUILayout.Click(label); the next Button(label) call, in an OnGUI that the host sends, returns true once.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUILayout
    {
        static readonly List<string> clicks = new List<string>();

        static GUILayout() { Host.resetHooks += clicks.Clear; }

        /// <summary>Host side: a pending click on the button with this label.</summary>
        public static void Click(string text) { clicks.Add(text); }

        public static bool Button(string text) { return clicks.Remove(text); }

        public static void Label(string text) { }

        public static void BeginArea(Rect screenRect) { }

        public static void EndArea() { }

        public static void BeginVertical(string style) { }

        public static void EndVertical() { }

        public static void BeginHorizontal() { }

        public static void EndHorizontal() { }
    }

    public static class GUIUtility
    {
        public static void RotateAroundPivot(float angle, Vector2 pivotPoint) { }
    }

    public enum CursorMode { Auto }

    public static class Cursor
    {
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { }
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }
}
