using UnityEngine;

/// <summary>
/// Loads an object's sprite by path and name. Paths may hold "SUFFIX", replaced by the graphics
/// generation ("sd", "hd", "iPadhd"). A path is a sprite sheet, a folder, or the sprite itself.
/// </summary>
public class SpriteTextureLoader : MonoBehaviour {
    public string spritePath;
    public string spriteName;
    public SpriteRenderer spriteRenderer;
    // Atlas of the animation frame shown, null while the object's own sprite is shown.
    public string animAtlasPath;
    Material customMaterial;

    void Awake() {
        if (spriteRenderer == null) {
            spriteRenderer = GetComponent<SpriteRenderer>();
        }
    }

    static string Resolve(string path) {
        return path.Replace("SUFFIX", Utilities.Instance.TextureSuffix());
    }

    public static Sprite GetSprite(string path, string spriteName) {
        foreach (Sprite s in Resources.LoadAll<Sprite>(Resolve(path))) {
            if (s.name == spriteName) {
                return s;
            }
        }
        return null;
    }

    public bool LoadSprite() {
        string path = Resolve(spritePath);
        Sprite sprite = GetSprite(path, spriteName);
        if (sprite == null && path.EndsWith(spriteName)) {
            sprite = Resources.Load<Sprite>(path);
        }
        if (sprite == null) {
            sprite = Resources.Load<Sprite>(path + spriteName);
        }
        if (sprite == null) {
            return false;
        }
        spriteRenderer.sprite = sprite;
        forceAlphaUpdate();
        return true;
    }

    /// <summary>
    /// A custom material draws from the textures of the sprite shown, so they follow each change.
    /// </summary>
    public void forceAlphaUpdate() {
        if (customMaterial != null && spriteRenderer.sprite != null) {
            customMaterial.SetTexture("_MainTex", spriteRenderer.sprite.texture);
            customMaterial.SetTexture("_AlphaTex", spriteRenderer.sprite.texture);
        }
    }

    public void SetCustomMaterial(Material material) {
        if (material == null) {
            return;
        }
        customMaterial = material;
        spriteRenderer.sharedMaterial = material;
        forceAlphaUpdate();
    }
}
