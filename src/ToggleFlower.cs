/*
 * A one-way ToggleSprite: once toggled it can't be toggled back. Toggling, or starting already
 * toggled, destroys every child sprite object whose name contains "Gras"; a toggle also spawns a
 * particle effect.
 */
using UnityEngine;

public class ToggleFlower : ToggleSprite {

    public override void Start() {
        base.Start();
        if(hasBeenToggled) {
            RemoveGrass();
        }
    }

    public override void ToggleState() {
        // Ignores toggles once on, so the grass removal and particles happen at most once.
        if(hasBeenToggled == false) {
            base.ToggleState();
            ParticleManager.addTransformEffect( gameObject, "GrasParticels", new Vector2(-0.1f, -0.4f));
            RemoveGrass();
        }
    }

    private void RemoveGrass() {
        // GetComponentsInChildren includes this object's own renderer, so the object itself is
        // destroyed too if its name contains "Gras".
        SpriteRenderer [] components = gameObject.GetComponentsInChildren<SpriteRenderer>();
        foreach (SpriteRenderer sr in components) {
            if(sr.gameObject.name.Contains("Gras")) {
                Destroy(sr.gameObject);
            }
        }
    }
}
