/*
 * A sprite-less toggle that only flips hasBeenToggled and plays the matching on or off sound;
 * Start replays the on sound if the object begins toggled.
 */
using UnityEngine;

public class ToggleLogic : BaseToggleSprite {

    public override void Awake() {
        base.Awake();
    }

    public virtual void Start() {
        if(hasBeenToggled) {
            startToggleSounds(true);
        }
    }

    public override void ToggleState() {
        hasBeenToggled = !hasBeenToggled;
        startToggleSounds();
    }
}
