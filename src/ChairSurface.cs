using UnityEngine;

/// <summary>
/// A seat for characters (and animals). A chair takes one at a time, placed by the character
/// offsets; whoever sits is drawn above the chair.
/// </summary>
public class ChairSurface : Surface {

    public bool taken;
    public bool onlyForBabies;
    public float CharacterOffsetX;
    public float CharacterOffsetY;

    protected SpriteRenderer spriteRenderer;

    public override void Awake() {
        base.Awake();
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    protected override void AddItemToSurface(GeneralItem item, float itemPositionY) {
        base.AddItemToSurface(item, itemPositionY);
        taken = true;
    }

    // Whoever was left sitting here when the scene was saved is on it again.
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
        if (spriteRenderer == null) {
            return;
        }
        foreach (GeneralItem item in itemsOnSurface) {
            item.SetOrderInLayer(spriteRenderer.sortingOrder + 1);
        }
    }
}
