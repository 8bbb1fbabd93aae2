using UnityEngine;

/// <summary>
/// Day and night. Watches its ToggleSun (toggled is night) and runs the change over rotationTime:
/// the shown body sinks below its place while the other rises, the ambiences cross-fade and the
/// scene's light follows. Taps are ignored while the change runs.
/// </summary>
public class Sun : MonoBehaviour {
    public CelestialBody sunBody;
    public CelestialBody moonBody;
    public float rotationTime = 2.0f;
    // How far below its place a hidden body rests.
    public float hideDistance = 6.0f;

    ToggleSun toggle;
    Vector3 sunPosition;
    Vector3 moonPosition;
    bool isSetUp;
    bool isNight;
    bool isBusy;
    float progress;

    void Start() {
        toggle = GetComponent<ToggleSun>();
        sunPosition = sunBody.transform.localPosition;
        moonPosition = moonBody.transform.localPosition;
    }

    public bool IsBusyToggling() {
        return isBusy;
    }

    public void Setup(bool night) {
        isSetUp = true;
        isBusy = false;
        isNight = night;
        Place(night ? 1.0f : 0.0f);
        Shown().InitAnimation();
        Hidden().PauseAnimation();
    }

    void Update() {
        if (!isSetUp) {
            return;
        }
        if (!isBusy && toggle.hasBeenToggled != isNight) {
            isNight = toggle.hasBeenToggled;
            isBusy = true;
            progress = 0.0f;
            Shown().InitAnimation();
            foreach (AmbienceDayAndNight ambience in FindObjectsOfType<AmbienceDayAndNight>()) {
                ambience.CrossFade(isNight, rotationTime);
            }
        }
        if (isBusy) {
            progress = Mathf.Min(progress + Time.deltaTime / rotationTime, 1.0f);
            Place(isNight ? progress : 1.0f - progress);
            if (progress >= 1.0f) {
                isBusy = false;
                Hidden().PauseAnimation();
            }
        }
    }

    CelestialBody Shown() {
        return isNight ? moonBody : sunBody;
    }

    CelestialBody Hidden() {
        return isNight ? sunBody : moonBody;
    }

    void Place(float night) {
        sunBody.transform.localPosition = sunPosition + Vector3.down * (hideDistance * night);
        moonBody.transform.localPosition = moonPosition + Vector3.down * (hideDistance * (1.0f - night));
        if (LightManager.Instance != null) {
            LightManager.Instance.SetNightAmount(night);
        }
    }
}
