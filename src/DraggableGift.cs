using UnityEngine;

public class DraggableGift : DraggableItem {
    public bool hasBeenUnwrapped;
}
