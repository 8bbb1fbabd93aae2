using UnityEngine;

/// <summary>
/// A character as a draggable item.
/// </summary>
public class DraggableCharacter : DraggableItem {

    public SpriteRenderer body;

    /// <summary>
    /// Height of the body's lower edge above the character's lowest point (the feet).
    /// </summary>
    public float BodyPositionBottomY() {
        if (body == null) {
            return 0f;
        }
        return body.bounds.min.y - GetBottomPos();
    }
}
