/*
 * Hands toggling over to a Sun component: ToggleState only flips hasBeenToggled, and is ignored
 * while the Sun reports it is busy. Start doesn't call the base Start, so no sprites load. After
 * 0.1 s it sets up the Sun and every AmbienceDayAndNight in the scene with the starting state.
 */
using UnityEngine;
using System.Collections;

public class ToggleSun : ToggleSprite {
    Sun sun;

    // Use this for initialization
    public override void Start() {
        sun = gameObject.GetComponent<Sun>();
        StartCoroutine("LateSetup");
    }

    public override void ToggleState() {
        if(sun.IsBusyToggling()) {
            return;
        }
        hasBeenToggled = !hasBeenToggled;
    }

    IEnumerator LateSetup() {
        yield return new WaitForSeconds(0.1f);
        sun.Setup(hasBeenToggled);
        
        AmbienceDayAndNight[] adns = FindObjectsOfType<AmbienceDayAndNight>();
        foreach (AmbienceDayAndNight adn in adns) {
            adn.Init(hasBeenToggled);
        }
    }
}
