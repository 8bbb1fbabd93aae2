using UnityEngine;

/// <summary>
/// A broken lamp: its light flickers on and off until a tap fixes it for good; after that taps
/// switch it as usual.
/// </summary>
public class BlinkingTappableLamp : TappableItem {
    public bool hasBeenFixed;
    public float minBlinkTime = 0.05f;
    public float maxBlinkTime = 0.4f;

    float nextBlink;

    void Update() {
        if (hasBeenFixed || lightSource == null || Time.time < nextBlink) {
            return;
        }
        nextBlink = Time.time + Random.Range(minBlinkTime, maxBlinkTime);
        lightSource.toggleLight();
    }

    public override void Tap(Vector2 position, Vector2 startPosition, int fingerId) {
        if (hasBeenFixed) {
            base.Tap(position, startPosition, fingerId);
            return;
        }
        hasBeenFixed = true;
        AudioHelper.playEventSound(transform, AudioParams.SoundEvents.tap, audioType);
        if (lightSource != null && lightSource.currentBrightness <= lightSource.minBrightness) {
            lightSource.toggleLight();
        }
    }
}
