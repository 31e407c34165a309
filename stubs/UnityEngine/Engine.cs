// Stand-in for the Unity engine: time, input, log, application, screen, resources and attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>A fixed step of 1/60 s a frame; timeScale 0 stops both time and deltaTime.</summary>
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1;
    }

    public enum KeyCode { Space, Return, KeypadEnter, Z }

    public static class Input
    {
        static readonly Queue<KeyCode> presses = new();
        static KeyCode? down;

        /// <summary>The key source: a press is down during the next frame, one press a frame.</summary>
        public static void Press(KeyCode key) { lock (presses) presses.Enqueue(key); }

        internal static void NextFrame() { lock (presses) down = presses.Count > 0 ? presses.Dequeue() : null; }
        internal static void Clear() { lock (presses) presses.Clear(); down = null; }

        public static bool GetKeyDown(KeyCode key) => down == key;
        public static bool GetMouseButtonDown(int button) => false;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
    }

    /// <summary>Product and version come from the program's project file, as Unity's player settings would give them.</summary>
    public static class Application
    {
        static Assembly Program => Assembly.GetEntryAssembly();

        public static string productName => Program?.GetCustomAttribute<AssemblyProductAttribute>()?.Product;
        public static string version => Program?.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion;

        public static void Quit() => PlayerLoop.quit = true;
    }

    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    /// <summary>Reads Resources/PATH.txt beside the program.</summary>
    public static class Resources
    {
        public static Object Load(string path, Type systemTypeInstance)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
            return File.Exists(file) ? new TextAsset { text = File.ReadAllText(file) } : null;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class SpaceAttribute : Attribute
    {
        public SpaceAttribute(float height) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }
}
