/*
 * Creates particle effect objects by name and keeps a static list of the attached ones, so they
 * can later be stopped and destroyed per target. addEffect parents a new, playing system to the
 * target at a local offset. addTransformEffect puts a non-looping system at the target's world
 * position with no parent and leaves its lifetime to a ParticleController. removeEffect destroys
 * the attached systems whose direct parent is the target.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Named particle effects: attached ones follow their object until removed, transform effects
/// play once where the object stood.
/// </summary>
public static class ParticleManager {
    static List<ParticleSystem> attached = new List<ParticleSystem>();
    /// <summary>
    /// Read at each addTransformEffect call, so a change affects only later effects.
    /// </summary>
    public static float transformEffectTime = 1.5f;

    public static ParticleSystem addEffect(GameObject target, string effectName, Vector3 offset, int sortingOffset = 0) {
        GameObject go = new GameObject(effectName);
        go.transform.parent = target.transform;
        go.transform.localPosition = offset;
        ParticleSystem ps = go.AddComponent<ParticleSystem>();
        ps.Play();
        // Entries for destroyed systems compare equal to null under Unity's equality and are
        // purged before the new one is added.
        attached.RemoveAll(p => p == null);
        attached.Add(ps);
        return ps;
    }

    public static void addTransformEffect(GameObject target, string effectName, Vector2 offset) {
        GameObject go = new GameObject(effectName);
        // The offset is added in world space and is not rotated with the target.
        go.transform.position = target.transform.position + (Vector3)offset;
        go.AddComponent<ParticleSystem>().loop = false;
        ParticleController controller = go.AddComponent<ParticleController>();
        controller.lifetime = transformEffectTime;
        controller.toggleParticles(true);
    }

    public static void removeEffect(GameObject target) {
        foreach (ParticleSystem ps in attached.ToArray()) {
            if (ps == null) {
                attached.Remove(ps);
            }
            else if (ps.transform.parent == target.transform) {
                ps.Stop();
                attached.Remove(ps);
                Object.Destroy(ps.gameObject);
            }
        }
    }
}
