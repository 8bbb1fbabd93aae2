/*
 * A LightSource with fixed candle values; Start forces the range to 6.4 before base setup,
 * replacing any inspector value.
 */
using UnityEngine;

public class CandleLightSource : LightSource {
    void Reset() {
        maxBrightness = 7.5f;
        currentBrightness = 7.5f;
        range = 6.4f;
        lightBackground = false;
    }

    public override void Start() {
        range = 6.4f;
        base.Start();
    }
}
