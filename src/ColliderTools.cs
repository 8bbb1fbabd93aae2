using UnityEngine;

// MonoBehaviour so we can debug by clicking in inspector, but normally just use static
public class ColliderTools:MonoBehaviour {
	
	// Colliders are scaled to be at least a minimum physical touch size in both dimensions
	// Unit width of screen = camera.pixelWidth/(2*orthographicSize)
	public static float minTouchSizeInUnits;
	
	public static void SetMinTouchSize() {
		// Try to get the density from the operating system, but in Unity Editor guess 132dpi (Nexus 7)
		float dpi = Screen.dpi;
		// Screen.dpi is 0 when the density is unknown, so a fixed density is used instead.
		if (dpi == 0) {
			dpi = 132.0f;
		}
		const float touchSizeInInches = 0.26993865f;
		// Pixels per world unit, because the orthographic size is half the visible height in
		// units.
		float camPxWidth = Camera.main.pixelHeight/(Camera.main.orthographicSize * 2.0f);
		
		float touchSizeInPx = dpi * touchSizeInInches;
		// For example, 132 dpi gives about 35.6 px; with 800 px and size 5 (80 px per unit), that
		// is about 0.45 units.
		minTouchSizeInUnits = touchSizeInPx/camPxWidth;
		
		Debug.Log("A density "+dpi+" dpi, gives a minimum touch size of "+touchSizeInPx.ToString("F0")+" px ("+minTouchSizeInUnits.ToString("F2")+" units)");
	}

	public static void AdjustCollidersMinSize() {
		if (Application.isEditor) { return; }
		int numAdjusted = 0; // For debugging
		
		DraggableItem[] draggableItems = (DraggableItem[])FindObjectsOfType(typeof(DraggableItem));
		foreach (DraggableItem item in draggableItems) {
			// Ignore containers and stacks
			if (item.gameObject.GetComponent<ContainerSurface>() != null) {
				continue;
			}
			if (item.gameObject.GetComponent<StackableSurface>() != null) {
				continue;
			}
			if (item.gameObject.GetComponent<ToggleSprite>() != null) {
				continue;
			}
			if (SetMinSizeForCollider(item.GetComponent<BoxCollider2D>())) {
				numAdjusted++;
			}
		}
	}
	
	/// <summary>
	/// Changes the minimum size (in units) for a collider to be the minTouchSizeInUnits
	/// </summary>
	/// <returns>true if the collider was changed</returns>
	public static bool SetMinSizeForCollider(BoxCollider2D collider) {
		// Do nothing in the editor
		if (Application.isEditor) return false;
		// Minimum size must have been set
		if (minTouchSizeInUnits == 0.0f) SetMinTouchSize();
		
		Vector2 size = collider.size;
		Vector2 originalSize = size;
		// Each axis grows on its own and is never shrunk.
		if (size.x < minTouchSizeInUnits) size.x = minTouchSizeInUnits;
		if (size.y < minTouchSizeInUnits) size.y = minTouchSizeInUnits;
		
		// Size is a struct value, so the changed copy must be assigned back.
		collider.size = size;
		// False when both axes were already at least the minimum.
		if (size == originalSize) return false;
		return true;
	}
}
