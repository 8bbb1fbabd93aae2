using UnityEngine;

/// <summary>
/// How an item in the lake answers its input: it stays in the lake while dragged through the
/// water, tilting, rippling and sounding; once it leaves the water it splashes out, is taken off
/// the lake and goes back to the general state.
/// </summary>
public class DraggingStateInWater : DraggingStateGeneral {

    bool checkingWater;

    public override void ExitState(DraggableItem item) {
        item.StopDraggingInWaterSound();
        if (checkingWater) {
            // The exit splash is drawn by the item's place in the lake, not by its held order.
            item.UpdateSortingLayer(item.transform.position.y);
            item.DragFromSurface();
            item.playRemovedFromWaterSound();
            item.BringToFrontOfScreen();
            item.RotateToAngle(item.originalRotation);
        }
    }

    public override void DragStartedForItem(DraggableItem item, Vector2 position) {
        item.PrepareForDraggingInWater(position);
        // Stops the float bob, which would otherwise keep moving the held item.
        item.CancelAllAnimations();
        StartDragging(item, position);
    }

    public override void DragMovedForItem(DraggableItem item, Vector2 position, float deltaTime) {
        base.DragMovedForItem(item, position, deltaTime);
        item.UpdateWaterLineRotation();
        checkingWater = true;
        item.CheckIfStillInWater();
        checkingWater = false;
    }

    public override void DragEndedForItem(DraggableItem item, Vector2 position, Vector2 startPosition, float deltaTime) {
        item.StopDraggingInWaterSound();
        base.DragEndedForItem(item, position, startPosition, deltaTime);
    }

    public override void TapItem(DraggableItem item, Vector2 position, Vector2 startPosition) {
        item.StopDraggingInWaterSound();
        base.TapItem(item, position, startPosition);
    }
}
