using UnityEngine;

public class SofaSurface : ChairSurface
{
    /// <summary>
    /// Adds the item to the end of the list without an index search, and draws it one order above
    /// the sofa sprite when there is one.
    /// </summary>
    protected override void AddItemToSurface(GeneralItem item, float itemPositionY)
    {
        // SofaSurface sorting!
        itemsOnSurface.Add(item);

        // Order it for it to appear ABOVE the chair
        if (spriteRenderer != null)
        {
            item.SetOrderInLayer(spriteRenderer.sortingOrder + 1);
        }
        else
        {
            item.UpdateSortingLayer(itemPositionY);
        }

        // SortItems
        // Also update the sprites based on input value
        SortItems(item, itemPositionY);
        // Resets right after each add, so the sofa never stays marked as occupied.
        taken = false;
    }
}
