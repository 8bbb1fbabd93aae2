using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The sounds of an object by event: its AudioParams for that event, those of the item's audio
/// type when it has any, else all of them.
/// </summary>
public static class AudioHelper {

    public static void playEventSound(Transform t, AudioParams.SoundEvents soundEvent, GeneralItem.AudioType audioType, bool startedOnLoad = false) {
        List<AudioParams> forEvent = new List<AudioParams>();
        List<AudioParams> forType = new List<AudioParams>();
        foreach (AudioParams p in t.GetComponents<AudioParams>()) {
            if (p.soundEvent == soundEvent) {
                forEvent.Add(p);
                if (p.audioType == audioType) {
                    forType.Add(p);
                }
            }
        }
        foreach (AudioParams p in forType.Count > 0 ? forType : forEvent) {
            AudioManager.Play(p, startedOnLoad);
        }
    }

    public static void stopEventSound(Transform t, AudioParams.SoundEvents soundEvent) {
        foreach (AudioParams p in t.GetComponents<AudioParams>()) {
            if (p.soundEvent == soundEvent && p.source != null) {
                p.source.Stop();
            }
        }
    }

    public static void StopClipWithName(string clipName, Transform t) {
        foreach (AudioSource s in t.GetComponentsInChildren<AudioSource>()) {
            if (s.clip != null && s.clip.name == clipName) {
                s.Stop();
            }
        }
    }
}
