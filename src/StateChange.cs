using UnityEngine;

/// <summary>
/// An item that looks different while it is held: draggedSprite is shown from pick-up to drop.
/// </summary>
public class StateChange : MonoBehaviour {

    public Sprite draggedSprite;

    Sprite restedSprite;

    public void showDraggedState() {
        SpriteRenderer renderer = GetComponent<SpriteRenderer>();
        if (draggedSprite != null && renderer.sprite != draggedSprite) {
            restedSprite = renderer.sprite;
            renderer.sprite = draggedSprite;
        }
    }

    public void showRestedState() {
        if (restedSprite != null) {
            GetComponent<SpriteRenderer>().sprite = restedSprite;
            restedSprite = null;
        }
    }
}
