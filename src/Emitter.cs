using UnityEngine;

/// <summary>
/// An item that gives off particles; they are removed when it is let go.
/// </summary>
public class Emitter : MonoBehaviour {

    public void removeParticles() {
        ParticleManager.removeEffect(gameObject);
    }
}
