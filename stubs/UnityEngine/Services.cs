// A stand-in for the Unity engine: time, gamepad input, logging and layer names.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        // Set by the frame loop
        public static float deltaTime { get; internal set; }
    }

    /// <summary>The gamepad, set from outside: axes by name and the buttons held, by name.</summary>
    public static class Input
    {
        public static readonly Dictionary<string, float> Axes = new Dictionary<string, float>();
        public static readonly HashSet<string> Held = new HashSet<string>();
        internal static HashSet<string> _heldLastFrame = new HashSet<string>();

        public static float GetAxis(string axisName)
        {
            return Axes.TryGetValue(axisName, out float value) ? value : 0f;
        }

        public static bool GetKeyDown(string name)
        {
            return Held.Contains(name) && !_heldLastFrame.Contains(name);
        }

        public static bool GetKeyUp(string name)
        {
            return !Held.Contains(name) && _heldLastFrame.Contains(name);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            System.Console.Error.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            System.Console.Error.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            System.Console.Error.WriteLine("Error: " + message);
        }

        // There is no editor to pause
        public static void Break()
        {
            System.Console.Error.WriteLine("Debug.Break");
        }
    }

    public static class LayerMask
    {
        // ProjectSettings/TagManager.asset, next to the build output, read once
        static readonly string[] _tagManager = File.ReadAllLines(Path.Combine(System.AppContext.BaseDirectory, "ProjectSettings", "TagManager.asset"));

        // The index in the file's layer list; -1 for a name it lacks
        public static int NameToLayer(string layerName)
        {
            int first = System.Array.IndexOf(_tagManager, "  layers:") + 1;
            for (int i = first; first > 0 && i < _tagManager.Length && _tagManager[i].StartsWith("  -"); i++)
            {
                if (_tagManager[i].Substring(3).Trim() == layerName)
                {
                    return i - first;
                }
            }
            return -1;
        }
    }
}
