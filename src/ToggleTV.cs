/*
 * A ToggleSprite that also passes its on/off state to the TVSurface after Start and after each
 * toggle.
 */
using UnityEngine;

public class ToggleTV : ToggleSprite {

    // Use this for initialization
	public override void Start () {
        base.Start();
		GetComponent<TVSurface>().updateTV(hasBeenToggled);
    }
	
	public override void ToggleState () {
		base.ToggleState ();
        GetComponent<TVSurface>().updateTV(hasBeenToggled);
	}
}
