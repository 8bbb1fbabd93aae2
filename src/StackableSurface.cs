using UnityEngine;

public class StackableSurface : Surface {

    // How much higher than ourselves should the next item in the row be placed
    // NOT YET INTEGRATED!!
    public float yOffset = 0.1f;

	protected override void AddItemToSurface(GeneralItem item, float itemPositionY)
	{
        if (item is DraggableItem)
        {
            ((DraggableItem)item).RotateToAngle(((DraggableItem)item).rotationOnShelf);
        }
        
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

    public override void SortItems(GeneralItem itemToSort, float targetPosY)
    {
        // The depth step is much smaller than on the floor surfaces, so a whole stack stays within
        // a thin depth band.
        float zIncrement = 0.00001f;
        int index = 1;

        foreach (GeneralItem itemOnStack in itemsOnSurface)
        {
            // Sort stack
            itemOnStack.transform.localPosition = new Vector3(itemOnStack.transform.localPosition.x, itemOnStack.transform.localPosition.y, -zIncrement * index);
            index++;
                        
            // Make sure the sorting order of all items in stack are > this stack surface, but lower than any potential items this item is holding
            itemOnStack.SetOrderInLayer(gameObject.GetComponent<SpriteRenderer>().sortingOrder);

            // Sort all the items on this stack
            if (itemOnStack.GetComponent<Surface>() != null && itemOnStack.GetComponent<Surface>().NumberOfItems() > 0)
            {
                itemOnStack.GetComponent<Surface>().SortItems();
            }
        }
    }

    public override bool ItemFitsOnSurface(Bounds itemBounds)
    {
        if (hasLimitedHeight)
        {
            if (Box.size.y * transform.localScale.y < itemBounds.size.y)
            {
                return false;
            } 
        }

        // Lets an item overhang each edge by up to 0.3 units.
        if (itemBounds.center.x - itemBounds.size.x * 0.5f < LeftEdge() - 0.3f || itemBounds.center.x + itemBounds.size.x * 0.5f > RightEdge() + 0.3f)
        {
            return false;
        }
        return true;
    }

    public bool IsOccupiedByStackableSurface()
    {
        if (itemsOnSurface.Count == 0)
        {
            return false;
        }

        // Only the first item decides whether the stack is occupied by a stackable surface.
        return ((GeneralItem)itemsOnSurface[0]).gameObject.GetComponent<StackableSurface>() != null;
    }

    /// <summary>
    /// Searches nested stacks depth-first, but follows only the first stackable surface it finds in
    /// this list.
    /// </summary>
    public bool HasSurfaceInStack(Surface surface)
    {
        foreach (GeneralItem item in itemsOnSurface)
        {
            if (item.GetComponent<StackableSurface>() != null)
            {
                if (surface == item.GetComponent<StackableSurface>())
                {
                    return true;
                }
                else
                {
                    return item.GetComponent<StackableSurface>().HasSurfaceInStack(surface);
                }
            }
        }

        return false;
    }
}
