/*
 * Stacks items on food: each added item is rotated, centered horizontally on the surface, appended
 * and re-sorted, and the sidewalk is notified when the stack sits under it. The fit check allows
 * items up to one and a half times the surface's scaled width.
 */
using UnityEngine;

public class StackableFoodSurface : StackableSurface
{
    protected override void AddItemToSurface(GeneralItem item, float itemPositionY)
    {
        // Flakes take their icecream rotation, other draggables take their shelf rotation, and
        // plain items are not rotated.
        if (item is DraggableIcecreamFlake)
        {
            ((DraggableIcecreamFlake)item).RotateToAngle(((DraggableIcecreamFlake)item).rotationOnIcecream);
        }
        else if (item is DraggableItem)
        {
            ((DraggableItem)item).RotateToAngle(((DraggableItem)item).rotationOnShelf);
        }

        // Center icecream on cone if icecream!
        item.transform.position = new Vector3(transform.position.x, item.transform.position.y, item.transform.position.z);
        
        // Add item to list
        itemsOnSurface.Add(item);

        // Sort them on stack
        SortItems(item, itemPositionY);

        // Special case for sidewalk stackable surface
        // Need to notify barrel
        if (item is DraggableItem && Utilities.Instance.GetSidewalkSurface() != null && item.gameObject.transform.IsChildOf(Utilities.Instance.GetSidewalkSurface().transform))
        {
            Utilities.Instance.AddedToSidewalk((DraggableItem)item);
        }
    }

    public override void DoInitialSorting()
    {
        base.DoInitialSorting();

        foreach (GeneralItem item in itemsOnSurface)
        {
            if (item is DraggableIcecreamFlake)
            {
                ((DraggableIcecreamFlake)item).RotateToAngle(((DraggableIcecreamFlake)item).rotationOnIcecream);
            }
        }
    }

    public override bool ItemFitsOnSurface(Bounds itemBounds)
    {
        if (hasLimitedHeight)
        {
            // This check applies only when height is limited, and it needs the scaled collider
            // height to be at least the item's height.
            if (Box.size.y * transform.localScale.y < itemBounds.size.y)
            {
                return false;
            } 
        }

        // For example, a box 1 unit wide at scale 2 accepts items up to 3 units wide.
        if (itemBounds.size.x > Box.size.x * transform.localScale.x * 1.5f)
        {
            return false;
        }

        return true;
    }
}
