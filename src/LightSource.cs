using UnityEngine;

/// <summary>
/// A light: it brightens sprites within range by its current brightness (0 is off). Start
/// registers it with the scene's LightManager.
/// </summary>
public class LightSource : MonoBehaviour {
    public float currentBrightness;
    public float maxBrightness = 10.0f;
    public float minBrightness;
    public float range = 5.0f;
    public bool lightBackground;

    public virtual void Start() {
        if (LightManager.Instance != null) {
            LightManager.Instance.addLight(this);
        }
    }

    public virtual void toggleLight() {
        if (currentBrightness > minBrightness) {
            turnOff();
        }
        else {
            turnOn();
        }
        if (LightManager.Instance == null) {
            return;
        }
        if (lightBackground) {
            LightManager.Instance.UpdateBackgroundAndLighting();
        }
        else {
            LightManager.Instance.lightsUpdated = true;
        }
    }

    protected virtual void turnOn() {
        currentBrightness = maxBrightness;
    }

    protected virtual void turnOff() {
        currentBrightness = minBrightness;
    }
}
