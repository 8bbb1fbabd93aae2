// Stand-in for the Unity engine: audio data (AudioClip, AudioSource, AudioLowPassFilter); nothing is heard.
using System;

namespace UnityEngine {
    public sealed class AudioClip : Object {
        public float length { get; private set; }

        /// <summary>A silent clip of lengthSamples at frequency (Unity 4's form); no samples are kept.</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream) {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public sealed class AudioSource : Behaviour {
        public AudioClip clip;
        public float volume = 1, pitch = 1, minDistance = 1, maxDistance = 500, panLevel = 1;
        public bool loop, playOnAwake = true;
        public int priority = 128;

        [NonSerialized] bool playing;
        [NonSerialized] double start, pausedAt = -1;

        public bool isPlaying {
            get {
                if (!playing || clip == null || Host.time < start) return false;
                return loop || Host.time < start + clip.length;
            }
        }

        public void Play() { PlayDelayed(0); }
        public void PlayDelayed(float delay) {
            start = Host.time + delay - (pausedAt >= 0 ? pausedAt : 0);
            pausedAt = -1;
            playing = clip != null;
        }
        public void Stop() {
            playing = false;
            pausedAt = -1;
        }

        internal override void OnEngineEnable() { if (playOnAwake && clip != null) Play(); }
        internal override void OnEngineDisable() { Stop(); }
    }

    public sealed class AudioLowPassFilter : Behaviour {
        /// <summary>
        /// This stub only stores the cutoff and resonance, while Unity's filter alters the sound it
        /// passes.
        /// </summary>
        public float cutoffFrequency = 5000;
        public float lowpassResonaceQ = 1;
    }
}
