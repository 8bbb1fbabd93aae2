using UnityEngine;

/// <summary>
/// Keeps the object's sprite tinted by the light where it stands (water lines, splashes).
/// </summary>
public class LightReceiver : MonoBehaviour {
    public bool isLitAsBackground;

    void Awake() {
        Events.Instance.AddListener<LightingEvent>(OnLightingChanged);
    }

    void OnDestroy() {
        Events.Instance.RemoveListener<LightingEvent>(OnLightingChanged);
    }

    public void OnLightingChanged(LightingEvent e) {
        if (LightManager.Instance != null) {
            LightManager.Instance.setTintForSprite(GetComponent<SpriteRenderer>(), isLitAsBackground);
        }
    }
}
