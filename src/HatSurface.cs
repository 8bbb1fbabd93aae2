using UnityEngine;

/// <summary>
/// The top of a hat, where another hat can be stacked once this one is worn.
/// </summary>
public class HatSurface : Surface {

    protected override void AddItemToSurface(GeneralItem item, float itemPositionY) {
        item.transform.parent = transform;
        base.AddItemToSurface(item, itemPositionY);
    }

    public override bool ItemFitsOnSurface(Bounds itemBounds) {
        return true;
    }

    public override void SortItems(GeneralItem itemToSort, float targetPosY) {
        int order = GetComponent<GeneralItem>().GetSortingOrder() + 1;
        foreach (GeneralItem item in itemsOnSurface) {
            item.SetOrderInLayer(order);
        }
    }

    /// <summary>
    /// The character wearing this hat, on its head or on top of its other hats; null when the hat
    /// is not worn.
    /// </summary>
    public Character AttachedToCharacter() {
        Transform t = transform.parent;
        while (t != null) {
            CharacterHeadSurface head = t.GetComponent<CharacterHeadSurface>();
            if (head != null) {
                return head.character;
            }
            if (t.GetComponent<HatSurface>() == null) {
                return null;
            }
            t = t.parent;
        }
        return null;
    }
}
