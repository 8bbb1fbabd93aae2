// Replacement for the HOTween tween library: HOTween, TweenParms, Tweener, Sequence and their enums, ticked by the engine's frame loop.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Holoville.HOTween {
    public enum EaseType {
        EaseInSine, EaseInOutSine, EaseOutQuad
    }

    public enum LoopType { Restart, Yoyo }

    public class TweenDelegate {
        public delegate void TweenCallback();
    }

    public interface IHOTweenComponent {
    }

    public abstract class ABSTweenComponent : IHOTweenComponent {
        internal float delay, loopDuration;
        internal int loops = 1;
        internal LoopType loopType;
        internal TweenDelegate.TweenCallback onComplete;
        internal bool killed, complete, paused, started, inSequence;
        internal float elapsed, waited;

        public float fullDuration { get { return loops < 0 ? float.PositiveInfinity : loopDuration * loops; } }

        public virtual void Play() {
            paused = false;
            if (!inSequence && !complete && !killed) HOTween.Add(this);
        }
        public void Kill() {
            killed = true;
            HOTween.running.Remove(this);
        }

        internal void Tick(float dt) {
            if (waited < delay) {
                waited += dt;
                if (waited < delay) return;
                dt = waited - delay;
            }
            GoTo(elapsed + dt);
        }

        /// <summary>Moves to time t of the whole tween (all loops); completes at the end.</summary>
        internal void GoTo(float t) {
            if (killed || complete) return;
            if (!started) {
                started = true;
                Begin();
            }
            elapsed = Math.Min(t, fullDuration);
            if (killed) return;
            float local = elapsed;
            bool backwards = false;
            if (loopDuration > 0 && elapsed < fullDuration) {
                int loop = (int)(elapsed / loopDuration);
                local = elapsed - loop * loopDuration;
                backwards = loopType == LoopType.Yoyo && loop % 2 == 1;
            } else if (loopDuration > 0) {
                local = loopDuration;
                backwards = loopType == LoopType.Yoyo && loops % 2 == 0;
            }
            Apply(backwards ? loopDuration - local : local);
            if (elapsed >= fullDuration && !killed) {
                complete = true;
                HOTween.running.Remove(this);
                if (onComplete != null) onComplete();
            }
        }

        internal virtual void Begin() { }
        internal abstract void Apply(float t);
    }

    public class TweenParms {
        internal List<KeyValuePair<string, object>> props = new List<KeyValuePair<string, object>>();
        internal List<bool> relative = new List<bool>();
        internal EaseType ease = EaseType.EaseOutQuad;
        internal float delay;
        internal int loops = 1;
        internal LoopType loopType;
        internal TweenDelegate.TweenCallback onComplete;

        public TweenParms Prop(string p_propName, object p_endVal) { return Prop(p_propName, p_endVal, false); }
        public TweenParms Prop(string p_propName, object p_endVal, bool p_isRelative) {
            props.Add(new KeyValuePair<string, object>(p_propName, p_endVal));
            relative.Add(p_isRelative);
            return this;
        }
        public TweenParms Ease(EaseType p_easeType) { ease = p_easeType; return this; }
    }

    public class Tweener : ABSTweenComponent {
        readonly object target;
        readonly TweenParms parms;
        MemberInfo[] members;
        object[] from, to;

        internal Tweener(object target, float duration, TweenParms parms) {
            this.target = target;
            this.parms = parms;
            loopDuration = duration;
            delay = parms.delay;
            loops = parms.loops;
            loopType = parms.loopType;
            onComplete = parms.onComplete;
        }

        bool TargetGone { get { return target is UnityEngine.Object && (UnityEngine.Object)target == null; } }

        internal override void Begin() {
            if (TargetGone) {
                Kill();
                return;
            }
            int n = parms.props.Count;
            members = new MemberInfo[n];
            from = new object[n];
            to = new object[n];
            for (int i = 0; i < n; i++) {
                string name = parms.props[i].Key;
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
                members[i] = (MemberInfo)target.GetType().GetProperty(name, flags) ?? target.GetType().GetField(name, flags);
                if (members[i] == null) throw new ArgumentException("HOTween: no property or field '" + name + "' on " + target);
                from[i] = Get(members[i]);
                to[i] = parms.relative[i] ? Mix(from[i], parms.props[i].Value, 1, true) : parms.props[i].Value;
            }
        }

        internal override void Apply(float t) {
            if (killed) return;
            if (TargetGone) {
                Kill();
                return;
            }
            float f = loopDuration <= 0 ? 1 : HOTween.Ease(parms.ease, Mathf.Clamp01(t / loopDuration));
            for (int i = 0; i < members.Length; i++) Set(members[i], t >= loopDuration ? to[i] : Mix(from[i], to[i], f, false));
        }

        object Get(MemberInfo m) { return m is PropertyInfo ? ((PropertyInfo)m).GetValue(target, null) : ((FieldInfo)m).GetValue(target); }

        void Set(MemberInfo m, object v) {
            PropertyInfo p = m as PropertyInfo;
            if (p != null) p.SetValue(target, Convert(v, p.PropertyType), null);
            else ((FieldInfo)m).SetValue(target, Convert(v, ((FieldInfo)m).FieldType));
        }

        static object Convert(object v, Type type) {
            if (v is Vector2 && type == typeof(Vector3)) return (Vector3)(Vector2)v;
            if (v is Vector3 && type == typeof(Vector2)) return (Vector2)(Vector3)v;
            if (type.IsPrimitive && v.GetType() != type) return System.Convert.ChangeType(v, type);
            return v;
        }

        // add: a + b; otherwise a lerp from a to b by f (unclamped, for overshooting eases)
        static object Mix(object a, object b, float f, bool add) {
            if (a is Vector2) a = (Vector3)(Vector2)a;
            if (b is Vector2) b = (Vector3)(Vector2)b;
            if (a is Vector3) {
                Vector3 x = (Vector3)a, y = (Vector3)b;
                return add ? x + y : x + (y - x) * f;
            }
            if (a is Color) {
                Color x = (Color)a, y = (Color)b;
                return add ? x + y : x + (y - x) * f;
            }
            if (a is Quaternion) return Quaternion.Slerp((Quaternion)a, (Quaternion)b, f);
            float fa = System.Convert.ToSingle(a), fb = System.Convert.ToSingle(b);
            return add ? fa + fb : fa + (fb - fa) * f;
        }
    }

    public class Sequence : ABSTweenComponent {
        readonly List<KeyValuePair<float, object>> items = new List<KeyValuePair<float, object>>();
        readonly HashSet<object> called = new HashSet<object>();

        public Sequence() { paused = true; }

        public float Append(IHOTweenComponent p_twMember) {
            ABSTweenComponent c = (ABSTweenComponent)p_twMember;
            c.inSequence = true;
            HOTween.running.Remove(c);
            items.Add(new KeyValuePair<float, object>(loopDuration, c));
            loopDuration += c.delay + c.fullDuration;
            return loopDuration;
        }

        internal override void Begin() { }

        internal override void Apply(float t) {
            foreach (KeyValuePair<float, object> item in items.ToArray()) {
                if (killed || t < item.Key) break;
                ABSTweenComponent c = item.Value as ABSTweenComponent;
                if (c != null && t - item.Key < c.delay) break;
                if (c != null) c.GoTo(t - item.Key - c.delay);
                else if (called.Add(item.Value)) ((TweenDelegate.TweenCallback)item.Value)();
            }
        }
    }

    public static class HOTween {
        internal static List<ABSTweenComponent> running = new List<ABSTweenComponent>();

        static HOTween() { Host.FrameUpdate += Update; }

        internal static void Add(ABSTweenComponent t) { if (!running.Contains(t)) running.Add(t); }

        static void Update(float dt) {
            foreach (ABSTweenComponent t in running.ToArray())
                if (!t.killed && !t.complete && !t.paused) t.Tick(dt);
            running.RemoveAll(t => t.killed || t.complete);
        }

        public static Tweener To(object p_target, float p_duration, TweenParms p_parms) {
            Tweener t = new Tweener(p_target, p_duration, p_parms);
            Add(t);
            return t;
        }

        internal static float Ease(EaseType e, float t) {
            switch (e) {
                case EaseType.EaseInSine: return 1 - Mathf.Cos(t * Mathf.PI / 2);
                case EaseType.EaseInOutSine: return -0.5f * (Mathf.Cos(Mathf.PI * t) - 1);
                case EaseType.EaseOutQuad: return -t * (t - 2);
                default: return t;
            }
        }
    }
}
