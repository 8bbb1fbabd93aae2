/*
 * Builds a row of tiles, enough to span the camera width plus one, cycling three sidewalk sprites,
 * tints them on lighting events, and lets the row scroll endlessly through UpdateWrapping, which
 * moves one end tile to the other end. The renderer list is kept in left-to-right order, which
 * both the wrapping and the end lookups rely on.
 */
using UnityEngine;
using System.Collections.Generic;

public class Sidewalk : MonoBehaviour
{
    private List <Sprite> sprites = new List<Sprite>();
    private List<SpriteRenderer> spriteRenderers = new List<SpriteRenderer>();
    
    private float totalSpritesWidth;
    private float spriteWidth;
	public float HaxxyYOffset = 0.1f;
	
	/// <summary>
	/// Builds the tiles on first use so callers reading Height before Start still get a value; the
	/// height comes from the leftmost tile.
	/// </summary>
	public float Height {
        get
        {
            if (spriteRenderers.Count == 0)
            {
                SetupSpriteRenderers ();
            }
            return spriteRenderers [0].sprite.bounds.size.y;
        }
    }

    void Start ()
    {
        if (spriteRenderers.Count == 0)
        {
            SetupSpriteRenderers ();
        }
    }

    void OnEnable()
    {
       Events.Instance.AddListener<LightingEvent> (OnLightingChanged);
    }

    void OnDisable()
    {
       Events.Instance.RemoveListener<LightingEvent> (OnLightingChanged);         
    }

    private void LoadSprites ()
    {
        string baseSpritesResourcePath = "Graphics/Backgrounds/CharacterPicker_Backgrounds/" + Application.loadedLevelName + "/SUFFIX/";
        // The SUFFIX placeholder is replaced by the current texture suffix.
        baseSpritesResourcePath = baseSpritesResourcePath.Replace ("SUFFIX", Utilities.Instance.TextureSuffix ());

        for (int i = 1; i <= 3; i++)
        {
            Sprite sprite = SpriteTextureLoader.GetSprite(baseSpritesResourcePath, "Sidewalk_" + i);
            if (sprite == null)
            {
                // The fallback loads the tile by its own path inside the folder.
                sprite = Resources.Load<Sprite> (baseSpritesResourcePath + "Sidewalk_" + i);
            }
            sprites.Add (sprite);
        }
    }

    // Handle Dynamic lighting
    public virtual void OnLightingChanged(LightingEvent e)
    {
        if (LightManager.Instance != null && spriteRenderers.Count > 0)
        {
            // One tint is sampled at the leftmost tile and applied to every tile.
            Color tint = LightManager.Instance.getTintForSprite(spriteRenderers[0].transform.position, true);
            foreach (SpriteRenderer sr in spriteRenderers)
            {
                if (sr is SpriteRenderer)
                    sr.color = tint;
            }
        }
    }

    void SetupSpriteRenderers ()
    {
        LoadSprites ();

        spriteWidth = sprites [0].bounds.size.x;
        // For example, a camera 13.33 units wide and 4-unit tiles give ceil(3.33) + 1 = 5 tiles,
        // 20 units total, centered at x - 8, x - 4, x, x + 4 and x + 8.
        int numToCreate = Mathf.CeilToInt (RoomDimensions.Instance.CameraWidth / spriteWidth) + 1;
        totalSpritesWidth = sprites [0].bounds.size.x * numToCreate;

        // The first tile is centered half a tile width right of the strip's left edge, so the row
        // is centered on the sidewalk.
        float xPos = transform.position.x - totalSpritesWidth / 2 + spriteWidth / 2;

        int spriteIndex = 0;

        for (int i = 0; i < numToCreate; i++)
        {
            SpriteRenderer spriteRenderer = this.AddChild<SpriteRenderer> ();
            // Sprites cycle 1, 2, 3, 1, 2 and so on.
            spriteRenderer.sprite = sprites [spriteIndex];
            Vector3 position = transform.position;
            position.x = xPos;
            spriteRenderer.transform.position = position;
            spriteRenderer.name = "SpriteRenderer" + i;
            spriteRenderer.sortingLayerName = "Background";
            spriteRenderers.Add (spriteRenderer);

            xPos += spriteWidth;

            spriteIndex++;
            if (spriteIndex >= sprites.Count)
            {
                spriteIndex = 0;
            }
        }
    }

    public void UpdateWrapping ()
    {
        SpriteRenderer leftMost = GetLeftmostSpriteRenderer ();
        SpriteRenderer rightMost = GetRightmostSpriteRenderer ();

        // Once the leftmost tile's right edge leaves the camera's left edge, it moves to one tile
        // right of the rightmost and to the end of the list.
        if (leftMost.transform.position.x + leftMost.bounds.size.x / 2 < Camera.main.transform.position.x - RoomDimensions.Instance.CameraWidth / 2)
        {
            Vector3 position = rightMost.transform.localPosition;
            position.x += spriteWidth;
            leftMost.transform.localPosition = position;

            spriteRenderers.Remove (leftMost);
            spriteRenderers.Add (leftMost);
        } 
        else if (rightMost.transform.position.x - rightMost.bounds.size.x/2 > Camera.main.transform.position.x + (RoomDimensions.Instance.CameraWidth/2))
        {
            // When the rightmost tile lies wholly past the camera's right edge, it moves one tile
            // left of the leftmost and to the front of the list. At most one tile moves per call.
            Vector3 position = leftMost.transform.localPosition;
            position.x -= spriteWidth;
            rightMost.transform.localPosition = position;

            spriteRenderers.Remove (rightMost);
            spriteRenderers.Insert (0, rightMost);
        }
    }

    private SpriteRenderer GetRightmostSpriteRenderer ()
    {
        return spriteRenderers [spriteRenderers.Count - 1];
    }

    private SpriteRenderer GetLeftmostSpriteRenderer ()
    {
        return spriteRenderers [0];
    }
}
