using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Lake surface: keeps items in y order, layers them in depth and draw order, and places sinking
/// items on the bottom area.
/// </summary>
public class LakeSurface : FloorSurface
{
    private PolygonCollider2D bottomArea;

    protected override void AddItemToSurface(GeneralItem item, float itemPositionY)
    {
        // A little hack here to keep items from duplicating on an individual surface
        if (itemsOnSurface.Contains(item))
        {
            Debug.LogWarning("Warning! " + item.gameObject.name + " is already on surface: " + gameObject.name);
            itemsOnSurface.Remove(item);
        }

        // Duplicates were removed above, so the item appears exactly once after this insert.
        int index = IndexInList(item, itemsOnSurface, itemPositionY, false);
        itemsOnSurface.Insert(index, item);

        // Need to update the sortiing layer all the way down
        item.UpdateSortingLayer(itemPositionY);

        // Also sort the surface in the item, if there is one
        if (item.GetComponent<Surface>() != null)
        {
            item.GetComponent<Surface>().SortItems();
        }
    }

    public override void RemoveItemFromSurface(GeneralItem item)
    {
        base.RemoveItemFromSurface(item);

        if (item is DraggableItem)
        {
            ((DraggableItem)item).AddToWater(false, 0.0f, 0.0f);
        }
    }

    public override void DoInitialSorting()
    {
        base.DoInitialSorting();

        // go through all items on this surface and set their position in lake, so that they stop bobbing
        foreach (GeneralItem item in itemsOnSurface)
        {
            if (item == null)
            {
                continue;
            }

            if (item is DraggableItem)
            {
                // If item has a trash can surface, we'll need to sort that as well
                if (item.gameObject.GetComponent<Surface>() != null && item.gameObject.GetComponent<Surface>().hasDoneInitialSorting == false)
                {
                    item.gameObject.GetComponent<Surface>().DoInitialSorting();
                }
                
                // Sinking items sort as if at the camera's top edge (orthographicSize), which puts
                // them behind floating items.
                float yPositionForSorting = item.transform.position.y;
                if (((DraggableItem)item).ItemShouldSink())
                {
                    yPositionForSorting = Camera.main.orthographicSize;
                }
                
                ((DraggableItem)item).SetCurrentWaterLevelBasedOnPos(yPositionForSorting);

                // For initial sorting, sad item to lake on its initial y position
                ((DraggableItem)item).AddToWater(true, item.transform.position.y, item.transform.position.y, true);

                ((DraggableItem)item).FinishedFallDownToSurface(this, true);
            }
        }

        // do sorting when drop is finished
        SortItems();
    }

    /// <summary>
    /// Depth steps 0.001 per list position (first item z = -0.001, third = -0.003); sinking items
    /// are reset to z = 0.
    /// </summary>
    public override void SortItems(GeneralItem itemToSort, float targetPosY)
    {
        float zIncrement = 0.001f;
        int index = 1;
        for(int i = 0; i < itemsOnSurface.Count; i++)
        {
            GeneralItem itemInLayer = (GeneralItem)itemsOnSurface[i];
            float yPositionForSorting = itemInLayer.transform.position.y;

            if (itemInLayer is DraggableItem)
            {
                yPositionForSorting = ((DraggableItem)itemInLayer).GetYPositionForSortingInLake();
            }

            itemInLayer.transform.localPosition = new Vector3(itemInLayer.transform.localPosition.x, itemInLayer.transform.localPosition.y, -zIncrement * index);

            // special case for bomb
            if (itemInLayer is DraggableItem && ((DraggableItem)itemInLayer).ItemShouldSink())
            {
                itemInLayer.transform.localPosition = new Vector3(itemInLayer.transform.localPosition.x, itemInLayer.transform.localPosition.y, 0);
                // Sinking items sort at orthographicSize plus their local y, so they stay behind
                // floating items while keeping their relative order among themselves.
                yPositionForSorting = Camera.main.orthographicSize + itemInLayer.transform.localPosition.y;
            }

            // don't sort itemToSort, that one will be set when sigma surface is taking care of it
            if (itemInLayer != itemToSort)
            {
                itemInLayer.UpdateSortingLayer(yPositionForSorting);
            }
            
            if (itemInLayer.GetComponent<Surface>() != null && itemInLayer.GetComponent<Surface>().NumberOfItems() > 0)
            {
                itemInLayer.GetComponent<Surface>().SortItems();
            }
            
            index++;
        }

        // Runs last, because the per-item updates above can give two items the same draw order.
        FixDuplicateSortingOrders();
    }

    public void SortItemOnSurface(GeneralItem item)
    {
        float yPositionForSorting = item.transform.position.y;
        if (item is DraggableItem && ((DraggableItem)item).ItemShouldSink())
        {
            yPositionForSorting = Camera.main.orthographicSize;
        }

        item.UpdateSortingLayer(yPositionForSorting);

        FixDuplicateSortingOrders();
    }

    /// <summary>
    /// Gives each item a draw order no other item holds, stepping by 2 from its own value. Example:
    /// orders [4, 4, 6] become [4, 8, 6]; the second 4 steps to 6, which is taken, then to 8.
    /// </summary>
    private void FixDuplicateSortingOrders()
    {
        List<int> sortingOrders = new List<int> { };
        foreach (GeneralItem itemInLayer in itemsOnSurface)
        {
            sortingOrders.Add(itemInLayer.GetSortingOrder());
        }

        int i = 0;
        foreach (GeneralItem itemInLayer in itemsOnSurface)
        {
            int currentOrderInLayer = sortingOrders[i];
            // The item's own slot is masked so its own value is not counted as a clash.
            sortingOrders[i] = -100000;
            int nextSortingOrderAvailable = currentOrderInLayer;

            while (sortingOrders.Contains(nextSortingOrderAvailable))
            {
                // Steps of 2 keep the odd value in between free, presumably for something drawn
                // directly above the item.
                nextSortingOrderAvailable += 2;
            }

            if (currentOrderInLayer != nextSortingOrderAvailable)
            {
                itemInLayer.SetOrderInLayer(nextSortingOrderAvailable);

                // A moved item that carries a surface re-sorts its contents so they stay above it.
                if (itemInLayer.GetComponent<Surface>() != null)
                {
                    // Sort items on this surface
                    itemInLayer.GetComponent<Surface>().SortItems();
                }
            }

            // The chosen order is written back, so later items avoid it too.
            sortingOrders[i] = nextSortingOrderAvailable;
            i++;
        }
    }

	/// <summary>
	/// Returns a y for the item's center such that both center and bottom lie in the lake. It tries
	/// downward from the center first, then upward from the bottom at x, then half a width right
	/// and half a width left. Returns 0 when no ray meets a lake.
	/// </summary>
	public float ClosestYPositionWithinSurface(float xPos, float centerYPos, float bottomYPos, float itemWidth)
	{	
		float yPosition = centerYPos;
			
		// If m_Position is within area, just return m_Position
		RaycastHit2D[] hits = Physics2D.RaycastAll(new Vector2(xPos, centerYPos), new Vector2(0, -1));
		foreach (RaycastHit2D hit in hits)
		{
			if (hit.collider.gameObject.GetComponent<LakeSurface>() != null)
			{
				// Kept only as a fallback; this value is never returned unless the bottom check
				// also hits.
				yPosition = hit.point.y;


                // Also check that bottom is inside lake
                RaycastHit2D[] hitsBottom = Physics2D.RaycastAll(new Vector2(xPos, bottomYPos), new Vector2(0, -1));
                foreach (RaycastHit2D hitBottom in hitsBottom)
                {
                    if (hitBottom.collider.gameObject.GetComponent<LakeSurface>() != null)
                    {
                        return hit.point.y;
                    }
                }
            }
		}

        // if not inside we need to raycast from bottom upwards
        hits = Physics2D.RaycastAll(new Vector2(xPos, bottomYPos), new Vector2(0, 1));
        foreach (RaycastHit2D hit in hits)
        {
            if (hit.collider.gameObject.GetComponent<LakeSurface>() != null)
            {
                // Moves the center up by the same distance the bottom moves, keeping the
                // center-to-bottom gap.
                return(hit.point.y + (centerYPos - bottomYPos));
            }
        }

        // Also try to do a raycast a little bit to the right of the bottom
        hits = Physics2D.RaycastAll(new Vector2(xPos + itemWidth * 0.5f, bottomYPos), new Vector2(0, 1));
        foreach (RaycastHit2D hit in hits)
        {
            if (hit.collider.gameObject.GetComponent<LakeSurface>() != null)
            {
                return (hit.point.y + (centerYPos - bottomYPos));
            }
        }

        // Also try to do a raycast a little bit to the left of the bottom
        hits = Physics2D.RaycastAll(new Vector2(xPos - itemWidth * 0.5f, bottomYPos), new Vector2(0, 1));
        foreach (RaycastHit2D hit in hits)
        {
            if (hit.collider.gameObject.GetComponent<LakeSurface>() != null)
            {
                return (hit.point.y + (centerYPos - bottomYPos));
            }
        }

        return 0;
	}
	
	/// <summary>
	/// Shifts x so that both edges, sampled 20% of the height below yPos, lie in the lake. A
	/// zero-direction ray only tests the point itself.
	/// </summary>
	public float ClosestXPositionWithinSurface(float xPos, float yPos, float width, float height)
	{
		Vector3 xCheckPosLeft = new Vector3(xPos - (width * 0.5f), yPos - height * 0.2f, 0);
		Vector3 xCheckPosRight = new Vector3(xPos + (width * 0.5f), yPos - height * 0.2f, 0);

		bool hasHitLeft = false;
		bool hasHitRight = false;
	
		// check right and left edge of transform
		RaycastHit2D[] hits = Physics2D.RaycastAll(xCheckPosLeft, Vector2.zero);
		foreach (RaycastHit2D hit in hits)
		{
			if (hit.collider.gameObject.GetComponent<LakeSurface>() != null)
			{
				hasHitLeft = true;
				break;
			}
		}
		
		hits = Physics2D.RaycastAll(xCheckPosRight, Vector2.zero);
		foreach (RaycastHit2D hit in hits)
		{
			if (hit.collider.gameObject.GetComponent<LakeSurface>() != null)
			{
				hasHitRight = true;
				break;
			}
		}
        
        bool hitRaycast = false;

		// if only right check hits, i.e. left is outside
		if (!hasHitLeft)
		{
			hits = Physics2D.RaycastAll(xCheckPosLeft, new Vector2(1,0));
			foreach (RaycastHit2D hit in hits)
			{
				if (hit.collider.gameObject.GetComponent<LakeSurface>() != null)
				{
					// Left edge is outside: put the edge where the rightward ray enters the lake.
					xPos = hit.point.x + width * 0.5f;
                    hitRaycast = true;
					break;
				}
			}
		}
		
		// if only left check hits, i.e. right is outside
		if (!hitRaycast && !hasHitRight)
		{
			hits = Physics2D.RaycastAll(xCheckPosRight, new Vector2(-1,0));
			foreach (RaycastHit2D hit in hits)
			{
				if (hit.collider.gameObject.GetComponent<LakeSurface>() != null)
				{
					xPos = hit.point.x - width * 0.5f;
					break;
				}
			}
		}
		
		return xPos;
	}

    /// <summary>
    /// Projects pos onto the "BottomArea" child collider, searching downward first and then upward.
    /// Returns pos.y unchanged when that child is absent or no ray hits it.
    /// </summary>
    public float ClosestBottomPosition(Vector2 pos)
    {
        if (bottomArea == null && transform.FindChild("BottomArea") != null)
        {
            bottomArea = transform.FindChild("BottomArea").GetComponent<PolygonCollider2D>();
        }
        
        if (bottomArea == null)
        {
            return pos.y;
        }

        // If m_Position is within area, just return m_Position
        RaycastHit2D[] hits = Physics2D.RaycastAll(pos, new Vector2(0, -1));
        foreach (RaycastHit2D hit in hits)
        {
            if (hit.collider == bottomArea)
            {
                return hit.point.y;
            }
        }

        // Didn't find anything inside, raycast upwards!
        hits = Physics2D.RaycastAll(pos, new Vector2(0, 1));
        foreach (RaycastHit2D hit in hits)
        {
            if (hit.collider == bottomArea)
            {
                return hit.point.y;
            }
        }
        
        Debug.Log("Didn't find a position on bottom!");
        return pos.y;
    }
}
