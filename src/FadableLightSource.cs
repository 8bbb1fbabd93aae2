/*
 * Fades a LightSource's brightness between its minimum and maximum instead of switching it.
 * toggleLight picks a direction from the target brightness. turnOn and turnOff then restart a
 * waitToFade coroutine after the on or off delay. That coroutine records the start values and
 * scales the fade time by the distance left. Update lerps currentBrightness, retints the sprite
 * through LightManager and requests a lighting refresh each frame until the fade ends. Awake
 * defers sprite and tint setup by 0.3 s.
 */
using UnityEngine;
using System.Collections;

public class FadableLightSource : LightSource {
    bool fadingIsActive;
    public float fadeTime = .300f;
    public float onDelay;
    public float offDelay;
    float targetBrightness;
    SpriteRenderer sprite;
    bool isLitAsBackground;
    float startTime;
    float startBrightness;
    float setFadeTime;

    void Awake() {
         targetBrightness = currentBrightness;
         StartCoroutine("initWithDelay", .3f);
    }

    IEnumerator initWithDelay(float delay) {
        yield return new WaitForSeconds(delay);
        targetBrightness = currentBrightness;
        sprite = gameObject.GetComponent<SpriteRenderer>();
        isLitAsBackground = gameObject.GetComponent<GeneralItem>().isLitAsBackground;
        sprite.color = LightManager.Instance.getTintForSprite(sprite.transform.position, isLitAsBackground);
    }

    void Update() {
        if(fadingIsActive && LightManager.Instance != null) {
            // t is the elapsed fraction of the fade, clamped to 0..1.
            float t = Mathf.Clamp01((Time.time - startTime) / setFadeTime);
            currentBrightness = Mathf.Lerp(startBrightness, targetBrightness, t);
            if(sprite != null) {
                sprite.color = LightManager.Instance.getTintForSprite(sprite.transform.position, isLitAsBackground);
            }
            // The fade ends when t reaches 1, whether or not Lerp's result rounds to the target.
            if(t >= 1.0f) {
                fadingIsActive = false;
            }
            LightManager.Instance.UpdateBackgroundAndLighting();
        }
    }

    protected override void turnOn() {
        targetBrightness = maxBrightness;
        // Stopping by name cancels a delayed fade still waiting, so quick toggles don't let an
        // older delay start a fade later.
        StopCoroutine("waitToFade");
        StartCoroutine("waitToFade", onDelay);
    }

    protected override void turnOff() {
        targetBrightness = minBrightness;
        StopCoroutine("waitToFade");
        StartCoroutine("waitToFade", offDelay);
    }

    public override void toggleLight() {
        if(LightManager.Instance == null) {
            return;
        }
        
        // The direction comes from the target, not the current brightness, so toggling mid-fade
        // reverses the fade.
        if(targetBrightness == minBrightness) {
            turnOn();
        }
        else {
            turnOff();
        }
        // Background lights refresh at once; others only flag that lights changed.
        if(lightBackground) {
            LightManager.Instance.UpdateBackgroundAndLighting();
        }
        else {
            LightManager.Instance.lightsUpdated = true;
        }
    }

    IEnumerator waitToFade(float delay) {
        yield return new WaitForSeconds(delay);
        // Start values are taken after the delay, so the fade begins from wherever brightness is
        // then.
        startBrightness = currentBrightness;
        if(targetBrightness == maxBrightness) {
            // The duration scales with the distance left: with fadeTime 0.3, min 0, max 10 and
            // current 4, fading up takes 0.3 × 6/10 = 0.18 s and fading down 0.3 × 4/10 = 0.12 s.
            setFadeTime = fadeTime * ((maxBrightness - currentBrightness) / (maxBrightness - minBrightness));
        }
        else if(targetBrightness == minBrightness) {
            setFadeTime = fadeTime * ((currentBrightness - minBrightness) / (maxBrightness - minBrightness));
        }
        startTime = Time.time;
        fadingIsActive = true;
    }

    public float GetTargetBrightness() {
        return targetBrightness;
    }
}
