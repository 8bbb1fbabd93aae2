/*
 * Swaps between a default sprite and an active sprite whose name has "Off" and "On" swapped. Start
 * records whether the BoxCollider2D was sized by hand; if not, each toggle resizes it to the shown
 * sprite and has GeneralItem recompute bounds. Sprites load on the first toggle, or at Start when
 * the object begins toggled.
 */
using UnityEngine;

public class ToggleSprite : BaseToggleSprite {
	private Sprite activeStateSprite;
    bool hasCustomColliderBounds;
    BoxCollider2D box;

    // Use this for initialization
	public override void Awake () {
		base.Awake();
	}

    public virtual void Start() {
        box = gameObject.GetComponent<BoxCollider2D>();
        if (box != null) {
            var boxSize = box.size;
            // The collider counts as custom when either axis differs from the sprite bounds by
            // more than 0.1 units.
            if (Mathf.Abs(boxSize.x - spriteRenderer.sprite.bounds.size.x) > 0.1f || Mathf.Abs(box.size.y - spriteRenderer.sprite.bounds.size.y) > 0.1f) {
                hasCustomColliderBounds = true;
            }
        }

        if(hasBeenToggled) {
			LoadSprite();
            spriteRenderer.sprite = activeStateSprite ;
			startToggleSounds(true);
            UpdateBounds();
		}
	}

    public override void ToggleState() {
        if(activeStateSprite == null) {
            LoadSprite();
        }

        // Hardcore toggle
        if(spriteRenderer.sprite == defaultStateSprite) {
            spriteRenderer.sprite = activeStateSprite;
            hasBeenToggled = true;
        }
        else {
            spriteRenderer.sprite = defaultStateSprite;
            hasBeenToggled = false;
        }
        startToggleSounds();
        UpdateBounds();
    }
	
    void LoadSprite() {
        SpriteTextureLoader stl = gameObject.GetComponent<SpriteTextureLoader>();
        if(stl == null) {
            print(gameObject.name + " has no SpriteTextureLoader");
            return;
        }

        string spritePath = stl.spritePath;
        // Removing the sprite name from the path leaves the folder used for both lookups.
        spritePath = spritePath.Replace(spriteRenderer.sprite.name, string.Empty);

        string spriteName = spriteRenderer.sprite.name;
        defaultStateSprite = SpriteTextureLoader.GetSprite(spritePath, spriteName);
        if(defaultStateSprite == null) {
            defaultStateSprite = Resources.Load<Sprite>(spritePath + spriteName);
        }

        // For example "LampOff" becomes "LampOn" and "LampOn" becomes "LampOff"; Replace changes
        // every occurrence, and a name with neither stays unchanged.
        if(spriteName.Contains("Off")) {
            spriteName = spriteName.Replace("Off", "On");
        }
        else {
            spriteName = spriteName.Replace("On", "Off");
        }

        activeStateSprite = SpriteTextureLoader.GetSprite(spritePath, spriteName);		
        if(activeStateSprite == null) {
            activeStateSprite = Resources.Load<Sprite>(spritePath + spriteName);
        }
        // Falling back to the default keeps the renderer from ever getting a null sprite.
        if(activeStateSprite == null) {
            activeStateSprite = defaultStateSprite;
        }
    }
	
	private void UpdateBounds() {
        if(hasCustomColliderBounds) {
            return;
        }

		BoxCollider2D boxCollider = gameObject.GetComponent<BoxCollider2D>();
		SpriteRenderer spriteRender = gameObject.GetComponent<SpriteRenderer>();
		if(boxCollider != null && spriteRender != null) {
            // The collider takes the size of whichever sprite is now shown.
            boxCollider.size = spriteRender.sprite.bounds.size;
			if(gameObject.GetComponent<GeneralItem>() != null) {
				gameObject.GetComponent<GeneralItem>().InvalidateBounds();
			}
		}
	}
}
