using UnityEngine;
using System.Collections;

/// <summary>
/// Plays AudioParams: each params object gets its own AudioSource on a child object, reused by
/// later plays.
/// </summary>
public static class AudioManager {
    public static bool musicAllowed = true;

    public static bool AllowedToPlayMusic() {
        return musicAllowed;
    }

    /// <summary>
    /// A sound started as the scene loads is skipped unless it loops: a switch's click is not
    /// heard again, its hum is.
    /// </summary>
    public static void Play(AudioParams p, bool startedOnLoad = false) {
        if (startedOnLoad && !p.loop) {
            return;
        }
        AudioSource s = p.source;
        if (s == null) {
            GameObject go = new GameObject("Sound " + p.clipName);
            go.transform.parent = p.transform;
            go.transform.localPosition = Vector3.zero;
            s = go.AddComponent<AudioSource>();
            p.source = s;
        }
        s.clip = Resources.Load<AudioClip>(p.clipName);
        if (s.clip == null) {
            // A clip missing from the resources plays as one second of silence.
            s.clip = AudioClip.Create(p.clipName, 44100, 1, 44100, false, false);
        }
        s.volume = p.volume;
        s.pitch = p.pitch;
        s.loop = p.loop;
        s.priority = p.priority;
        s.minDistance = p.minDistance;
        s.maxDistance = p.maxDistance;
        s.panLevel = p.panLevel;
        if (p.delay > 0.0f) {
            s.PlayDelayed(p.delay);
        }
        else {
            s.Play();
        }
        p.Played();
    }

    public static void FadeClipToVolume(AudioParams p, float targetVolume, float duration, bool stopWhenDone) {
        if (p == null || p.source == null) {
            return;
        }
        p.StartCoroutine(Fade(p.source, targetVolume, duration, stopWhenDone));
    }

    static IEnumerator Fade(AudioSource s, float targetVolume, float duration, bool stopWhenDone) {
        float startVolume = s.volume;
        float time = 0.0f;
        while (time < duration) {
            yield return null;
            if (s == null) {
                yield break;
            }
            time += Time.deltaTime;
            s.volume = Mathf.Lerp(startVolume, targetVolume, time / duration);
        }
        s.volume = targetVolume;
        if (stopWhenDone) {
            s.Stop();
        }
    }
}
