using UnityEngine;

/// <summary>
/// A character as a draggable item.
/// </summary>
public class DraggableCharacter : DraggableItem {

    public SpriteRenderer body;

    /// <summary>
    /// Height of the body's lower edge above the character's lowest point (the feet), in world
    /// units at rest (a pick-up scale is left out, as in ItemSize).
    /// </summary>
    public float BodyPositionBottomY() {
        BoxCollider2D box = GetComponent<BoxCollider2D>();
        if (body == null || box == null) {
            return 0f;
        }
        float bodyBottom = transform.InverseTransformPoint(body.bounds.min).y;
        return (bodyBottom - (box.center.y - box.size.y * 0.5f)) * ItemSize().y / box.size.y;
    }
}
