/*
 * Plays a frame animation on a toggleable sprite. Frames come either from a resource atlas chosen
 * by graphics generation or from a legacy Animations folder path. They load lazily on the first
 * toggle, or at Start when the object begins toggled. ToggleState sets the playback direction and
 * restarts playback; Update then advances one frame per interval and stops at the ends. While a
 * non-default frame shows, Update keeps the SpriteTextureLoader's animAtlasPath set, and clears it
 * otherwise. Non-looping animations get the default sprite as frame 0, so forward play runs from
 * the default and backward play returns to it, after which the frames are unloaded.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnimatedSprite : BaseToggleSprite {
    public string sdAnimAtlasPath;
    public string hdAnimAtlasPath;
    public string iPadhdAnimAtlasPath;
    public string animAtlasPath;

    /// <summary>
    /// The frame interval is 1/framesPerSecond seconds, so at 25 a new frame shows every 0.04 s; at
    /// 0 the interval is infinite and frames never advance.
    /// </summary>
    public float framesPerSecond = 25.0f;
    /// <summary>
    /// Only used for non-looping animations: each toggle reverses direction; without it every
    /// toggle plays forward and the index resets to 0 at the end.
    /// </summary>
    public bool pingPong = true;
	public bool loop;

    List<Sprite> animationSprites;

	bool isPlaying;
	/// <summary>
	/// Starts true so the first ping-pong toggle flips it to false and plays forward; Start sets it
	/// false for pre-toggled objects parked on their last frame, so their next toggle plays
	/// backward.
	/// </summary>
	bool isPlayingBackwards = true;
	float timeSinceLastFrame;
    int currentFrame;
    string spriteName;
    SpriteTextureLoader stl;
	
	// Use this for initialization
	public override void Awake () {
		base.Awake();
    }

    public virtual void Start() {
        // Used by LoadAtlas as the name filter; LoadSprites reads it again before loading.
        spriteName = spriteRenderer.sprite.name;

        if(hasBeenToggled) {
            LoadSprites();

            if(!loop) {
                // A toggled, non-looping object starts parked on its final frame, so the next
                // toggle plays it backward. Without frames it keeps its sprite.
                if(animationSprites != null) {
                    currentFrame = animationSprites.Count - 1;
                    spriteRenderer.sprite = animationSprites[currentFrame];
                }
            }
            else {
                isPlaying = true;
                if (transform.GetComponent<ParticleController>())
                    transform.GetComponent<ParticleController>().toggleParticles(isPlaying);
            }
            // stl is only assigned inside LoadSprites, so it stays null when loading returned
            // early.
            if(stl != null)
                stl.animAtlasPath = animAtlasPath;
            isPlayingBackwards = false;
            // hasBeenToggled is true here, so the on sound plays, with the start flag set.
            startToggleSounds(true);
        }
    }

    public void PreloadSprites() {
        LoadSprites();
    }

    /// <summary>
    /// Any generation other than sd or hd falls through to the iPadhd path.
    /// </summary>
    protected void SetCorrectAtlasPath() {
        Utilities.GraphicsGeneration gen = Utilities.Instance.GetGraphicsGeneration();
        
        if(gen == Utilities.GraphicsGeneration.sd) {
            animAtlasPath = sdAnimAtlasPath;
        }
        else if(gen == Utilities.GraphicsGeneration.hd) {
            animAtlasPath = hdAnimAtlasPath;
        }
        else {
            animAtlasPath = iPadhdAnimAtlasPath;
        }
    }

    void LoadAtlas() {
        List<Sprite> anim = new List<Sprite>();
        // Tries the name with a "_TPatlas" suffix first and uses the bare path only when that
        // yields no sprites.
        Sprite[] sprites = Resources.LoadAll<Sprite>(animAtlasPath + "_TPatlas");
        if(sprites == null || sprites.Length == 0) {
            sprites = Resources.LoadAll<Sprite>(animAtlasPath);
        }
        
        foreach(Sprite s in sprites) {           
            // Keeps sprites whose name contains spriteName with every "00" removed and is at most
            // 3 characters longer, e.g. for "Lamp00" the key is "Lamp": "Lamp01" (6 ≤ 9) is kept,
            // "LampShade01" (11 > 9) is not.
            if(s.name.Contains(spriteName.Replace("00", string.Empty)) && s.name.Length <= spriteName.Length + 3)  {
                anim.Add(s);
            }
        }
        AssignAnim(anim.ToArray());
    }

    public void LoadSprites() {
        // Returning here leaves animationSprites untouched, so a later toggle tries loading again.
        if(spriteRenderer == null || spriteRenderer.sprite == null) {
            return;
        }
        spriteName = spriteRenderer.sprite.name;
        stl = GetComponent<SpriteTextureLoader>();
        if(stl == null) {
            Debug.Log(gameObject.name + " has no SpriteTextureLoader component");
            return;
        }

        string spritePath = stl.spritePath;
        // Removing the sprite name leaves the folder part; the default sprite is looked up there,
        // then loaded directly from folder plus name if the lookup gives null.
        spritePath = spritePath.Replace(spriteRenderer.sprite.name, string.Empty);
        defaultStateSprite = SpriteTextureLoader.GetSprite(spritePath, spriteName);
        if(defaultStateSprite == null) {
            spritePath += spriteName;
            defaultStateSprite = Resources.Load<Sprite>(spritePath);
        }

        SetCorrectAtlasPath();

        if(!string.IsNullOrEmpty(animAtlasPath)) {
            LoadAtlas();
        }
        else {
            // Legacy layout, e.g. spritePath "Graphics/Room/Items_hd/Lamp" with spriteName "Lamp"
            // gives "Graphics/Room/Animations_hd/Lamp_hd"; "_sd" wins over "_hd", and a path with
            // neither uses iPadhd.
            string spritePath_legacy = stl.spritePath;
            string graphicsGen = "iPadhd";
            if(spritePath_legacy.Contains("_sd")) {
                graphicsGen = "sd";
            }
            else if(spritePath_legacy.Contains("_hd")) {
                graphicsGen = "hd";
            }
                        
            // parts[1] needs at least one '/' in the sprite path.
            string[] parts = spritePath_legacy.Split('/');

            string animPath = "Graphics/" + parts[1] + "/Animations_" + graphicsGen + "/" + spriteName + "_" + graphicsGen;

            AssignAnim(Resources.LoadAll<Sprite>(animPath));
        }
    }

    /// <summary>
    /// An empty array changes nothing, so animationSprites stays as before, null on a first load.
    /// </summary>
    private void AssignAnim(Sprite[] anim) {
        if(anim.Length > 0)  {
            animationSprites = new List<Sprite>(anim);
            if(!loop) {
                // Frame 0 becomes the default sprite so the animation can start from and return to
                // the resting state.
                animationSprites.Insert(0, defaultStateSprite);
            }
        }
    }
	
	public override void ToggleState() {
        // Lazy load on first time the object is toggled
        if(animationSprites == null) {
            LoadSprites();
        }

        if(animationSprites != null && animationSprites.Count == 0)  {
            return;
        }

		//reverse the animation if interrupted halfway through
        if(loop && isPlaying) {
            isPlaying = false;
            hasBeenToggled = false;
			spriteRenderer.sprite = defaultStateSprite ;
            stl.animAtlasPath = null;
            stl.forceAlphaUpdate();
            if (transform.GetComponent<ParticleController>())
                transform.GetComponent<ParticleController>().toggleParticles(isPlaying);
			
            AudioParams.SoundEvents playSound = AudioParams.SoundEvents.toggleOff;
            AudioParams.SoundEvents stopSound = AudioParams.SoundEvents.toggleOn;
            if(hasBeenToggled) {
                playSound = AudioParams.SoundEvents.toggleOn;
                stopSound = AudioParams.SoundEvents.toggleOff;
            }
            
			AudioHelper.stopEventSound(transform, stopSound);
            AudioHelper.stopEventSound(transform, AudioParams.SoundEvents.toggleOnOff);
            if(GetComponent<GeneralItem>() != null) {
                AudioHelper.playEventSound(transform, playSound, GetComponent<GeneralItem>().audioType);
                AudioHelper.playEventSound(transform, AudioParams.SoundEvents.toggleOnOff, GetComponent<GeneralItem>().audioType);
            }
            return;
        }
        else {
            if(!loop && pingPong) {
                isPlayingBackwards = !isPlayingBackwards;
            }
            else {
                isPlayingBackwards = false;
            }

            // A value far above any frame interval makes the next Update show a frame at once
            // instead of waiting one interval.
            timeSinceLastFrame = 100.0f;
            isPlaying = true;

            AudioParams.SoundEvents playSound = AudioParams.SoundEvents.toggleOn;
            AudioParams.SoundEvents stopSound = AudioParams.SoundEvents.toggleOff;
            // hasBeenToggled true means the object rests in its toggled state, so this toggle
            // plays the off sound.
            if(hasBeenToggled) {
                playSound = AudioParams.SoundEvents.toggleOff;
                stopSound = AudioParams.SoundEvents.toggleOn;
            }

            AudioHelper.stopEventSound(transform, stopSound);
            if(GetComponent<GeneralItem>() != null) {
                AudioHelper.playEventSound(transform, playSound, GetComponent<GeneralItem>().audioType);
            }

            if (transform.GetComponent<ParticleController>())
                transform.GetComponent<ParticleController>().toggleParticles(isPlaying);
        }
    }


    private void Update () {
        if (!isPlaying) {
            return;
        }
		
		// Guards against missing references before animating
		if(stl == null) {
			Debug.Log("SpriteTextureLoader on " + gameObject.name + " is null!");
			return;
		}
		
		// Also guards the index: currentFrame must be a valid position in the list.
		if(animationSprites == null || animationSprites.Count < currentFrame + 1) {
			Debug.Log("animationSprites for " + gameObject.name + " are missing!");
			return;
		}
		
		if(spriteRenderer == null) {
			Debug.Log("spriteRenderer on " + gameObject.name + " is null!");
			return;
		}

        stl.animAtlasPath = animAtlasPath;
        timeSinceLastFrame += Time.deltaTime;
        if(timeSinceLastFrame >= 1.0f / framesPerSecond) {
            timeSinceLastFrame = 0.0f;
            // The current index is shown before it moves, so forward play from 0 over 4 frames
            // shows 0, 1, 2, 3, and then the index is 4.
            spriteRenderer.sprite = animationSprites[currentFrame];

            if(!isPlayingBackwards) {
                currentFrame ++;          
            }
            else {
                currentFrame --;
            }
			
            // Cleared while frames advance; set again only when a forward ping-pong run ends or
            // while a loop keeps playing.
            hasBeenToggled = false;

            // Past the end: loops wrap to 0; ping-pong parks on the last index with hasBeenToggled
            // true; otherwise the index resets to 0 and playback stops with the last frame still
            // shown.
            if(currentFrame > animationSprites.Count - 1) {
                if(loop) {
                    currentFrame = 0;
                }
                else {
                    if(!pingPong) {
                        currentFrame = 0;
                    }
                    else {
                        hasBeenToggled = true;
                        currentFrame = animationSprites.Count - 1;
                    }
                    isPlaying = false;
                    if(currentFrame == 0) {
                        stl.animAtlasPath = null;
                    }
                }
            }
            else if(currentFrame < 0) {
                // Running backward past frame 0 means the default sprite was just shown; frames
                // are unloaded, so the next toggle reloads them through the lazy path.
                currentFrame = 0;
                isPlaying = false;
                stl.animAtlasPath = null;
                UnloadSprites();
            }

            if(loop && isPlaying) {
                hasBeenToggled = true;
            }
        }

        // After any frame change the atlas path follows what is shown: cleared on the default
        // sprite, set for any animation frame.
        if(spriteRenderer.sprite == defaultStateSprite) {
            stl.animAtlasPath = null;
        }
        else {
            stl.animAtlasPath = animAtlasPath;
        }
    }

    void UnloadSprites() {
        foreach (Sprite spr in animationSprites) {
            // The default sprite is skipped because it is also BaseToggleSprite's resting sprite.
            if(spr != defaultStateSprite) {
                Resources.UnloadAsset(spr);
            }
        }
        animationSprites = null;
    }

	public bool IsPlaying() {
		return isPlaying;
	}

    /// <summary>
    /// Only the index moves; the shown sprite and the playing state stay as they are.
    /// </summary>
    public void RewindToBeginning() {
        currentFrame = 0;
    }
}
