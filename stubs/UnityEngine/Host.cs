// Stand-in for the Unity engine: Host, the driver for the host's part (frame loop, scenes, resources, touches).
// Host is not Unity API: the program or test that plays the engine's part calls it.
//
// - RunFrame(dt): the destroys asked for between frames, Start for components not yet started,
//   FixedUpdate, Update, coroutines, the FrameUpdate event (tweens), LateUpdate, the destroys that are
//   due, then a LoadLevel asked for during the frame.
// - RegisterScene(name, build): Application.LoadLevel(name) destroys every scene object (not prefabs)
//   and runs build; AddComponent runs Awake at once as usual, Start follows on the next frame.
//   LoadLevel asked for during a frame or a build happens once that is over, otherwise at once.
// - Prefabs: GameObjects created inside CreatePrefab(path, build) (or handed to SetResource) are hidden:
//   no life cycle, not found by Find/FindObjectsOfType/raycasts, not listed, kept across LoadLevel.
//   Instantiate of one gives a live scene object.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    public static class Host {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Component> components = new List<Component>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<KeyValuePair<Object, double>> destroyQueue = new List<KeyValuePair<Object, double>>();
        internal static Dictionary<string, Object[]> resources = new Dictionary<string, Object[]>();
        internal static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static List<string> sceneNames = new List<string>();
        internal static Touch[] touches = new Touch[0];
        internal static double time, levelLoadTime;
        internal static int prefabDepth;
        static bool inFrame, building;
        static string pendingLevel;
        static Dictionary<Tuple<Type, string, int>, MethodInfo> methods = new Dictionary<Tuple<Type, string, int>, MethodInfo>();

        /// <summary>Raised once a frame after the coroutines, with the frame's length; tweens tick on it.</summary>
        public static event Action<float> FrameUpdate;

        /// <summary>The last exception thrown by a game message or coroutine (they are logged and the frame goes on).</summary>
        public static Exception LastException;

        /// <summary>Live scene objects in creation order.</summary>
        public static IEnumerable<GameObject> SceneObjects { get { return objects.Where(g => !g.destroyed && !g.hidden).ToArray(); } }
        public static IEnumerable<GameObject> Roots { get { return SceneObjects.Where(g => g.transform.m_Parent == null); } }

        public static void RunFrame(float deltaTime = 1f / 60f) {
            inFrame = true;
            Time.frameCount++;
            Time.deltaTime = deltaTime;
            // Time.fixedDeltaTime is set to each frame's length here, and FixedUpdate below runs
            // exactly once per RunFrame. Unity keeps a separate fixed timestep and may run
            // FixedUpdate zero, one or several times in one frame.
            Time.fixedDeltaTime = deltaTime;
            time += deltaTime;
            // Objects destroyed between frames (while a scene was built) are gone before any Start.
            ProcessDestroys();
            foreach (MonoBehaviour mb in Behaviours())
                if (!mb.started && mb.awoken && mb.enabled && mb.Live) {
                    mb.started = true;
                    Send(mb, "Start");
                }
            Call("FixedUpdate");
            Call("Update");
            foreach (Coroutine co in coroutines.ToArray()) {
                if (!co.done && (co.owner.destroyed || !co.owner.gameObject.Live)) co.done = true;
                if (!co.done && co.Ready) co.Advance();
            }
            coroutines.RemoveAll(c => c.done);
            try {
                if (FrameUpdate != null) FrameUpdate(deltaTime);
            } catch (Exception e) {
                Report(e);
            }
            Call("LateUpdate");
            ProcessDestroys();
            inFrame = false;
            if (pendingLevel != null) {
                string level = pendingLevel;
                pendingLevel = null;
                LoadScene(level);
            }
        }

        public static void RunFor(float seconds) {
            double end = time + seconds - 1e-6;
            do RunFrame(); while (time < end);
        }

        public static void Quit() {
            foreach (MonoBehaviour mb in Behaviours()) if (mb.Live) Send(mb, "OnApplicationQuit");
        }

        public static void Reset() {
            // objects made by OnDisable/OnDestroy while unloading go too
            for (int pass = 0; pass < 3; pass++)
                foreach (GameObject g in objects.ToArray()) if (g.transform.m_Parent == null) DestroyNow(g);
            foreach (GameObject g in objects) g.destroyed = true;
            foreach (Component c in components) c.destroyed = true;
            objects.Clear();
            components.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            resources.Clear();
            scenes.Clear();
            sceneNames.Clear();
            touches = new Touch[0];
            time = levelLoadTime = 0;
            prefabDepth = 0;
            inFrame = building = false;
            pendingLevel = null;
            LastException = null;
            Time.frameCount = 0;
            Time.deltaTime = 0;
            Application.loadedLevelName = "";
            Application.loadedLevel = 0;
            Application.isEditor = false;
            Screen.Reset();
        }

        public static void RegisterScene(string name, Action build) {
            if (!scenes.ContainsKey(name)) sceneNames.Add(name);
            scenes[name] = build;
        }

        public static void LoadScene(string name) {
            Action build;
            if (!scenes.TryGetValue(name, out build)) {
                Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been registered.");
                return;
            }
            foreach (GameObject g in objects.ToArray())
                if (!g.destroyed && !g.hidden && g.transform.m_Parent == null) DestroyNow(g);
            Application.loadedLevelName = name;
            Application.loadedLevel = sceneNames.IndexOf(name);
            levelLoadTime = time;
            building = true;
            try {
                build();
            } finally {
                building = false;
            }
            // A level asked for while this one was built loads once the build has returned.
            if (pendingLevel != null && !inFrame) {
                string level = pendingLevel;
                pendingLevel = null;
                LoadScene(level);
            }
        }

        internal static void RequestLevel(string name) {
            if (inFrame || building) pendingLevel = name;
            else LoadScene(name);
        }

        public static void SetResource(string path, Object asset) { SetResources(path, asset); }
        public static void SetResources(string path, params Object[] assets) {
            foreach (GameObject g in assets.OfType<GameObject>()) Hide(g);
            resources[path] = assets;
        }

        static void Hide(GameObject g) {
            g.hidden = true;
            foreach (Transform t in g.transform.children) Hide(t.gameObject);
        }

        /// <summary>Makes a prefab: a hidden GameObject named after the path's last part, filled by build, registered at path.</summary>
        public static GameObject CreatePrefab(string path, Action<GameObject> build) {
            prefabDepth++;
            GameObject go;
            try {
                go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
                build(go);
            } finally {
                prefabDepth--;
            }
            SetResource(path, go);
            return go;
        }

        public static void SetTouches(params Touch[] touches) { Host.touches = touches ?? new Touch[0]; }

        static MonoBehaviour[] Behaviours() { return components.OfType<MonoBehaviour>().ToArray(); }

        static void Call(string message) {
            foreach (MonoBehaviour mb in Behaviours()) if (mb.started && mb.enabled && mb.Live) Send(mb, message);
        }

        internal static MethodInfo FindMethod(Type type, string name, int parameters) {
            Tuple<Type, string, int> key = Tuple.Create(type, name, parameters);
            MethodInfo m;
            if (methods.TryGetValue(key, out m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == parameters);
            return methods[key] = m;
        }

        internal static void Send(Component c, string message) {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null) return;
            MethodInfo m = FindMethod(c.GetType(), message, 0);
            if (m == null) return;
            try {
                IEnumerator routine = m.Invoke(c, null) as IEnumerator;
                if (routine != null) mb.StartCoroutine(routine);
            } catch (TargetInvocationException e) {
                Report(e.InnerException);
            }
        }

        internal static void Report(Exception e) {
            LastException = e;
            Debug.LogException(e);
        }

        internal static void Activate(Component c) {
            if (!c.awoken) {
                c.awoken = true;
                Send(c, "Awake");
            }
            if (c.destroyed || !c.Live) return;
            Behaviour b = c as Behaviour;
            if (b != null && !b.m_Enabled) return;
            Send(c, "OnEnable");
            c.OnEngineEnable();
        }

        internal static void Deactivate(Component c) {
            Behaviour b = c as Behaviour;
            if (c.awoken && (b == null || b.m_Enabled)) {
                Send(c, "OnDisable");
                c.OnEngineDisable();
            }
            if (c is MonoBehaviour) ((MonoBehaviour)c).Stop(co => true);
        }

        static List<GameObject> Tree(GameObject g, List<GameObject> list = null) {
            list = list ?? new List<GameObject>();
            list.Add(g);
            foreach (Transform t in g.transform.children) Tree(t.gameObject, list);
            return list;
        }

        /// <summary>Runs change (activation or parenting) and sends Awake/OnEnable/OnDisable to objects whose liveness changed.</summary>
        internal static void ChangeActivation(GameObject root, Action change) {
            List<GameObject> tree = Tree(root);
            bool[] before = tree.Select(g => g.Live).ToArray();
            change();
            for (int i = 0; i < tree.Count; i++) {
                if (tree[i].Live == before[i]) continue;
                foreach (Component c in tree[i].components.ToArray()) {
                    if (before[i]) Deactivate(c);
                    else Activate(c);
                }
            }
        }

        static void ProcessDestroys() {
            for (int pass = 0; pass < 10; pass++) {
                KeyValuePair<Object, double>[] due = destroyQueue.Where(e => e.Value <= time + 1e-6).ToArray();
                if (due.Length == 0) break;
                destroyQueue.RemoveAll(e => e.Value <= time + 1e-6);
                foreach (KeyValuePair<Object, double> e in due) DestroyNow(e.Key);
            }
        }

        internal static void DestroyNow(Object o) {
            if (o == null) return;
            GameObject go = o as GameObject;
            Component comp = o as Component;
            if (go != null) {
                List<GameObject> tree = Tree(go);
                foreach (GameObject g in tree) if (g.Live) foreach (Component c in g.components.ToArray()) Deactivate(c);
                foreach (GameObject g in tree)
                    foreach (Component c in g.components.ToArray()) {
                        if (c.awoken) Send(c, "OnDestroy");
                        c.destroyed = true;
                    }
                foreach (GameObject g in tree) g.destroyed = true;
                if (go.transform.m_Parent != null) go.transform.m_Parent.children.Remove(go.transform);
                objects.RemoveAll(g => g.destroyed);
                components.RemoveAll(c => c.destroyed);
            } else if (comp != null) {
                // Asking to destroy a Transform does nothing here and gives no message. Unity also
                // refuses to destroy a Transform, but it logs an error when asked.
                if (comp is Transform) return;
                if (comp.Live) Deactivate(comp);
                if (comp.awoken) Send(comp, "OnDestroy");
                comp.destroyed = true;
                comp.gameObject.components.Remove(comp);
                components.Remove(comp);
            } else {
                o.destroyed = true;
            }
        }

        // ---- Instantiate ----

        internal static Object Clone(Object original, Action<Transform> place) {
            Component comp = original as Component;
            GameObject source = comp != null ? comp.gameObject : original as GameObject;
            if (source == null) {
                Object copy = original is Material ? new Material((Material)original) : original.Copy();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject clone = CloneTree(source, null, map);
            clone.name = source.name + "(Clone)";
            clone.transform.m_LocalPosition = source.transform.position;
            clone.transform.m_LocalRotation = source.transform.rotation;
            if (place != null) place(clone.transform);
            foreach (KeyValuePair<Object, Object> e in map)
                if (e.Key is Component && !(e.Key is Transform)) CopyFields(e.Key, e.Value, map, 0);
            foreach (GameObject g in Tree(clone))
                if (g.Live) foreach (Component c in g.components.ToArray()) Activate(c);
            return comp != null ? map[comp] : clone;
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map) {
            GameObject dst = new GameObject(src.name) { tag = src.tag, layer = src.layer, m_Active = src.m_Active };
            Transform s = src.transform, t = dst.transform;
            map[src] = dst;
            map[s] = t;
            t.m_LocalPosition = s.m_LocalPosition;
            t.m_LocalRotation = s.m_LocalRotation;
            t.m_LocalScale = s.m_LocalScale;
            if (parent != null) {
                t.m_Parent = parent;
                parent.children.Add(t);
            }
            foreach (Component c in src.components)
                if (!(c is Transform)) {
                    Component d = (Component)Activator.CreateInstance(c.GetType(), true);
                    dst.Attach(d);
                    map[c] = d;
                }
            foreach (Transform child in s.children) CloneTree(child.gameObject, t, map);
            return dst;
        }

        static bool Serializable(Type t) {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]);
            return t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface;
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth) {
            for (Type t = src.GetType(); t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType) {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!engine && (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false) || !Serializable(f.FieldType))) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
                }
            }
        }

        static object CopyValue(object value, Dictionary<Object, Object> map, int depth) {
            if (value == null) return null;
            Object o = value as Object;
            if (!ReferenceEquals(o, null)) {
                Object m;
                return map.TryGetValue(o, out m) ? m : o;
            }
            Type t = value.GetType();
            if (t.IsValueType || value is string) return value;
            Array a = value as Array;
            if (a != null) {
                Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                return copy;
            }
            IList list = value as IList;
            if (list != null) {
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object item in list) copy.Add(CopyValue(item, map, depth));
                return copy;
            }
            if (depth >= 7) return null;
            object obj = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
            CopyFields(value, obj, map, depth + 1);
            return obj;
        }
    }
}
