using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The start: what Unity runs first. Loads the first scene, runs the frame loop in real time, passes
/// console keys to Input, one a frame (characters go into the focused input field, as typing does), and
/// prints the log and each scene it loads. Stops on Ctrl+C, when its input ends (one second later), or
/// after the seconds given as its argument.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        double limit = args.Length > 0 ? double.Parse(args[0], CultureInfo.InvariantCulture) : double.MaxValue;
        Application.logMessageReceived += (message, stack, type) => Console.WriteLine("[" + type + "] " + message);
        SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine("Scene loaded: " + scene.name);
        Scenes.Register();
        Host.LoadFirstScene(Scenes.First);

        var keys = new ConcurrentQueue<char>();
        double endAt = limit;
        var clock = Stopwatch.StartNew();
        var reader = new Thread(() =>
        {
            if (!Console.IsInputRedirected)
            {
                while (true) keys.Enqueue(Console.ReadKey(true).KeyChar);
            }
            int c;
            while ((c = Console.In.Read()) >= 0) keys.Enqueue((char)c);
            endAt = Math.Min(endAt, clock.Elapsed.TotalSeconds + 1);
        }) { IsBackground = true };
        reader.Start();

        double last = 0;
        var released = new System.Collections.Generic.List<KeyCode>();
        while (clock.Elapsed.TotalSeconds < endAt)
        {
            foreach (var k in released) Input.ReleaseKey(k);
            released.Clear();
            if (keys.TryDequeue(out var typed) && !TypeInto(typed))
            {
                var key = ToKeyCode(typed);
                if (key != KeyCode.None) { Input.PressKey(key); released.Add(key); }
            }
            double now = clock.Elapsed.TotalSeconds;
            Host.Step((float)(now - last));
            last = now;
            Thread.Sleep(16);
        }
    }

    /// <summary>A printable character or backspace edits the focused input field; with none focused, the
    /// first one is clicked first. Returns false when the scene has no input field.</summary>
    static bool TypeInto(char c)
    {
        var fields = UnityEngine.Object.FindObjectsOfType<InputField>();
        if (fields.Length == 0 || (c < ' ' && c != '\b')) return false;
        var field = Array.Find(fields, f => f.isFocused);
        if (field == null)
        {
            field = fields[0];
            field.OnPointerClick(new PointerEventData(EventSystem.current));
        }
        field.text = c == '\b' ? field.text.Substring(0, Math.Max(0, field.text.Length - 1)) : field.text + c;
        return true;
    }

    static KeyCode ToKeyCode(char c)
    {
        if (c == ' ') return KeyCode.Space;
        if (c == '\n' || c == '\r') return KeyCode.Return;
        if (c == '\t') return KeyCode.Tab;
        if (c == '\b') return KeyCode.Backspace;
        if (c >= '0' && c <= '9') return KeyCode.Alpha0 + (c - '0');
        c = char.ToLowerInvariant(c);
        if (c >= 'a' && c <= 'z') return KeyCode.A + (c - 'a');
        return KeyCode.None;
    }
}
