using UnityEngine;

/// <summary>
/// An item that makes music with its sounds; they stop when it is taken from where it was played.
/// </summary>
public class Instrument : MonoBehaviour {

    public void stopSound() {
        foreach (AudioParams p in GetComponents<AudioParams>()) {
            if (p.source != null) {
                p.source.Stop();
            }
        }
    }
}
