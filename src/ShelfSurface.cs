/*
 * Places shelf items so that their bounds rest on the shelf's bottom edge and turns draggable
 * items to their shelf rotation, both at initial sorting and when they are added. Unless z
 * ordering is requested, a new item goes to the end of the list.
 */
using UnityEngine;
using System.Collections;

public class ShelfSurface : Surface {

    public override void DoInitialSorting()
    {
        base.DoInitialSorting();

        foreach (GeneralItem itemOnTransform in itemsOnSurface)
        {
            Bounds itemBounds = itemOnTransform.BoundsOnSurface(this);

            // Here we calculate the position of the item
            float placementY = BottomEdge() + itemBounds.extents.y - itemOnTransform.Center().y;
            // Half the item's height above the bottom edge, minus its center offset, makes the
            // bounds rather than the pivot touch the edge.
            itemOnTransform.gameObject.transform.position = new Vector3(itemOnTransform.gameObject.transform.position.x, placementY, itemOnTransform.gameObject.transform.position.z);
            
            if (itemOnTransform is DraggableItem)
            {
                ((DraggableItem)itemOnTransform).transform.localEulerAngles = new Vector3(0, 0, ((DraggableItem)itemOnTransform).rotationOnShelf);
                ((DraggableItem)itemOnTransform).RotateToAngle(((DraggableItem)itemOnTransform).rotationOnShelf);
            }
        }
    }

    protected override void AddItemToSurface(GeneralItem item, float itemPositionY)
    {
        base.AddItemToSurface(item, itemPositionY);

        if (item is DraggableItem)
        {
            ((DraggableItem)item).RotateToAngle(((DraggableItem)item).rotationOnShelf);
        }
    }

    protected override int IndexInList(GeneralItem item, ArrayList tempList, float targetPosY, bool useZPos)
    {
        if (useZPos)
        {
            return base.IndexInList(item, tempList, targetPosY, useZPos);
        }
        else
        {
            // Without z ordering, appending keeps items in the order they were placed.
            return tempList.Count;
        }
    }
}
