/*
 * Switches a required ParticleController with hasBeenToggled and plays the matching sound. Start
 * turns particles on only when the object begins toggled, but always starts sounds, so an
 * untoggled one plays its off sound at startup.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleController))]
public class ToggleParticles : BaseToggleSprite {
    // Use this for initialization
	public void Start () {
		if (hasBeenToggled) {
			transform.GetComponent<ParticleController>().toggleParticles(hasBeenToggled);
		}
        startToggleSounds(true);
    }
	
	public override void ToggleState () {
        hasBeenToggled = !hasBeenToggled;
       transform.GetComponent<ParticleController>().toggleParticles(hasBeenToggled);
        startToggleSounds();
    }
}
