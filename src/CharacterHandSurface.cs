using UnityEngine;

/// <summary>
/// A character's hand. An item put in it becomes its child and is drawn in front of the character;
/// the hand holds whatever fits in the fingers, whatever its size.
/// </summary>
public class CharacterHandSurface : Surface {

    public Character character;
    public bool leftHand;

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
