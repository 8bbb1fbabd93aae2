// Stand-in for the Unity engine: Object, GameObject, Component, Behaviour, MonoBehaviour, coroutines and attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    public class Object {
        static int nextId;
        internal int id = ++nextId;
        internal bool destroyed;
        string m_Name = "";

        public string name { get { return GetName(); } set { SetName(value); } }
        internal virtual string GetName() { return m_Name; }
        internal virtual void SetName(string value) { m_Name = value; }

        internal Object Copy() {
            Object o = (Object)MemberwiseClone();
            o.id = ++nextId;
            return o;
        }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public static bool operator ==(Object a, Object b) {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static void Destroy(Object obj) { Destroy(obj, 0); }
        public static void Destroy(Object obj, float t) {
            if (!IsNull(obj)) Host.destroyQueue.Add(new KeyValuePair<Object, double>(obj, Host.time + t));
        }
        public static void DestroyImmediate(Object obj) { Host.DestroyNow(obj); }

        /// <summary>
        /// Only the one-argument forms of Instantiate exist here, and both pass no placement to
        /// Host.Clone. Unity also offers forms that take a position and rotation, or a parent.
        /// </summary>
        public static Object Instantiate(Object original) { return Host.Clone(original, null); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Host.Clone(original, null); }

        public static Object[] FindObjectsOfType(Type type) {
            List<Object> found = new List<Object>();
            if (type == typeof(GameObject)) found.AddRange(Host.objects.Where(g => g.Live));
            else found.AddRange(Host.components.Where(c => c.Live && type.IsInstanceOfType(c)).Cast<Object>());
            Array a = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++) a.SetValue(found[i], i);
            return (Object[])a;
        }
        public static T[] FindObjectsOfType<T>() where T : Object { return (T[])FindObjectsOfType(typeof(T)); }
        public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
    }

    public sealed class GameObject : Object {
        internal List<Component> components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_Active = true, hidden;

        public string tag = "Untagged";
        public int layer;

        public GameObject(string name, params Type[] components) {
            this.name = name;
            hidden = Host.prefabDepth > 0;
            Host.objects.Add(this);
            m_Transform = new Transform();
            Attach(m_Transform);
            foreach (Type t in components) AddComponent(t);
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeInHierarchy {
            get { return m_Active && (m_Transform.m_Parent == null || m_Transform.m_Parent.gameObject.activeInHierarchy); }
        }
        internal bool Live { get { return !destroyed && !hidden && activeInHierarchy; } }

        public void SetActive(bool value) {
            if (value != m_Active) Host.ChangeActivation(this, () => m_Active = value);
        }

        internal void Attach(Component c) {
            c.m_GameObject = this;
            components.Add(c);
            Host.components.Add(c);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type) {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type t in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                    if (t != null && GetComponent(t) == null) AddComponent(t);
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (Live) Host.Activate(c);
            return c;
        }

        public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c)); }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(string type) {
            return components.FirstOrDefault(c => {
                for (Type t = c.GetType(); t != null; t = t.BaseType) if (t.Name == type) return true;
                return c.GetType().GetInterfaces().Any(i => i.Name == type);
            });
        }
        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) {
            List<T> list = new List<T>();
            Collect(list, includeInactive);
            return list.ToArray();
        }
        void Collect<T>(List<T> list, bool includeInactive) {
            if (!includeInactive && !activeInHierarchy) return;
            list.AddRange(components.OfType<T>());
            foreach (Transform child in m_Transform.children) child.gameObject.Collect(list, includeInactive);
        }
        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }

        public static GameObject Find(string name) {
            if (name.Contains("/")) {
                string[] parts = name.Trim('/').Split(new[] { '/' }, 2);
                GameObject root = Host.objects.FirstOrDefault(g => g.Live && g.m_Transform.m_Parent == null && g.name == parts[0]);
                Transform t = root == null ? null : parts.Length > 1 ? root.m_Transform.Find(parts[1]) : root.m_Transform;
                return t != null && t.gameObject.Live ? t.gameObject : null;
            }
            return Host.objects.FirstOrDefault(g => g.Live && g.name == name);
        }
    }

    public class Component : Object {
        internal GameObject m_GameObject;
        internal bool awoken, started;

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject.m_Transform; } }
        internal override string GetName() { return m_GameObject == null ? base.GetName() : m_GameObject.name; }
        internal override void SetName(string value) { if (m_GameObject == null) base.SetName(value); else m_GameObject.name = value; }
        internal bool Live { get { return !destroyed && m_GameObject.Live; } }
        internal virtual void OnEngineEnable() { }
        internal virtual void OnEngineDisable() { }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public Component GetComponent(string type) { return m_GameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
        public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
    }

    public class Behaviour : Component {
        internal bool m_Enabled = true;

        public bool enabled {
            get { return m_Enabled; }
            set {
                if (value == m_Enabled) return;
                m_Enabled = value;
                if (!Live || !awoken) return;
                if (value) {
                    Host.Send(this, "OnEnable");
                    OnEngineEnable();
                } else {
                    Host.Send(this, "OnDisable");
                    OnEngineDisable();
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour {
        public static void print(object message) { Debug.Log(message); }

        public Coroutine StartCoroutine(IEnumerator routine) { return StartCoroutine(routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value) {
            MethodInfo m = Host.FindMethod(GetType(), methodName, value == null ? 0 : 1) ?? Host.FindMethod(GetType(), methodName, 1);
            if (m == null) {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            object[] args = m.GetParameters().Length == 0 ? null : new[] { value };
            return StartCoroutine((IEnumerator)m.Invoke(this, args), methodName);
        }
        Coroutine StartCoroutine(IEnumerator routine, string methodName) {
            if (!Live) {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { owner = this, routine = routine, method = methodName ?? "" };
            Host.coroutines.Add(co);
            co.Advance();
            return co;
        }

        /// <summary>
        /// Coroutines can be stopped only by method name here. Unity's StopCoroutine also accepts
        /// the Coroutine or the IEnumerator that was started.
        /// </summary>
        public void StopCoroutine(string methodName) { Stop(c => c.method == methodName); }
        public void StopAllCoroutines() { Stop(c => true); }
        internal void Stop(Func<Coroutine, bool> which) {
            foreach (Coroutine c in Host.coroutines) if (c.owner == this && which(c)) c.done = true;
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string method = "";
        internal bool done;
        internal object wait;
        internal int frame;
        internal double until;

        internal bool Ready {
            get {
                if (wait is Coroutine) return ((Coroutine)wait).done;
                return Time.frameCount > frame && Host.time + 1e-5 >= until;
            }
        }

        internal void Advance() {
            try {
                if (!routine.MoveNext()) {
                    done = true;
                    return;
                }
            } catch (Exception e) {
                done = true;
                Host.Report(e);
                return;
            }
            wait = routine.Current;
            frame = Time.frameCount;
            until = wait is WaitForSeconds ? Host.time + ((WaitForSeconds)wait).seconds : 0;
            if (wait is IEnumerator) wait = owner.StartCoroutine((IEnumerator)wait);
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute {
        public Type m_Type0, m_Type1, m_Type2;
        /// <summary>
        /// Only the one-type constructor exists, so m_Type1 and m_Type2 always stay null. Unity's
        /// RequireComponent also has two-type and three-type constructors that fill them.
        /// </summary>
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    /// <summary>
    /// Only the parameterless constructor is defined here. Unity's UnityException also has
    /// constructors that take a message, and a message with an inner exception.
    /// </summary>
    public class UnityException : Exception {
    }
}
