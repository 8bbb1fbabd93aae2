using UnityEngine;

/// <summary>
/// A bed: one character lies on it at a time, drawn above the bed.
/// </summary>
public class BedSurface : TabletopSurface {

    public bool taken;

    protected override void AddItemToSurface(GeneralItem item, float itemPositionY) {
        base.AddItemToSurface(item, itemPositionY);
        taken = true;
    }

    // Whoever was left lying here when the scene was saved is on it again.
    public override void DoInitialSorting() {
        base.DoInitialSorting();
        taken = NumberOfItems() > 0;
    }

    public override void RemoveItemFromSurface(GeneralItem item) {
        base.RemoveItemFromSurface(item);
        taken = false;
    }

    public override void SortItems(GeneralItem itemToSort, float targetPosY) {
        base.SortItems(itemToSort, targetPosY);
        SpriteRenderer bed = GetComponent<SpriteRenderer>() != null ? GetComponent<SpriteRenderer>() : tabletopSprite;
        if (bed == null) {
            return;
        }
        foreach (GeneralItem item in itemsOnSurface) {
            item.SetOrderInLayer(bed.sortingOrder + 1);
        }
    }
}
