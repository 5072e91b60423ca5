// Stand-in for the Unity engine (Time, Input, Debug, Application, PlayerPrefs, SystemInfo, Screen):
// not Unity, only what the project's scripts call. The host sets keys and the mouse through Input.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Holds the clock, key and mouse state, log routing, in-memory settings and fixed device and
    /// screen facts; the host calls Time.BeginFrame and Input.EndFrame each frame, and each
    /// ResetState restores starting values.
    /// </summary>
    public static class Time
    {
        static float scaledTime, unscaled, delta, unscaledDelta;
        internal static bool inFixedStep;

        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        public static int frameCount { get; private set; }

        public static float time { get { return scaledTime; } }
        public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : delta; } }
        public static float unscaledDeltaTime { get { return unscaledDelta; } }
        public static float unscaledTime { get { return unscaled; } }
        /// <summary>
        /// Unlike Unity, where this is real elapsed time, here it only sums the frame deltas passed
        /// to BeginFrame.
        /// </summary>
        public static float realtimeSinceStartup { get { return unscaled; } }

        internal static void BeginFrame(float dt)
        {
            frameCount++;
            unscaledDelta = dt;
            unscaled += dt;
            delta = dt * timeScale;
            scaledTime += delta;
        }

        internal static void ResetState()
        {
            scaledTime = unscaled = delta = unscaledDelta = 0;
            timeScale = 1f;
            frameCount = 0;
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadEnter = 271, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        public static Vector3 mousePosition;

        /// <summary>Host side: the key goes down before the next frame.</summary>
        public static void PressKey(KeyCode key)
        {
            if (held.Add(key)) down.Add(key);
        }

        /// <summary>Host side: the key comes up before the next frame.</summary>
        public static void ReleaseKey(KeyCode key)
        {
            held.Remove(key);
        }

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return down.Contains(KeyCode.Mouse0 + button); }
        public static bool anyKey { get { return held.Count > 0; } }

        internal static void EndFrame()
        {
            down.Clear();
        }

        internal static void ResetState()
        {
            held.Clear();
            EndFrame();
            mousePosition = Vector3.zero;
        }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public static void Log(object message) { Application.Publish(Convert.ToString(message), Environment.StackTrace, LogType.Log); }
        /// <summary>
        /// The context argument is dropped here; Unity uses it to link the message to an object.
        /// </summary>
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Application.Publish(Convert.ToString(message), Environment.StackTrace, LogType.Warning); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Application.Publish(Convert.ToString(message), Environment.StackTrace, LogType.Error); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception e) { Application.Publish(e.GetType().Name + ": " + e.Message, e.StackTrace ?? "", LogType.Exception); }
        /// <summary>
        /// These draw nothing in this stub; Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        static LogCallback registered;

        public static event LogCallback logMessageReceived;

        public static bool isEditor = true;
        public static bool isPlaying = true;
        public static bool isMobilePlatform = false;
        public static string absoluteURL = "";
        public static RuntimePlatform platform = RuntimePlatform.LinuxEditor;
        public static int targetFrameRate = -1;
        public static string version = "1.0";

        /// <summary>The stand-in's data folder is the program's output folder.</summary>
        public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
        public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }

        public static void RegisterLogCallback(LogCallback handler) { registered = handler; }

        public static void Quit() { Host.SendToAll("OnApplicationQuit"); }

        internal static void Publish(string condition, string stackTrace, LogType type)
        {
            registered?.Invoke(condition, stackTrace, type);
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }

        internal static void ResetState()
        {
            registered = null;
            logMessageReceived = null;
            absoluteURL = "";
            isEditor = true;
            platform = RuntimePlatform.LinuxEditor;
        }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values live only in memory for the process, unlike Unity, which writes them to disk.
        /// </summary>
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out var v) && v is int i ? i : defaultValue; }
        public static void SetInt(string key, int value) { values[key] = value; }
        public static void SetString(string key, string value) { values[key] = value; }
        public static void DeleteAll() { values.Clear(); }
    }

    public enum DeviceType { Unknown, Handheld, Console, Desktop }

    public enum OperatingSystemFamily { Other, MacOSX, Windows, Linux }

    public static class SystemInfo
    {
        public static DeviceType deviceType { get { return DeviceType.Desktop; } }
        public static string deviceModel { get { return Environment.MachineName; } }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
        public static OperatingSystemFamily operatingSystemFamily
        {
            get { return OperatingSystem.IsWindows() ? OperatingSystemFamily.Windows : OperatingSystem.IsMacOS() ? OperatingSystemFamily.MacOSX : OperatingSystem.IsLinux() ? OperatingSystemFamily.Linux : OperatingSystemFamily.Other; }
        }
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
        public static string processorType { get { return System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture.ToString(); } }
        public static int processorFrequency { get { return 0; } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed, settable numbers here; in Unity width and height are read-only and report the
        /// real window.
        /// </summary>
        public static int width = 1920;
        public static int height = 1080;
    }
}
