// Stand-in for the Unity engine: ParticleSystem as data (play state only; nothing is emitted or drawn).
using System;

namespace UnityEngine {
    public sealed class ParticleSystem : Component {
        public bool loop = true, playOnAwake = true, enableEmission = true;
        public float duration = 5, startLifetime = 5, startSpeed = 5, startSize = 1, emissionRate = 10;
        public Color startColor = Color.white;

        [NonSerialized] bool playing, paused;
        [NonSerialized] double start;

        public bool isPlaying { get { return playing && (loop || Host.time < start + duration + startLifetime); } }
        public bool isPaused { get { return paused; } }
        public bool isStopped { get { return !isPlaying && !paused; } }
        public int particleCount { get { return 0; } }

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
        public void Pause() { Pause(true); }
        public void Pause(bool withChildren) {
            foreach (ParticleSystem ps in Systems(withChildren)) {
                ps.paused = ps.isPlaying;
                ps.playing = false;
            }
        }
        public void Clear() { }
        public void Clear(bool withChildren) { }
        public void Emit(int count) { }

        ParticleSystem[] Systems(bool withChildren) { return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this }; }

        internal override void OnEngineEnable() { if (playOnAwake) Play(false); }
    }
}
