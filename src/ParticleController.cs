using UnityEngine;

/// <summary>
/// Switches the particle systems of an object and its children. With a lifetime set, the object
/// removes itself when that time is over (one-off effects).
/// </summary>
public class ParticleController : MonoBehaviour {
    public float lifetime;

    public void toggleParticles(bool on) {
        foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>()) {
            if (on) {
                ps.Play();
            }
            else {
                ps.Stop();
            }
        }
    }

    void Update() {
        if (lifetime <= 0.0f) {
            return;
        }
        lifetime -= Time.deltaTime;
        if (lifetime <= 0.0f) {
            toggleParticles(false);
            Destroy(gameObject);
        }
    }
}
