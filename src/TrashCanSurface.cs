using UnityEngine;

/// <summary>
/// An item that lands in the trash can is thrown away: the travel handler is told (so it can come
/// back in its home scene) and the item is destroyed.
/// </summary>
public class TrashCanSurface : ContainerSurface {

    public override void DidFinishAddingItem(DraggableItem item) {
        if (TravelObjectsHandler.Instance != null) {
            TravelObjectsHandler.Instance.ThrewAwayItem(item);
        }
        RemoveItemFromSurface(item);
        Destroy(item.gameObject);
    }
}
