// Stand-in for the Unity engine: Resources, Application, Screen, Time, Input and touches, Debug, Random.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine {
    public static class Resources {
        static readonly string[] textExtensions = { ".txt", ".xml", ".json", ".bytes", ".csv" };

        static IEnumerable<Object> Assets(string path) {
            Object[] items;
            if (Host.resources.TryGetValue(path, out items)) return items;
            return Enumerable.Empty<Object>();
        }

        static TextAsset ReadText(string path) {
            foreach (string ext in textExtensions) {
                string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ext);
                if (File.Exists(file)) return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) };
            }
            return null;
        }

        /// <summary>
        /// Besides the host's registered assets, a request that a TextAsset can satisfy falls back
        /// to a file with one of the listed extensions in a Resources folder under
        /// AppContext.BaseDirectory, whereas Unity reads only built resources.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance) {
            Object found = Assets(path).FirstOrDefault(o => systemTypeInstance.IsInstanceOfType(o));
            if (found == null && systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) found = ReadText(path);
            return found;
        }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object[] LoadAll(string path, Type systemTypeInstance) {
            string folder = path.TrimEnd('/') + "/";
            List<Object> all = Assets(path).ToList();
            foreach (KeyValuePair<string, Object[]> e in Host.resources)
                if (path == "" || e.Key.StartsWith(folder)) all.AddRange(e.Value);
            Object[] matching = all.Where(o => systemTypeInstance.IsInstanceOfType(o)).Distinct().ToArray();
            Array a = Array.CreateInstance(systemTypeInstance, matching.Length);
            Array.Copy(matching, a, matching.Length);
            return (Object[])a;
        }
        public static T[] LoadAll<T>(string path) where T : Object { return (T[])LoadAll(path, typeof(T)); }

        /// <summary>
        /// Empty here; Unity frees the asset's memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }
    }

    public static class Application {
        static string dataPath_ = Path.Combine(Path.GetTempPath(), "ParkGame");

        public static bool isEditor { get; set; }
        public static string loadedLevelName { get; internal set; } = "";
        public static int loadedLevel { get; internal set; }

        public static string persistentDataPath {
            get {
                Directory.CreateDirectory(dataPath_);
                return dataPath_;
            }
            // Unity's persistentDataPath is read-only; this stub allows setting it and creates the
            // folder on each read.
            set { dataPath_ = value; }
        }

        public static void LoadLevel(string name) { Host.RequestLevel(name); }
        public static void LoadLevel(int index) { Host.RequestLevel(Host.sceneNames[index]); }
    }

    public static class Screen {
        public static int width { get; set; }
        public static int height { get; set; }
        public static float dpi { get; set; }

        static Screen() { Reset(); }

        internal static void Reset() {
            width = 1024;
            height = 768;
            dpi = 132;
        }
    }

    public static class Time {
        public static float time { get { return (float)Host.time; } }
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; }
        public static int frameCount { get; internal set; }

        static Time() { fixedDeltaTime = 0.02f; }
    }

    /// <summary>
    /// Unity's TouchPhase also has Stationary, between Moved and Ended, so the numeric values of
    /// Ended and Canceled differ too.
    /// </summary>
    public enum TouchPhase { Began, Moved, Ended, Canceled }

    public struct Touch {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input {
        public static int touchCount { get { return Host.touches.Length; } }
        public static Touch GetTouch(int index) { return Host.touches[index]; }
    }

    public static class Debug {
        public static void Log(object message) { Console.Out.WriteLine(message); }
        public static void LogWarning(object message) { Console.Out.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
        public static void LogException(Exception exception) { Console.Error.WriteLine(exception); }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0) { }
    }

    public sealed class Random {
        static int m_Seed = Environment.TickCount;
        static System.Random rng = new System.Random(m_Seed);

        public static float value { get { return (float)rng.Next(0, 0x1000001) / 0x1000000; } }
        public static float Range(float min, float max) { return min + (max - min) * value; }
        public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
    }
}
