// Replacement for the HOTween tween library: HOTween, TweenParms, Tweener, Sequence and EaseType, ticked by the engine's frame loop.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Holoville.HOTween {
    public enum EaseType {
        /// <summary>
        /// This stub has only three ease types, while HOTween's EaseType offers many more.
        /// </summary>
        EaseInSine, EaseInOutSine, EaseOutQuad
    }

    public interface IHOTweenComponent {
    }

    public abstract class ABSTweenComponent : IHOTweenComponent {
        internal float duration, elapsed;
        internal bool killed, complete, started;

        public virtual void Play() {
            if (!complete && !killed) HOTween.Add(this);
        }

        public void Kill() {
            killed = true;
            HOTween.running.Remove(this);
        }

        /// <summary>Moves to time t of the tween; completes at the end.</summary>
        internal void GoTo(float t) {
            if (killed || complete) return;
            if (!started) {
                started = true;
                Begin();
            }
            elapsed = Mathf.Min(t, duration);
            Apply(elapsed);
            if (elapsed >= duration) {
                complete = true;
                HOTween.running.Remove(this);
            }
        }

        internal virtual void Begin() { }
        internal abstract void Apply(float t);
    }

    public class TweenParms {
        internal List<KeyValuePair<string, object>> props = new List<KeyValuePair<string, object>>();
        internal EaseType ease = EaseType.EaseOutQuad;

        public TweenParms Prop(string p_propName, object p_endVal) {
            props.Add(new KeyValuePair<string, object>(p_propName, p_endVal));
            return this;
        }

        public TweenParms Ease(EaseType p_easeType) { ease = p_easeType; return this; }
    }

    /// <summary>Tweens Vector3 properties or fields of its target; it reads the start values when it starts.</summary>
    public class Tweener : ABSTweenComponent {
        readonly object target;
        readonly TweenParms parms;
        PropertyInfo[] properties;
        Vector3[] from;

        internal Tweener(object target, float duration, TweenParms parms) {
            this.target = target;
            this.parms = parms;
            this.duration = duration;
        }

        internal override void Begin() {
            properties = new PropertyInfo[parms.props.Count];
            from = new Vector3[properties.Length];
            for (int i = 0; i < properties.Length; i++) {
                // This stub looks up only public properties and handles only Vector3 values,
                // unlike HOTween, which also tweens fields and other types such as floats and
                // colors.
                properties[i] = target.GetType().GetProperty(parms.props[i].Key);
                from[i] = (Vector3)properties[i].GetValue(target, null);
            }
        }

        internal override void Apply(float t) {
            // A tween whose target was destroyed is killed silently.
            if (target is UnityEngine.Object && (UnityEngine.Object)target == null) {
                Kill();
                return;
            }
            float f = duration <= 0 ? 1 : HOTween.Ease(parms.ease, t / duration);
            for (int i = 0; i < properties.Length; i++) {
                Vector3 to = (Vector3)parms.props[i].Value;
                properties[i].SetValue(target, t >= duration ? to : from[i] + (to - from[i]) * f, null);
            }
        }
    }

    /// <summary>Plays its steps one after another once Play is called.</summary>
    public class Sequence : ABSTweenComponent {
        readonly List<KeyValuePair<float, ABSTweenComponent>> items = new List<KeyValuePair<float, ABSTweenComponent>>();

        public float Append(IHOTweenComponent p_twMember) {
            ABSTweenComponent c = (ABSTweenComponent)p_twMember;
            HOTween.running.Remove(c);
            items.Add(new KeyValuePair<float, ABSTweenComponent>(duration, c));
            duration += c.duration;
            return duration;
        }

        internal override void Apply(float t) {
            foreach (KeyValuePair<float, ABSTweenComponent> item in items) {
                if (killed || t < item.Key) break;
                item.Value.GoTo(t - item.Key);
            }
        }
    }

    public static class HOTween {
        internal static List<ABSTweenComponent> running = new List<ABSTweenComponent>();

        static HOTween() { Host.FrameUpdate += Update; }

        internal static void Add(ABSTweenComponent t) { if (!running.Contains(t)) running.Add(t); }

        static void Update(float dt) {
            foreach (ABSTweenComponent t in running.ToArray()) {
                if (!t.killed && !t.complete) t.GoTo(t.elapsed + dt);
            }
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
                default: return -t * (t - 2);
            }
        }
    }
}
