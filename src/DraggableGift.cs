using UnityEngine;

/// <summary>
/// A wrapped present. The first tap unwraps it, and only an unwrapped gift goes into the trash
/// can. unwrappedSprite, when set, is shown once it is unwrapped.
/// </summary>
public class DraggableGift : DraggableItem {
    public bool hasBeenUnwrapped;
    public Sprite unwrappedSprite;

    public override void Start() {
        base.Start();
        if (hasBeenUnwrapped) {
            ShowUnwrapped();
        }
    }

    public override bool AfterTap(Vector2 position, Vector2 startPosition) {
        if (!hasBeenUnwrapped) {
            hasBeenUnwrapped = true;
            ShowUnwrapped();
        }
        return true;
    }

    void ShowUnwrapped() {
        if (unwrappedSprite != null) {
            GetComponent<SpriteRenderer>().sprite = unwrappedSprite;
        }
    }
}
