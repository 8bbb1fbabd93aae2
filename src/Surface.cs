/*
 * Keeps an ordered list of the items resting on a 2D area and gives each a z depth and sorting
 * layer from where it sits. Edges come from a PolygonCollider2D when one exists, otherwise from a
 * BoxCollider2D. Start caches the polygon's corner points and, after a 0.2 second coroutine,
 * rebuilds the list from child GeneralItems and sorts it. AddItemToSurface inserts an item at the
 * index chosen by IndexInList, then SortItems writes local z in list order and recurses into
 * nested surfaces. The lake methods walk up the parent chain to the object resting on a
 * LakeSurface and update its water line and levels when items are added or removed.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Surface : MonoBehaviour {
	
	public bool hasLimitedHeight;
	public bool onlyForCharacters;
	
	protected ArrayList itemsOnSurface = new ArrayList();
	
	public float itemOffsetY;
	
	/// <summary>
	/// The -1000 values stay in place unless Start finds a polygon collider, and the slanted-edge
	/// methods read these points only in that case.
	/// </summary>
	Vector2 topRightPolygonPoint = new Vector2(-1000f, -1000f);
	Vector2 topLeftPolygonPoint = new Vector2(-1000f, -1000f);
	Vector2 bottomRightPolygonPoint = new Vector2(-1000f, -1000f);
	Vector2 bottomLeftPolygonPoint = new Vector2(-1000f, -1000f);
	
	BoxCollider2D box;
	PolygonCollider2D polygonCollider;
	
	public bool hasDoneInitialSorting;
	
	public virtual void Awake()
    {
    }
	
	public virtual void Start () {
		if (PolygonCollider != null) {
			topRightPolygonPoint = PolygonColliderUtilities.Instance.TopRightPolygonPoint(PolygonCollider);
			topLeftPolygonPoint = PolygonColliderUtilities.Instance.TopLeftPolygonPoint(PolygonCollider);
			bottomRightPolygonPoint = PolygonColliderUtilities.Instance.BottomRightPolygonPoint(PolygonCollider);
			bottomLeftPolygonPoint = PolygonColliderUtilities.Instance.BottomLeftPolygonPoint(PolygonCollider);
		}
		
		// The list is built 0.2 seconds after Start rather than inside it.
		StartCoroutine(DoInitialSortingAfterDelay(0.2f));
	}
	
	public int NumberOfItems()
	{
		return itemsOnSurface.Count;
	}
	
	public ArrayList ItemsOnSurface{
		get{return itemsOnSurface;}
	}
	
	public BoxCollider2D Box
	{
		get
		{
			// The component is looked up on first use and cached; while it is missing, each access
			// looks it up again.
			if(box == null)
			{
				box = GetComponent<BoxCollider2D>();
			}
			return box;
		}
	}
	
	public PolygonCollider2D PolygonCollider
	{
		get
		{
			if(polygonCollider == null)
			{
				polygonCollider = GetComponent<PolygonCollider2D>();
			}
			return polygonCollider;
		}
	}
	
	public float BottomEdge()
	{
		if (PolygonCollider != null)
		{
			return transform.position.y + PolygonColliderUtilities.Instance.BottomEdge(PolygonCollider);
		}
		// Box fallback, e.g. position y 2, center y 0.5, size y 3 gives 2 + 0.5 - 1.5 = 1.
		return transform.position.y + Box.center.y - Box.size.y*0.5f;
	}
	
	public float TopEdge()
	{
		if (PolygonCollider != null)
		{
			return transform.position.y + PolygonColliderUtilities.Instance.TopEdge(PolygonCollider);
		}
		return transform.position.y + Box.center.y + Box.size.y*0.5f;
	}
	
	public float LeftEdge()
	{
		if (PolygonCollider != null)
		{
			return transform.position.x + PolygonColliderUtilities.Instance.LeftEdge(PolygonCollider);
		}
		return transform.position.x + Box.center.x - Box.size.x*0.5f;
	}
	
	public float RightEdge()
	{
		if (PolygonCollider != null)
		{
			return transform.position.x + PolygonColliderUtilities.Instance.RightEdge(PolygonCollider);
		}
		return transform.position.x + Box.center.x + Box.size.x*0.5f;
	}
	
	public float RightmostPointAtYPos(float yPos)
	{
		if (PolygonCollider == null)
		{
			return RightEdge();
		}
		
		// Finds the x of the slanted right edge at a world y. The angle is measured from vertical,
		// so its tangent is the horizontal run per unit of rise. For bottom (1,0) and top (2,2),
		// tan = 0.5, and a yPos one unit above the bottom point gives xOffset 0.5 and x =
		// position.x + 1.5. The top and bottom points must differ in y.
		float yDist = topRightPolygonPoint.y - bottomRightPolygonPoint.y;
		float distBetweenPoints = (topRightPolygonPoint - bottomRightPolygonPoint).magnitude;
		float angle = Mathf.Acos(yDist/distBetweenPoints);
		float deltaYPos = yPos - (transform.position.y + bottomRightPolygonPoint.y);
		float tanAngle = Mathf.Tan(angle);
		float xOffset = tanAngle * deltaYPos;
		// When the edge leans left going up, the offset is negated.
		if (bottomRightPolygonPoint.x > topRightPolygonPoint.x) {
			xOffset *= -1;
		}
		
		return transform.position.x + bottomRightPolygonPoint.x + xOffset;
	}
	
	public float LeftmostPointAtYPos(float yPos)
	{
		if (PolygonCollider == null)
		{
			return LeftEdge();
		}
		
		// Same calculation as RightmostPointAtYPos, applied to the left-hand corner points.
		float yDist = topLeftPolygonPoint.y - bottomLeftPolygonPoint.y;
		float distBetweenPoints = (topLeftPolygonPoint - bottomLeftPolygonPoint).magnitude;
		float angle = Mathf.Acos(yDist/distBetweenPoints);
		float deltaYPos = yPos - (transform.position.y + bottomLeftPolygonPoint.y);
		float tanAngle = Mathf.Tan(angle);
		float xOffset = tanAngle * deltaYPos;
		if (bottomLeftPolygonPoint.x > topLeftPolygonPoint.x) {
			xOffset *= -1;
		}
		
		return transform.position.x + bottomLeftPolygonPoint.x + xOffset;
	}
	
	public virtual bool ItemFitsOnSurface(Bounds itemBounds)
	{		
		// Height is checked only when hasLimitedHeight is set, and width is always checked, both
		// against the full edge span.
		if (hasLimitedHeight)
		{
			if(TopEdge()-BottomEdge() < itemBounds.size.y){
				return false;
			}
		}
		
		if(RightEdge()-LeftEdge() < itemBounds.size.x){
			return false;
		}
		
		return true;
	}
	
	public bool ItemIsOnSurface(Bounds itemBounds)
	{
		// Tests the item's bottom-center point; a point lying exactly on an edge counts as off the
		// surface.
		Vector2 itemOffset = new Vector2(itemBounds.center.x, 
			itemBounds.center.y - itemBounds.size.y*0.5f);
		
		if(itemOffset.x > LeftEdge() && itemOffset.x < RightEdge() &&
			itemOffset.y < TopEdge() && itemOffset.y > BottomEdge() )
		{
			return true;
		}
		return false;
	}
	
	//--------- lake surface methods -----------
	
	public Transform TopParentInLakeSurface() {
		// Returns the transform whose parent carries a LakeSurface, starting with this one. If
		// another Surface is met first, it defers to that surface's own search, so nested surfaces
		// resolve to the same object. Returns null when no LakeSurface ancestor exists.
		Transform temp = transform;
		
		Transform parentTransform = transform.parent;
		while (parentTransform != null) {
			if (parentTransform.GetComponent<LakeSurface>() != null) {
				return temp;
			} else if (parentTransform.GetComponent<Surface>() != null) {
				return parentTransform.GetComponent<Surface>().TopParentInLakeSurface();
			} else {
				temp = parentTransform;
				parentTransform = parentTransform.parent;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Uses the position the item is about to take; DidFinishAddingItem uses the item's current
	/// position.
	/// </summary>
	public void WillAddItemAtPosition(DraggableItem item, Vector3 position) {
		CheckIfItemParentIsInLake(item, position);
	}
	
	public virtual void DidFinishAddingItem(DraggableItem item) {
		CheckIfItemParentIsInLake(item, item.transform.position);
	}
	
	private void CheckIfItemParentIsInLake(DraggableItem item, Vector3 position) {
		Transform topParentInLake = TopParentInLakeSurface();
		if (topParentInLake != null && topParentInLake.gameObject.GetComponent<DraggableItem>() != null) {
			// A null removed item and this item as added, then the item's water material and
			// level, then the outer object's level.
			topParentInLake.gameObject.GetComponent<DraggableItem>().UpdateWaterLineScaleAndPosition(null, item, position);
			
			item.AddWaterMaterial();
			item.UpdateWaterLevel(true);
			
			topParentInLake.gameObject.GetComponent<DraggableItem>().UpdateWaterLevel(true);
		}
	}
	
	//------------------------------------------
	
	public void AddToSurface(GeneralItem item, float itemPositionY)
	{
		AddItemToSurface(item, itemPositionY);
	}
	
	protected virtual void AddItemToSurface(GeneralItem item, float itemPositionY)
	{
		// A duplicate is removed and reinserted so the list never holds an item twice.
		if (itemsOnSurface.Contains(item)) {
			Debug.LogWarning ("Warning! " + item.gameObject.name + " is already on surface: " + gameObject.name);
			itemsOnSurface.Remove(item);
		}
		
		int itemIndexInList = IndexInList(item, itemsOnSurface, itemPositionY, false);
		itemsOnSurface.Insert(itemIndexInList, item);
		// The layer is set from the target y, and SortItems skips this item, so its current
		// position does not overwrite that layer.
		item.UpdateSortingLayer (itemPositionY);
		
		SortItems(item, itemPositionY);
		
		// Only draggable items that end up under the sidewalk surface's transform are reported.
		if (item is DraggableItem && Utilities.Instance.GetSidewalkSurface() != null && item.gameObject.transform.IsChildOf(Utilities.Instance.GetSidewalkSurface().transform)) {
			Utilities.Instance.AddedToSidewalk((DraggableItem)item);
		}
	}
	
	public virtual void RemoveItemFromSurface(GeneralItem item)
	{
		itemsOnSurface.Remove(item);
		
		if (item is DraggableItem) {
			Transform topParentInLake = TopParentInLakeSurface();
			if (topParentInLake != null && topParentInLake.gameObject.GetComponent<DraggableItem>() != null) {
				topParentInLake.gameObject.GetComponent<DraggableItem>().UpdateWaterLineScaleAndPosition((DraggableItem)item, null, Vector3.zero);
				// A container or stackable surface that is not on the lake bottom is detached and
				// dropped onto the lake. Its world position is captured first and reapplied after
				// unparenting. The lake is found by the object name "LakeSurface".
				if (topParentInLake.gameObject.GetComponent<DraggableContainer>() != null || topParentInLake.gameObject.GetComponent<StackableSurface>() != null) {

					if (!topParentInLake.gameObject.GetComponent<DraggableItem>().ItemIsOnBottomOfLake())
					{
						Vector3 pos = topParentInLake.position;
						LakeSurface lake = GameObject.Find("LakeSurface").GetComponent<LakeSurface>();
						topParentInLake.gameObject.GetComponent<DraggableItem>().RemoveItemFromSurface();
						topParentInLake.gameObject.GetComponent<DraggableItem>().CancelAllAnimations();
						topParentInLake.gameObject.GetComponent<DraggableItem>().RemoveWaterLine();
						topParentInLake.parent = null;
						topParentInLake.position = pos;
						topParentInLake.gameObject.GetComponent<DraggableItem>().DropDownToNearestSurface(true, lake);
					}
				}
			}
		}
	}
	
	protected IEnumerator DoInitialSortingAfterDelay(float waitTime)
    {
       yield return new WaitForSeconds(waitTime);
       // Builds the list first, then assigns z and sorting layers from it.
       DoInitialSorting();
	   SortItems();
	}
	
	public virtual void DoInitialSorting()
	{
		// The rebuild runs only once per instance, on whichever call reaches it first.
		if (hasDoneInitialSorting == true) {
			return;
		}
		hasDoneInitialSorting = true;
		
		itemsOnSurface.Clear();
		
		// Only direct children are enumerated. useZPos breaks ties in bottom height by z.
		foreach(Transform childTransform in transform)
		{
			GeneralItem item = childTransform.gameObject.GetComponent<GeneralItem>();
			
			if (item == null)
			{
				continue;
			}
			
			int itemIndexInList = IndexInList (item, itemsOnSurface, childTransform.position.y, true);
			itemsOnSurface.Insert(itemIndexInList, item);
		}
		
	}
	
	public virtual void SortItems() {
		SortItems(null, 0f);
	}
	
	/// <summary>
	/// The entry at index i gets local z of -0.001 * (i + 1), so the third entry gets -0.003 and
	/// later entries sit at more negative z. Only z changes, and nested surfaces with items are
	/// re-sorted too.
	/// </summary>
	public virtual void SortItems(GeneralItem itemToSort, float targetPosY)
	{
		float sortAmount = 0.001f;
		int currentSortIndex = 1;
		
		for(int i = 0; i < itemsOnSurface.Count; i++)
		{
			GeneralItem item = (GeneralItem)itemsOnSurface[i];
			
			item.transform.localPosition = new Vector3(item.transform.localPosition.x, item.transform.localPosition.y, -sortAmount*currentSortIndex);
			if (item != itemToSort) {
				item.UpdateSortingLayer(item.transform.position.y);
			}
			
			if (item.GetComponent<Surface>() != null && item.GetComponent<Surface>().NumberOfItems() > 0)
			{
				item.GetComponent<Surface>().SortItems();
			}
			
			currentSortIndex++;
		}
	}
	
	/// <summary>
	/// Returns the index of the first entry whose bottom lies below the new item's bottom
	/// (targetPosY minus half its height), comparing values rounded to 3 decimals, so the list runs
	/// from highest bottom to lowest. For example, with bottoms [3, 1], a target y of 2.5 and
	/// extents of 0.5, the new bottom is 2 and the result is index 1. An empty list gives 0, and if
	/// no entry is lower the item is appended.
	/// </summary>
	protected virtual int IndexInList(GeneralItem item, ArrayList tempList, float targetPosY, bool useZPos)
	{
		if(tempList.Count == 0){
			return 0;
		}
		
		int tempInt = -1;
		int counter = 0;
		foreach (GeneralItem tempItem in tempList) {
			float tempItemBottom = tempItem.GetBottomPos ();
			Bounds itemBoundsOuter = item.BoundsOnSurface(this);
			
			float bottomOfItem = targetPosY - itemBoundsOuter.extents.y;
			
			if (Math.Round(bottomOfItem, 3) > Math.Round(tempItemBottom, 3)) {
				tempInt = counter;
				break;
			} else if (useZPos && Math.Round(bottomOfItem, 3) == Math.Round(tempItemBottom, 3) && Math.Round(item.gameObject.transform.position.z, 3) > Math.Round(tempItem.gameObject.transform.position.z, 3)) {
				tempInt = counter;
				break;
			}
			counter++;
		}
		
		if(tempInt == -1){
			tempInt = tempList.Count;
		}
		
		return tempInt;
	}
	
	/// <summary>
	/// Height from this item's bottom to the highest sprite top among itself and its descendants.
	/// Child GeneralItems use bounds for their z rotation instead of sprite bounds. Without a
	/// SpriteRenderer and a GeneralItem, the box height is returned instead.
	/// </summary>
	public float CalculateTotalHeight()
	{
		if (gameObject.GetComponent<SpriteRenderer>() != null && gameObject.GetComponent<GeneralItem>() != null)
		{
			float highestPoint = transform.position.y + gameObject.GetComponent<SpriteRenderer>().bounds.size.y*0.5f;
			
			SpriteRenderer[] spriteRenderers = GetComponentsInChildren<SpriteRenderer>();
			foreach (SpriteRenderer sprite in spriteRenderers) {
				float tempHighestPoint = sprite.transform.position.y + sprite.bounds.size.y*0.5f;
				
				if (sprite.gameObject.GetComponent<GeneralItem>() != null)
				{
					GeneralItem item = sprite.gameObject.GetComponent<GeneralItem>();
					Bounds boundsOuter = item.BoundsForRotation(item.transform.eulerAngles.z);
					
					tempHighestPoint = item.transform.position.y + boundsOuter.size.y*0.5f;
				}
				
				if (tempHighestPoint > highestPoint) {
					highestPoint = tempHighestPoint;
				}
			}
			
			return (highestPoint-gameObject.GetComponent<GeneralItem>().GetBottomPos());
		}
		else
		{
			return Box.size.y;
		}
	}
}
