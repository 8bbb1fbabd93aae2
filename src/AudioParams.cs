using UnityEngine;
using System.Collections;

/// <summary>
/// How to play one clip. An object may carry several, one for each sound event (and audio type);
/// AudioHelper picks them by event. The AudioSource playing them is kept in source.
/// </summary>
public class AudioParams : MonoBehaviour {
    public enum SoundEvents { none, tap, toggleOn, toggleOff, toggleOnOff }

    public SoundEvents soundEvent;
    public GeneralItem.AudioType audioType;
    public string clipName;
    public float volume = 1.0f;
    public float pitch = 1.0f;
    public bool loop;
    public float delay;
    public int priority = 128;
    public float maxDistance = 500.0f;
    public float minDistance = 1.0f;
    // 0 is heard alike everywhere, 1 fully from where the object stands.
    public float panLevel = 1.0f;
    [HideInInspector]
    public AudioSource source;

    bool temporary;

    public static AudioParams Create(string clipName, Transform parent) {
        return Create(clipName, parent, 1.0f, false, 0.0f, 1.0f, 500.0f, 1.0f, 0.0f, 0, 128);
    }

    /// <summary>
    /// Params on the parent (or on the root "Audio" object when there is none). The roll-off mode
    /// is not modelled.
    /// </summary>
    public static AudioParams Create(string clipName, Transform parent, float volume, bool loop, float delay, float pitch,
                                     float maxDistance, float minDistance, float panLevel, int rolloffMode, int priority) {
        GameObject owner = parent != null ? parent.gameObject : GameObject.Find("Audio");
        if (owner == null) {
            owner = new GameObject("Audio");
        }
        AudioParams p = owner.AddComponent<AudioParams>();
        p.temporary = true;
        p.clipName = clipName;
        p.volume = volume;
        p.loop = loop;
        p.delay = delay;
        p.pitch = pitch;
        p.maxDistance = maxDistance;
        p.minDistance = minDistance;
        p.panLevel = panLevel;
        p.priority = priority;
        return p;
    }

    public static AudioParams CreateCopy(AudioParams original) {
        AudioParams p = Create(original.clipName, original.transform, original.volume, original.loop, original.delay, original.pitch,
                               original.maxDistance, original.minDistance, original.panLevel, 0, original.priority);
        p.soundEvent = original.soundEvent;
        p.audioType = original.audioType;
        return p;
    }

    /// <summary>
    /// Called by AudioManager after each play: params made by Create or CreateCopy remove
    /// themselves, with their source, once their sound has stopped.
    /// </summary>
    public void Played() {
        if (temporary) {
            StopCoroutine("RemoveWhenStopped");
            StartCoroutine("RemoveWhenStopped");
        }
    }

    IEnumerator RemoveWhenStopped() {
        yield return new WaitForSeconds(delay);
        yield return null;
        while (source != null && source.isPlaying) {
            yield return null;
        }
        if (source != null) {
            Destroy(source.gameObject);
        }
        Destroy(this);
    }
}
