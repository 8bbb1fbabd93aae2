using UnityEngine;

/// <summary>
/// The wall under the sidewalk view.
/// </summary>
public class Wall : MonoBehaviour {

    public float Height {
        get {
            return GetComponent<SpriteRenderer>().sprite.bounds.size.y;
        }
    }
}
