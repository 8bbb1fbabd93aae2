using UnityEngine;

/// <summary>
/// A character's head: it wears a hat (hats of any size) and eats food held to its mouth.
/// </summary>
public class CharacterHeadSurface : Surface {

    public Character character;
    public Vector2 mouthPosition;

    protected override void AddItemToSurface(GeneralItem item, float itemPositionY) {
        item.transform.parent = transform;
        base.AddItemToSurface(item, itemPositionY);
    }

    public override bool ItemFitsOnSurface(Bounds itemBounds) {
        return true;
    }

    public override void SortItems(GeneralItem itemToSort, float targetPosY) {
        character.SortItemsInFront(itemsOnSurface);
    }
}
