using UnityEngine;

/// <summary>
/// A door that a tap opens and closes (its toggle sprite swaps the picture). Open, its collider
/// shrinks to the open door, so it no longer covers what lies behind. The collider it has in the
/// scene is the closed one.
/// </summary>
public class TappableDoorItem : TappableItem {
    public bool isOpen;
    public Vector2 openColliderCenter;
    public Vector2 openColliderSize;

    bool closedColliderKnown;
    Vector2 closedColliderCenter;
    Vector2 closedColliderSize;

    public override void Start() {
        base.Start();
        setDoorCollider();
    }

    public override void Tap(Vector2 position, Vector2 startPosition, int fingerId) {
        base.Tap(position, startPosition, fingerId);
        isOpen = animatedSprite != null ? animatedSprite.hasBeenToggled : !isOpen;
        setDoorCollider();
    }

    public void setDoorCollider() {
        BoxCollider2D box = GetComponent<BoxCollider2D>();
        if (!closedColliderKnown) {
            closedColliderKnown = true;
            closedColliderCenter = box.center;
            closedColliderSize = box.size;
        }
        box.center = isOpen ? openColliderCenter : closedColliderCenter;
        box.size = isOpen ? openColliderSize : closedColliderSize;
        InvalidateBounds();
    }
}
