using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The scene's lighting. A sprite's tint is the ambient colour (day or night, blended while the
/// sun changes) brightened by every light in range, the nearer the more. Background sprites take
/// only the lights that light the background. Each change raises a LightingEvent.
/// </summary>
public class LightManager : MonoBehaviour {
    public static LightManager Instance;

    public Color dayTint = Color.white;
    public Color nightTint = new Color(0.3f, 0.3f, 0.45f, 1.0f);
    public Color lampTint = new Color(1.0f, 0.9f, 0.7f, 1.0f);
    // Tint added for each unit of brightness at the centre of a light.
    public float brightnessScale = 0.1f;
    [HideInInspector]
    public bool lightsUpdated;

    float nightAmount;
    List<LightSource> lights = new List<LightSource>();

    void Awake() {
        Instance = this;
    }

    void OnDestroy() {
        if (Instance == this) {
            Instance = null;
        }
    }

    void Start() {
        UpdateBackgroundAndLighting();
    }

    public void addLight(LightSource light) {
        if (!lights.Contains(light)) {
            lights.Add(light);
        }
        lightsUpdated = true;
    }

    public void removeLight(LightSource light) {
        lights.Remove(light);
        lightsUpdated = true;
    }

    /// <summary>
    /// 0 is full day, 1 full night.
    /// </summary>
    public void SetNightAmount(float amount) {
        nightAmount = Mathf.Clamp01(amount);
        UpdateBackgroundAndLighting();
    }

    public Color getTintForSprite(Vector3 position, bool litAsBackground) {
        Color tint = Color.Lerp(dayTint, nightTint, nightAmount);
        foreach (LightSource light in lights) {
            if (light == null || (litAsBackground && !light.lightBackground)) {
                continue;
            }
            float distance = Vector2.Distance(position, light.transform.position);
            if (distance < light.range) {
                tint += lampTint * (light.currentBrightness * brightnessScale * (1.0f - distance / light.range));
            }
        }
        return new Color(Mathf.Min(tint.r, 1.0f), Mathf.Min(tint.g, 1.0f), Mathf.Min(tint.b, 1.0f), 1.0f);
    }

    public void setTintForSprite(SpriteRenderer sprite, bool litAsBackground) {
        if (sprite == null) {
            return;
        }
        Color tint = getTintForSprite(sprite.transform.position, litAsBackground);
        tint.a = sprite.color.a;
        sprite.color = tint;
    }

    public void UpdateBackgroundAndLighting() {
        lightsUpdated = false;
        GameObject background = GameObject.Find("Background");
        if (background != null) {
            foreach (SpriteRenderer sprite in background.GetComponentsInChildren<SpriteRenderer>()) {
                setTintForSprite(sprite, true);
            }
        }
        Events.Instance.Raise(new LightingEvent());
    }

    void LateUpdate() {
        if (lightsUpdated) {
            lightsUpdated = false;
            Events.Instance.Raise(new LightingEvent());
        }
    }
}
