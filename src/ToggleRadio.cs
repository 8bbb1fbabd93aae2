/*
 * A radio toggle with looping music, where at most one radio plays: turning one on toggles off
 * every other radio that is on. When on, it sets up AudioParams for the music, starts a notes
 * particle effect and then adds or removes a low-pass underwater effect depending on whether its
 * DraggableItem is in water. When off, it stops the named clip and removes the particles. When
 * music is disallowed, nothing plays or stops, though hasBeenToggled still flips.
 */
using UnityEngine;

public class ToggleRadio : ToggleLogic {
	public string musicName;

	// Use this for initialization
	public override void Start () {
		if(hasBeenToggled) {
			startToggleSounds(true);
		}
	}

	public override void ToggleState () {
		hasBeenToggled = !hasBeenToggled;
		startToggleSounds();
	}

    public override void startToggleSounds(bool startFlag = false) {
        if(!AudioManager.AllowedToPlayMusic()) {
            Debug.Log("No radio, music is turned off");
            return;
        }

        if(hasBeenToggled) {
            // Each other radio's ToggleState flips its flag to false before calling its own
            // startToggleSounds, so that call takes the stop path and doesn't reach back here.
            ToggleRadio[] radios = FindObjectsOfType<ToggleRadio>();
            foreach (ToggleRadio radio in radios) {
                if(radio != this && radio.hasBeenToggled) {
                    radio.ToggleState();
                }
            }
        }
		
		AudioParams audioParams = GetComponent<AudioParams>();

        if(hasBeenToggled) {
            audioParams.clipName = musicName;
            audioParams.loop = true;
            audioParams.maxDistance = 80.0f;
            audioParams.priority = 10;

            // startFlag is true only from Start, so the 1.5 s delay applies just to a radio
            // already on when that level loads.
            if(Application.loadedLevelName == "ParkWithLake" && startFlag != false) {
                audioParams.delay = 1.5f;
            }
            else {
                audioParams.delay = 0.0f;
            }
			
            ParticleManager.addEffect( gameObject, "NotesParticels", Vector3.zero);
			AudioManager.Play(audioParams, false);
            if(GetComponent<DraggableItem>().IsInTheWater()) {
                AddUnderWaterEffect();
            }
            else {
                RemoveUnderWaterEffect();
            }
        }
        else {
            AudioHelper.StopClipWithName(musicName, transform);
            ParticleManager.removeEffect(gameObject);
        }
    }

    public void AddUnderWaterEffect() {
        Debug.Log("Adding under water effect to the radio");
        AudioParams audioParams = GetComponent<AudioParams>();
        // The filter check keeps a second low-pass from being added; volume drops to 0.1 while the
        // filter is on.
        if(audioParams.source && audioParams.source.GetComponent<AudioLowPassFilter>() == null) {
            AudioLowPassFilter lowPass = audioParams.source.gameObject.AddComponent<AudioLowPassFilter>();
            lowPass.cutoffFrequency = 350.0f;
            lowPass.lowpassResonaceQ = 5.0f;
            audioParams.source.volume = 0.1f;
        }
    }

    public void RemoveUnderWaterEffect() {
        AudioParams audioParams = GetComponent<AudioParams>();
        if(audioParams.source && audioParams.source.GetComponent<AudioLowPassFilter>() != null) {
            AudioLowPassFilter lowPass = audioParams.source.gameObject.GetComponent<AudioLowPassFilter>();
            Destroy(lowPass);
            // Volume goes back to the value stored in AudioParams.
            audioParams.source.volume = audioParams.volume;
        }
    }

}
