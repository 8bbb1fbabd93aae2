/*
 * Base for toggleable objects. Awake caches the SpriteRenderer and records its starting sprite as
 * the default state. Subclasses override ToggleState and use hasBeenToggled as their on/off flag.
 * startToggleSounds stops the opposite sound event and plays the one matching hasBeenToggled.
 */
using UnityEngine;

public class BaseToggleSprite : MonoBehaviour {
	
	[HideInInspector]
	public Sprite defaultStateSprite;
	protected SpriteRenderer spriteRenderer;
    public bool hasBeenToggled;
	
	// Use this for initialization
	public virtual void Awake () {
        spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
		defaultStateSprite = spriteRenderer.sprite;
	}
	
	public virtual void ToggleState () {
	}


    public virtual void startToggleSounds(bool startFlag = false) {

        AudioParams.SoundEvents playSound = AudioParams.SoundEvents.toggleOn;
        AudioParams.SoundEvents stopSound = AudioParams.SoundEvents.toggleOff;
        // Untoggled means the off sound plays and the on sound is stopped.
        if(!hasBeenToggled) {
            playSound = AudioParams.SoundEvents.toggleOff;
            stopSound = AudioParams.SoundEvents.toggleOn;
        }
		
        // The stop always runs; the play needs a GeneralItem for its audio type, and startFlag is
        // passed through to it.
        AudioHelper.stopEventSound(transform, stopSound);
        if(GetComponent<GeneralItem>()) {
            AudioHelper.playEventSound(transform, playSound, GetComponent<GeneralItem>().audioType, startFlag);		
        }
    }
}
