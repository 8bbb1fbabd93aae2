using UnityEngine;

/// <summary>
/// How a draggable item on land answers its input: the steps DraggableItem exposes, in order.
/// </summary>
public class DraggingStateGeneral {

    public virtual void EnterState(DraggableItem item) {
    }

    public virtual void ExitState(DraggableItem item) {
    }

    public virtual void DragStartedForItem(DraggableItem item, Vector2 position) {
        item.PrepareForDragging(position);
        item.DragFromSurface();
        StartDragging(item, position);
    }

    public virtual void DragMovedForItem(DraggableItem item, Vector2 position, float deltaTime) {
        item.MoveToNewPosition(position, deltaTime);
        item.UpdateHoveringAboveHand();
        item.UpdateDrinkContainerWhileDragging();
        item.UpdateItemScrolling();
        item.UpdateLightingWhileDragging();
        item.UpdateBarCodeReaderWhileDragging();
    }

    public virtual void DragEndedForItem(DraggableItem item, Vector2 position, Vector2 startPosition, float deltaTime) {
        item.CleanupAfterDrag();
        item.UpdateItemStateAfterDrag();
        item.ResetAnimationsAfterDrag();

        // A combination replaces both items with a new one, which drops in their place.
        GameObject combo = item.ReplaceWithCombo();
        if (combo != null) {
            combo.GetComponent<DraggableItem>().DropDownToNearestSurface(true, null);
            return;
        }
        item.TryToSetAlteredState();
        item.DropDownToNearestSurface(true, null);
        item.UpdateLightingAfterDrag();
    }

    /// <summary>
    /// The item was picked up when the finger went down, so a tap puts it back where it was
    /// before it drops.
    /// </summary>
    public virtual void TapItem(DraggableItem item, Vector2 position, Vector2 startPosition) {
        item.PlayTapSound();
        item.ToggleAfterTap();
        item.ResetAnimationsAfterDrag();
        item.DropDownToNearestSurfaceAfterTap(position, startPosition);
        item.CleanupAfterDrag();
        item.UpdateItemStateAfterDrag();
        item.UpdateLightingAfterDrag();
    }

    protected void StartDragging(DraggableItem item, Vector2 position) {
        item.SetupVisualStateForDragging();
        item.BringToFrontOfScreen();
        item.SetupAnimationsForDragging(position);
        item.SortItemsOnSurface();
    }
}
