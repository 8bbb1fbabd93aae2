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

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static Object Load(string path, Type systemTypeInstance) {
            Object found = Assets(path).FirstOrDefault(o => systemTypeInstance.IsInstanceOfType(o));
            if (found == null && systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) found = ReadText(path);
            return found;
        }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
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

        public static void UnloadAsset(Object assetToUnload) { }
    }

    public static class Application {
        static string dataPath_ = Path.Combine(Path.GetTempPath(), "ParkGame");

        public static bool isEditor { get; set; }
        public static bool isPlaying { get { return true; } }
        public static int targetFrameRate { get; set; }
        public static string loadedLevelName { get; internal set; } = "";
        public static int loadedLevel { get; internal set; }
        public static int levelCount { get { return Host.sceneNames.Count; } }

        public static string persistentDataPath {
            get {
                Directory.CreateDirectory(dataPath_);
                return dataPath_;
            }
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
        public static float timeSinceLevelLoad { get { return (float)(Host.time - Host.levelLoadTime); } }
        public static float realtimeSinceStartup { get { return (float)Host.time; } }
        public static int frameCount { get; internal set; }

        static Time() { fixedDeltaTime = 0.02f; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input {
        public static Touch[] touches { get { return (Touch[])Host.touches.Clone(); } }
        public static int touchCount { get { return Host.touches.Length; } }
        public static Touch GetTouch(int index) { return Host.touches[index]; }
        public static bool multiTouchEnabled { get; set; }
        public static Vector3 mousePosition { get { return Vector3.zero; } }
        public static bool GetMouseButton(int button) { return false; }
        public static bool GetMouseButtonDown(int button) { return false; }
        public static bool GetMouseButtonUp(int button) { return false; }
    }

    public static class Debug {
        public static bool isDebugBuild { get { return true; } }

        public static void Log(object message) { Console.Out.WriteLine(message); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Console.Out.WriteLine("Warning: " + message); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception exception) { Console.Error.WriteLine(exception); }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0) { }
    }

    public sealed class Random {
        static int m_Seed = Environment.TickCount;
        static System.Random rng = new System.Random(m_Seed);

        public static int seed {
            get { return m_Seed; }
            set { m_Seed = value; rng = new System.Random(value); }
        }

        public static float value { get { return (float)rng.Next(0, 0x1000001) / 0x1000000; } }
        public static float Range(float min, float max) { return min + (max - min) * value; }
        public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
        public static Vector2 insideUnitCircle {
            get {
                float a = Range(0f, 2 * Mathf.PI), r = Mathf.Sqrt(value);
                return new Vector2(Mathf.Cos(a) * r, Mathf.Sin(a) * r);
            }
        }
    }
}
