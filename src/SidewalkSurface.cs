/*
 * Acts as a floor that accepts any item. It sizes its own box collider at wake-up and re-sorts
 * every item after each add or remove. Every item sorts at the sidewalk's own y, so the only thing
 * that separates them is list order, applied through small local z offsets.
 */
using UnityEngine;

public class SidewalkSurface : FloorSurface
{
	public Sidewalk Sidewalk;

    public float colliderOffsetY = 0.2f;
    public override void Awake()
    {
        base.Awake();

        // The collider spans twice the room's horizontal extent and is centered on this object,
        // and its height comes from the Sidewalk field; if that field is unassigned, this line
        // throws.
        BoxCollider2D boxCollider = gameObject.AddComponent<BoxCollider2D>();
        float boxWidth = RoomDimensions.Instance.Bounds.max.x - RoomDimensions.Instance.Bounds.min.x;
        boxCollider.size = new Vector2(boxWidth * 2f, Sidewalk.Height);
        boxCollider.center = new Vector2(0, colliderOffsetY);
    }
    
    public override bool ItemFitsOnSurface(Bounds itemBounds)
    {
        // Always true for sidewalk!!
        return true;
    }
    
    protected override void AddItemToSurface(GeneralItem item, float itemPositionY)
    {
        base.AddItemToSurface(item, itemPositionY);

        // Sorts all the items
        SortItems();
    }

    public override void RemoveItemFromSurface(GeneralItem item)
    {
        base.RemoveItemFromSurface(item);

        // Sorts all the items
        SortItems();
    }

    /// <summary>
    /// Left empty, so base initial sorting never runs for this surface.
    /// </summary>
    public override void DoInitialSorting()
    {
        //placement in layer is done when added
    }

    public override void SortItems(GeneralItem itemToSort, float targetPosY)
    {
        float zIncrement = 0.001f;
        int index = 1;
        for (int i = 0; i < itemsOnSurface.Count; i++)
        {
            GeneralItem itemInLayer = (GeneralItem)itemsOnSurface[i];
            // Index 1 gives z -0.001 and index 3 gives -0.003, so z spacing follows list position.
            itemInLayer.transform.localPosition = new Vector3(itemInLayer.transform.localPosition.x, itemInLayer.transform.localPosition.y, -zIncrement * index);

            // don't sort itemToSort, that one will be set when sigma surface is taking care of it
            if (itemInLayer != itemToSort)
            {
                itemInLayer.UpdateSortingLayer(gameObject.transform.position.y);
            }
            
            if (itemInLayer.GetComponent<Surface>() != null && itemInLayer.GetComponent<Surface>().NumberOfItems() > 0)
            {
                itemInLayer.GetComponent<Surface>().SortItems();
            }

            index++;
        }
    }
}
