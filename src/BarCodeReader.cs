using UnityEngine;

/// <summary>
/// The bar code reader of a cash register. Scan is called every frame that a dragged item is over
/// it; the scan sound (the reader's AudioParams) plays once each time an item passes over.
/// </summary>
[RequireComponent(typeof(AudioParams))]
public class BarCodeReader : MonoBehaviour {
    public GeneralItem lastScannedItem;
    float lastScanTime = -1.0f;

    public void Scan(GeneralItem item) {
        bool newPass = item != lastScannedItem || Time.time - lastScanTime > 0.1f;
        lastScannedItem = item;
        lastScanTime = Time.time;
        if (newPass) {
            AudioManager.Play(GetComponent<AudioParams>());
        }
    }
}
