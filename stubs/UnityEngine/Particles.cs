// Stand-in for the Unity engine: ParticleSystem as data (play state only; nothing is emitted or drawn).
using System;

namespace UnityEngine {
    public sealed class ParticleSystem : Component {
        public bool loop = true, playOnAwake = true;
        public float duration = 5, startLifetime = 5;

        [NonSerialized] bool playing, paused;
        [NonSerialized] double start;

        /// <summary>
        /// Unlike Unity, which tracks live particles, a non-looping system here counts as playing
        /// for duration plus startLifetime after Play.
        /// </summary>
        public bool isPlaying { get { return playing && (loop || Host.time < start + duration + startLifetime); } }

        public void Play() { Play(true); }
        public void Play(bool withChildren) {
            foreach (ParticleSystem ps in Systems(withChildren)) {
                if (!ps.paused) ps.start = Host.time;
                ps.playing = true;
                ps.paused = false;
            }
        }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) {
            foreach (ParticleSystem ps in Systems(withChildren)) ps.playing = ps.paused = false;
        }

        ParticleSystem[] Systems(bool withChildren) { return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this }; }

        internal override void OnEngineEnable() { if (playOnAwake) Play(false); }
    }
}
