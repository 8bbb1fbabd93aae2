/*
 * Finds which surface a dragged item should land on, and answers related point queries, using 2D
 * raycasts against the scene's colliders. Two per-frame caches keep the results of point casts and
 * downward casts keyed by x and y, and LateUpdate empties them. SurfaceBelowItem samples several
 * points around the item's bounds and passes each candidate through SurfaceIsValidForItem. It
 * keeps the candidate with the highest sorting order, then falls back to a floor directly
 * underneath, the lake, and finally the bottom surface. The other public queries find bar code
 * readers, mouths, drink containers, doors and the lowest character or container at a point. Awake
 * must run before any query, because it sets the static instance and looks up the fallback
 * surfaces.
 */
using UnityEngine;
using System.Collections.Generic;

public class SurfaceManager : MonoBehaviour {
	/// <summary>
	/// Set in Awake, so it is null until then; if several managers exist, the last one to wake
	/// replaces the others.
	/// </summary>
	static SurfaceManager instance;
	public static SurfaceManager Instance { 
		get {
			return instance;
		}
	}
	/// <summary>
	/// Found by name in Awake and returned as the last fallback of SurfaceBelowItem; stays null
	/// when no object of that name exists.
	/// </summary>
	Surface bottomSurface;
	/// <summary>
	/// Enables the lake checks in SurfaceBelowItem only when the scene has an object with this
	/// name; otherwise those checks are skipped.
	/// </summary>
	LakeSurface lakeSurface;
	
	/// <summary>
	/// Cached raycast results, keyed by exact x and y with z dropped, so two queries count as the
	/// same only when both floats match exactly; both dictionaries are emptied in LateUpdate, so an
	/// entry lives for at most one frame.
	/// </summary>
	Dictionary<Vector2, RaycastHit2D[]> hitsAtPosition = new Dictionary<Vector2, RaycastHit2D[]>();
	Dictionary<Vector2, RaycastHit2D[]> hitsBelowPosition = new Dictionary<Vector2, RaycastHit2D[]>();
	
	/// <summary>
	/// Pushes the "Surfaces" root to z = 1 while keeping its x and y; if no such object exists,
	/// nothing happens.
	/// </summary>
	void Start() {
		GameObject surfaces = GameObject.Find("Surfaces");
		if(surfaces != null) {
			surfaces.transform.position = new Vector3(surfaces.transform.position.x, surfaces.transform.position.y, 1.0f);
		}
	}
	
	/// <summary>
	/// Each Find runs twice by name; if the object exists but lacks the component, GetComponent
	/// leaves the field null.
	/// </summary>
	void Awake() {
		instance = this;
		
		if(GameObject.Find("FloorSurfaceBottom") != null) {
			bottomSurface = GameObject.Find("FloorSurfaceBottom").GetComponent<Surface>();
		}
		
		if(GameObject.Find("LakeSurface") != null) {
			lakeSurface = GameObject.Find("LakeSurface").GetComponent<LakeSurface>();
		}
	}
	
	/// <summary>
	/// A RaycastAll with a zero direction returns every collider overlapping the point; the cached
	/// array itself is handed back, so all callers in the same frame share one array and must not
	/// modify it.
	/// </summary>
	RaycastHit2D[] HitsAtPosition(Vector3 pos) {
		Vector2 key = new Vector2(pos.x, pos.y);
		if(hitsAtPosition.ContainsKey(key)) {
            return  hitsAtPosition[key];
        }
        RaycastHit2D[] hits = Physics2D.RaycastAll(pos, Vector2.zero) ;
		hitsAtPosition.Add(key, hits);
        return hitsAtPosition[key];
    }
	
	/// <summary>
	/// Unbounded downward cast from the point, cached the same way as HitsAtPosition;
	/// NearestSurfaceBelowPos and LowestContainerAtPosition rely on it.
	/// </summary>
	RaycastHit2D[] HitsBelowPosition(Vector3 pos) {
		Vector2 key = new Vector2(pos.x, pos.y);
		if(hitsBelowPosition.ContainsKey(key)) {
            return  hitsBelowPosition[key];
        }
        RaycastHit2D[] hits = Physics2D.RaycastAll(pos, new Vector2(0, -1));
		hitsBelowPosition.Add(key, hits);
        return hitsBelowPosition[key];
    }
	
	/// <summary>
	/// Characters never get scanned; any other item is passed to every BarCodeReader overlapping
	/// the point, so two overlapping readers both scan it.
	/// </summary>
	public void BarCodeReaderAtPosition(Vector3 startPosForRay, GeneralItem item) {
		if(item is DraggableCharacter) {
			return;
		}
		RaycastHit2D[] hits = HitsAtPosition(startPosForRay);
		foreach (RaycastHit2D hit in hits) {
			BarCodeReader reader = hit.collider.gameObject.GetComponent<BarCodeReader>();
			if(reader) {
				reader.Scan(item);
			}
		}
	}
	
	/// <summary>
	/// Converts the head's local mouthPosition to world space and accepts the head only if the
	/// point lies within 0.35 units of it; the first match in hit order wins. Example: mouth at (2,
	/// 3) and a query at (2.2, 3.1) gives a distance of about 0.224, so that head is returned.
	/// </summary>
	public CharacterHeadSurface MouthAtPosition(Vector2 startPosForRay) {
		RaycastHit2D[] hits = HitsAtPosition(startPosForRay);
		foreach (RaycastHit2D hit in hits) {
			CharacterHeadSurface surface = hit.collider.gameObject.GetComponent<CharacterHeadSurface>();
			
			if(surface) {
				Vector2 mouthOffset = surface.transform.TransformPoint(new Vector2(surface.mouthPosition.x, surface.mouthPosition.y));
				float distance = Vector2.Distance(startPosForRay, mouthOffset);
				if(distance < 0.35f) {
					return surface;
				}
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Uses an uncached upward cast. A container qualifies when its pivot lies within 0.3
	/// horizontally and 0 to under 0.3 above the point. Example: a point at (1, 1) and a pivot at
	/// (1.1, 1.2) gives dx 0.1 and dy 0.2, so it is accepted; a pivot at (1, 0.9) gives a negative
	/// dy and is skipped.
	/// </summary>
	public DrinkContainerSurface DrinkContainerAbovePosition(Vector2 startPosForRay, Surface ignoreSurface) {
		RaycastHit2D[] hits = Physics2D.RaycastAll(startPosForRay, new Vector2(0, 1));
		foreach (RaycastHit2D hit in hits) {
			DrinkContainerSurface surface = hit.collider.gameObject.GetComponent<DrinkContainerSurface>();
			if(surface && surface != ignoreSurface) {
				if(Mathf.Abs(((startPosForRay.x) - (surface.gameObject.transform.position.x) )) > 0.3f) {
					continue;
				}
				float distance = surface.gameObject.transform.position.y - (startPosForRay.y);
				
				if(distance < 0.3f && distance >= 0f) {
					return surface;
				}
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// The container's top is taken as pivot y plus half the height, using the sprite bounds when a
	/// sprite exists and the Box size otherwise. Example: pivot y 1 and height 0.8 put the top at
	/// 1.4; a point at y 1.6 gives a distance of 0.2, inside the range of -0.5 to under 0.5, so the
	/// container is accepted if dx is at most 0.5.
	/// </summary>
	public DrinkContainerSurface DrinkContainerBelowPosition(Vector2 startPosForRay, Surface ignoreSurface) {
		RaycastHit2D[] hits = HitsBelowPosition(startPosForRay);
		foreach (RaycastHit2D hit in hits) {
			DrinkContainerSurface surface = hit.collider.gameObject.GetComponent<DrinkContainerSurface>();
			if(surface && surface != ignoreSurface) {
				float height;
				if(surface.gameObject.GetComponent<SpriteRenderer>() != null && surface.gameObject.GetComponent<SpriteRenderer>().sprite != null) {
					Bounds spriteBounds = surface.gameObject.GetComponent<SpriteRenderer>().sprite.bounds;
					height = spriteBounds.size.y;
				} else {
					height = surface.Box.size.y;
				}
				
				float distance =  startPosForRay.y - (surface.gameObject.transform.position.y+height*0.5f);
				float distanceX = Mathf.Abs(((startPosForRay.x) - (surface.gameObject.transform.position.x) ));
				
				if(distanceX > 0.5f) {
					continue;
				}
				if(distance < 0.5f && distance >= -0.5f) {
					return surface;
				}
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Convenience overload for the normal, non-hand search.
	/// </summary>
	public Surface SurfaceBelowItem(DraggableItem item) {
		return SurfaceBelowItem(item, false);
	}
	
	/// <summary>
	/// Samples six points from the item's rotated bounds, shifted vertically by Center().y, and
	/// collects candidates from them. topCenter sits at the center's height rather than at the top
	/// edge. The result may be null when no candidate, lake or bottom surface applies.
	/// </summary>
	public Surface SurfaceBelowItem(DraggableItem item, bool onlyLookForHands) { 
		Bounds itemBounds = item.BoundsForRotation(item.transform.eulerAngles.z);
		Vector2 bottomCenter = new Vector2(item.transform.position.x, item.transform.position.y-itemBounds.extents.y+item.Center().y);
		Vector2 topLeftCorner = new Vector2(item.transform.position.x-itemBounds.extents.x, item.transform.position.y+itemBounds.extents.y+item.Center().y);
		Vector2 topRightCorner = new Vector2(item.transform.position.x+itemBounds.extents.x, item.transform.position.y+itemBounds.extents.y+item.Center().y);
		Vector2 bottomLeftCorner = new Vector2(item.transform.position.x-itemBounds.extents.x, item.transform.position.y-itemBounds.extents.y+item.Center().y);
		Vector2 bottomRightCorner = new Vector2(item.transform.position.x+itemBounds.extents.x, item.transform.position.y-itemBounds.extents.y+item.Center().y);
		Vector2 topCenter = new Vector2(item.transform.position.x, item.transform.position.y+item.Center().y);
		Surface nearestSurface = null;

		// for characters, the center is way off
		if(item is DraggableCharacter) {

			topLeftCorner = new Vector2(item.transform.position.x - item.ItemSize().x*0.5f, item.transform.position.y + item.ItemSize().y*0.3f);
			topRightCorner = new Vector2(item.transform.position.x + item.ItemSize().x*0.5f, item.transform.position.y + item.ItemSize().y*0.3f);
			bottomLeftCorner = new Vector2(item.transform.position.x - item.ItemSize().x*0.5f, item.transform.position.y);
			bottomRightCorner = new Vector2(item.transform.position.x + item.ItemSize().x*0.5f, item.transform.position.y);
			bottomCenter = new Vector2(item.transform.position.x, item.transform.position.y);
			topCenter = new Vector2(item.transform.position.x + item.Center().x, item.transform.position.y + item.ItemSize().y*0.15f);
		}

		List<Surface> nearestSurfaces = new List<Surface>();
		
		
		// Hand-only search: only CharacterHandSurface hits at five points are considered, since
		// bottomCenter is skipped here; each is validated and each surface is added once.
		if(onlyLookForHands) {
			foreach (Surface sfc in HandSurfacesAtPos(topLeftCorner, item)) {
				if(!SurfaceIsValidForItem(sfc, item)) {
					continue;
				} else if(!nearestSurfaces.Contains(sfc)) {
					nearestSurfaces.Add(sfc);
				}
			}
			
			foreach (Surface sfc in HandSurfacesAtPos(topRightCorner, item)) {
				if(!SurfaceIsValidForItem(sfc, item)) {
					continue;
				} else if(!nearestSurfaces.Contains(sfc)) {
					nearestSurfaces.Add(sfc);
				}
			}
			
			foreach (Surface sfc in HandSurfacesAtPos(bottomLeftCorner, item)) {
				if(!SurfaceIsValidForItem(sfc, item)) {
					continue;
				} else if(!nearestSurfaces.Contains(sfc)) {
					nearestSurfaces.Add(sfc);
				}
			}
			
			foreach (Surface sfc in HandSurfacesAtPos(bottomRightCorner, item)) {
				if(!SurfaceIsValidForItem(sfc, item)) {
					continue;
				} else if(!nearestSurfaces.Contains(sfc)) {
					nearestSurfaces.Add(sfc);
				}
			}
			
			foreach (Surface sfc in HandSurfacesAtPos(topCenter, item)) {
				if(!SurfaceIsValidForItem(sfc, item)) {
					continue;
				} else if(!nearestSurfaces.Contains(sfc)) {
					nearestSurfaces.Add(sfc);
				}
			}
		} else {
			// Quick path: looks for a container or stackable within a 0.5-unit downward ray and
			// returns it at once if bottomCenter is 0 to under 0.4 above its top edge. Example: a
			// top edge at 2.0 and bottomCenter.y 2.25 gives 0.25, so it is returned. When nothing
			// is found the type checks fail and the search continues.
			nearestSurface = NearestSurfaceBelowPos(bottomCenter, item, true, 0.5f);
			if(nearestSurface is ContainerSurface || nearestSurface is StackableSurface) {
				if((bottomCenter.y) - nearestSurface.TopEdge() >= 0.0f && (bottomCenter.y) - nearestSurface.TopEdge() < 0.4f) {
					return nearestSurface;
				}
			}
			
			// Both center points add every valid surface; the two top corners skip containers, and
			// for edible items also heads; the bottom corners skip heads only for edible items.
			foreach (Surface sfc in NearestSurfacesAtPos(topCenter, item)) {
				if(!nearestSurfaces.Contains(sfc)) {
					nearestSurfaces.Add(sfc);
				}
			}

			foreach (Surface sfc in NearestSurfacesAtPos(bottomCenter, item)) {
				if(!nearestSurfaces.Contains(sfc)) {
					nearestSurfaces.Add(sfc);
				}
			}
			
			foreach (Surface sfc in NearestSurfacesAtPos(topLeftCorner, item)) {
				if(item.isEdible && sfc is CharacterHeadSurface) {
					continue;
				}
				if(sfc is ContainerSurface) {
					continue;
				}
				if(!nearestSurfaces.Contains(sfc)) {
					nearestSurfaces.Add(sfc);
				}
			}
			
			foreach (Surface sfc in NearestSurfacesAtPos(topRightCorner, item)) {
				if(item.isEdible && sfc is CharacterHeadSurface) {
					continue;
				}
				if(sfc is ContainerSurface) {
					continue;
				}
				if(!nearestSurfaces.Contains(sfc)) {
					nearestSurfaces.Add(sfc);
				}
			}
				
			foreach (Surface sfc in NearestSurfacesAtPos(bottomLeftCorner, item)) {
				if(item.isEdible && sfc is CharacterHeadSurface) {
					continue;
				}
				if(!nearestSurfaces.Contains(sfc)) {
					nearestSurfaces.Add(sfc);
				}
			}
			
			foreach (Surface sfc in NearestSurfacesAtPos(bottomRightCorner, item)) {
				if(item.isEdible && sfc is CharacterHeadSurface) {
					continue;
				}
				if(!nearestSurfaces.Contains(sfc)) {
					nearestSurfaces.Add(sfc);
				}
			}
			
			// no surfaces found
			if(nearestSurfaces.Count == 0) {
				nearestSurface = null;
				
				nearestSurface = NearestSurfaceBelowPos(bottomLeftCorner, item, false, 100);
				if(nearestSurface != null) {
					nearestSurfaces.Add(nearestSurface);
				}
				nearestSurface = NearestSurfaceBelowPos(bottomRightCorner, item, false, 100);
				
				if(nearestSurface != null) {
					nearestSurfaces.Add(nearestSurface);
				}
			}
		}
		
		// Keeps the highest sorting order, and the first one found on a tie, except that a
		// container or a hand replaces a head of equal order. Example: a shelf at order 5 and a
		// tabletop at 7 gives the tabletop.
		Surface bestFitSurface = null;
		
		foreach (Surface sfc in nearestSurfaces) {
			if(bestFitSurface == null) {
				bestFitSurface = sfc;
			} else if(SortingOrderForSurface(sfc) > SortingOrderForSurface(bestFitSurface)) {
				bestFitSurface = sfc;
			} else if(SortingOrderForSurface(sfc) == SortingOrderForSurface(bestFitSurface)) {
				if(sfc is ContainerSurface && bestFitSurface is CharacterHeadSurface) {
					bestFitSurface = sfc;
				} else if(sfc is CharacterHandSurface && bestFitSurface is CharacterHeadSurface) {
					bestFitSurface = sfc;
				}
			}
		}
		
		// When a floor wins, the floor directly under bottomCenter replaces it, so a floor touched
		// only by a corner is not used when another floor lies below the center.
		if(bestFitSurface is FloorSurface) {
			Surface floorSurface = NearestSurfaceBelowPos(bottomCenter, item, false, 100);
			
			if(floorSurface != null && floorSurface is FloorSurface) {
				bestFitSurface = floorSurface;
			}
		}
		
		// bottomSurface is not returned here, so the lake checks below still get a chance before
		// it becomes the fallback.
		if(bestFitSurface != null && bestFitSurface != bottomSurface) {
			
			// Hat targets are redirected to the top hat of the wearer's stack: a worn hat always
			// redirects, and a head redirects only when the item is a hat and the character
			// already wears one.
			if((bestFitSurface is HatSurface) && ((HatSurface)bestFitSurface).AttachedToCharacter() != null) {
				bestFitSurface = ((HatSurface)bestFitSurface).AttachedToCharacter().TopHatSurface();
			} else if(bestFitSurface is CharacterHeadSurface && item is DraggableHat && ((CharacterHeadSurface)bestFitSurface).character.TopHatSurface() != null) {
				bestFitSurface = ((CharacterHeadSurface)bestFitSurface).character.TopHatSurface();
			}
			
			return bestFitSurface;
		}
		
		// Check if we can put items in the lake
		if(lakeSurface) {
			RaycastHit2D[] hits = Physics2D.RaycastAll(bottomLeftCorner, new Vector2(0, 1));
			
			foreach (RaycastHit2D hit in hits) {
				if(hit.collider.gameObject.GetComponent<LakeSurface>() != null) {
					return hit.collider.gameObject.GetComponent<LakeSurface>();
				}
			}
			hits = Physics2D.RaycastAll(bottomRightCorner, new Vector2(0, 1));
			
			foreach (RaycastHit2D hit in hits) {
				if(hit.collider.gameObject.GetComponent<LakeSurface>() != null) {
					return hit.collider.gameObject.GetComponent<LakeSurface>();
				}
			}
			
			hits = Physics2D.RaycastAll(bottomLeftCorner, new Vector2(0, -1));
			
			foreach (RaycastHit2D hit in hits) {
				if(hit.collider.gameObject.GetComponent<LakeSurface>() != null) {
					return hit.collider.gameObject.GetComponent<LakeSurface>();
				}
			}
			hits = Physics2D.RaycastAll(bottomRightCorner, new Vector2(0, -1));
			
			foreach (RaycastHit2D hit in hits) {
				if(hit.collider.gameObject.GetComponent<LakeSurface>() != null) {
					return hit.collider.gameObject.GetComponent<LakeSurface>();
				}
			}
				
			if(bottomLeftCorner.x < RoomDimensions.Instance.Bounds.min.x) {
				return lakeSurface;
			}
		}
		
		// Final fallback; null if Awake found no bottom surface.
		return bottomSurface;
	}
	
	/// <summary>
	/// Priority: the surface's own SpriteRenderer, then a tabletop's sprite, then a tabletop's
	/// order derived from its bottom edge position; without those, the fixed values are floor 0,
	/// shelf 1 and anything else 2.
	/// </summary>
	int SortingOrderForSurface(Surface aSurface) {
		if(aSurface.gameObject.GetComponent<SpriteRenderer>() != null) {
			return aSurface.gameObject.GetComponent<SpriteRenderer>().sortingOrder;
		} else if(aSurface is TabletopSurface && ((TabletopSurface)aSurface).tabletopSprite != null) {
			return (((TabletopSurface)aSurface).tabletopSprite).sortingOrder;
		} else if(aSurface is TabletopSurface && ((TabletopSurface)aSurface).tabletopSprite == null) {
			return Utilities.Instance.LayerOrderForPosition(new Vector3(aSurface.transform.position.x, aSurface.BottomEdge(), aSurface.transform.position.z));
		} else if(aSurface is FloorSurface) {
			return 0;
		} else if(aSurface is ShelfSurface) {
			return 1;
		} else {
			return 2;
		}
	}
	
	/// <summary>
	/// Accepts a Surface on the hit object, or one reached through an ISurfaceRelay component
	/// looked up by name, because the generic call needs a component type; only surfaces valid for
	/// the item are returned, in hit order.
	/// </summary>
	List<Surface> NearestSurfacesAtPos(Vector2 startPosForRay, DraggableItem item) {
		RaycastHit2D[] hits = HitsAtPosition(startPosForRay);
		
		List<Surface> surfaces = new List<Surface>();
		foreach (RaycastHit2D hit in hits) {
			Surface surface = hit.collider.gameObject.GetComponent<Surface>();
			if(surface == null && hit.collider.gameObject.GetComponent("ISurfaceRelay") != null) {
				surface = ((ISurfaceRelay)hit.collider.gameObject.GetComponent("ISurfaceRelay")).AssociatedSurface();
			}
			if(surface != null && SurfaceIsValidForItem(surface, item)) {
				surfaces.Add(surface);
			}
		}
		
		return surfaces;
	}
	
	/// <summary>
	/// Returns every hand overlapping the point without checking validity; SurfaceBelowItem
	/// validates each result itself.
	/// </summary>
	List<Surface> HandSurfacesAtPos(Vector2 startPosForRay, DraggableItem item) {
		RaycastHit2D[] hits = HitsAtPosition(startPosForRay);
		
		List<Surface> surfaces = new List<Surface>();
		foreach (RaycastHit2D hit in hits) {
			CharacterHandSurface surface = hit.collider.gameObject.GetComponent<CharacterHandSurface>();
			if(surface != null) {
				surfaces.Add(surface);
			}
		}
		
		return surfaces;
	}
	
	/// <summary>
	/// A rayDistance of exactly 100 means an unbounded cached cast; any other value makes a
	/// bounded, uncached cast of that length. Returns the first valid surface in hit order, or
	/// null.
	/// </summary>
	Surface NearestSurfaceBelowPos(Vector2 startPosForRay, DraggableItem item, bool shouldBeContainerOrStackable, float rayDistance) {
		RaycastHit2D[] hits;
		
		if(rayDistance == 100) {
			hits = HitsBelowPosition(startPosForRay);
		} else {
			hits = Physics2D.RaycastAll(startPosForRay, new Vector2(0, -1), rayDistance);
		}
		
		foreach (RaycastHit2D hit in hits) {
			Surface surface = hit.collider.gameObject.GetComponent<Surface>();
			if(surface == null && hit.collider.gameObject.GetComponent("ISurfaceRelay") != null) {
				surface = ((ISurfaceRelay)hit.collider.gameObject.GetComponent("ISurfaceRelay")).AssociatedSurface();
			}
			// With the flag set, only containers and stackables pass, and null surfaces are
			// skipped as well.
			if(shouldBeContainerOrStackable && !(surface is ContainerSurface) && !(surface is StackableSurface)) {
				continue;
			}

			// for items that should drop in the hands if found in the small moutn etc.
			if(surface is CharacterHeadSurface || surface is HatSurface || surface is CharacterHandSurface) {
				float overlap = item.GetBottomPos() - surface.BottomEdge();
				if(overlap > 3.0f) {
					continue;
				}
			}
						
			if(surface != null && SurfaceIsValidForItem(surface, item)) {
				return surface;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// A chain of rejection rules; any matching rule returns false and true needs all of them to
	/// pass. Checks that touch the scene, such as character, door, fit and lake checks, run after
	/// the cheap type rules.
	/// </summary>
	bool SurfaceIsValidForItem(Surface nearestSurface, DraggableItem item) {
		if(nearestSurface == null) {
			return false;
		}
		if(nearestSurface is DrinkContainerSurface) {
			return false;
		}
		// A surface whose own item is being thrown away accepts nothing.
		if(nearestSurface.gameObject.GetComponent<DraggableItem>() != null && nearestSurface.gameObject.GetComponent<DraggableItem>().isBeingTrashed) {
			return false;
		}
		// The sidewalk accepts only characters, and only while it is visible.
		if(nearestSurface is SidewalkSurface && !Utilities.Instance.SidewalkIsVisible()) {
			return false;
		}
		if(nearestSurface is SidewalkSurface && !(item is DraggableCharacter)) {
			return false;
		}
		
		// Hands reject grown characters but accept babies, reject the character's own body, babies
		// into babies' hands, sleeping owners and already occupied hands, using the leftHand flag
		// to pick the side, and reject chairs.
		if(nearestSurface is CharacterHandSurface) {
			if(item is DraggableCharacter && !(item is DraggableBaby)) {
				return false;
			}
			
			if(((CharacterHandSurface)nearestSurface).character.draggableCharacter == item) {
				return false;
			}
			if(((CharacterHandSurface)nearestSurface).character.draggableCharacter is DraggableBaby && item is DraggableBaby) {
				return false;
			}
			if(((CharacterHandSurface)nearestSurface).character.isSleeping == true) {
				return false;
			}
			if(((CharacterHandSurface)nearestSurface).leftHand && ((CharacterHandSurface)nearestSurface).character.ItemInLeftHand != null) {
				return false;
			} else if(!((CharacterHandSurface)nearestSurface).leftHand && ((CharacterHandSurface)nearestSurface).character.ItemInRightHand != null) {
				return false;
			}
			if(item.gameObject.GetComponent<ChairSurface>() != null) {
				return false;
			}
		}
		
		
		// Dont put items in an iceconecontainer
		
		if(nearestSurface is IcecreamConeHolderContainerSurface) {
			// The cone holder accepts only items carrying a StackableConeSurface, and only while
			// it holds nothing.
			if(item.gameObject.GetComponent<StackableConeSurface>() == null ||
				((IcecreamConeHolderContainerSurface)nearestSurface).NumberOfItems() > 0) {
				return false;
			}
		}
		
		// Containers reject other containers, characters and balloons, though a trash can still
		// accepts a balloon.
		if(nearestSurface is ContainerSurface && item is DraggableContainer) {
			return false;
		}
		
		if(nearestSurface is ContainerSurface && (item is DraggableBalloon) && !(nearestSurface is TrashCanSurface)) {
			return false;
		}
		
		if(nearestSurface is ContainerSurface && item is DraggableCharacter) {
			return false;
		}
		
		if(nearestSurface.onlyForCharacters) {
			if(!(item is DraggableCharacter)) {
				return false;
			}
		}
		
		// Heads accept only hats and edible items; hat surfaces accept only hats.
		if(!(item is DraggableHat) && !item.isEdible && nearestSurface is CharacterHeadSurface) {
			return false;
		}
		if(!(item is DraggableHat) && nearestSurface is HatSurface) {
			return false;
		}
		if(nearestSurface is HatSurface && ((HatSurface)nearestSurface).AttachedToCharacter() != null && ((HatSurface)nearestSurface).AttachedToCharacter().isSleeping) {
			return false;
		}
		
		// A hat is refused when the target character, or a Character two transform levels above
		// it, is asleep; a worn-hat target also needs a wearer.
		if(item is DraggableHat) {
			if(nearestSurface is CharacterHeadSurface) {
				if(((CharacterHeadSurface)nearestSurface).character.isSleeping) {
					return false;
				} else if(((CharacterHeadSurface)nearestSurface).character.transform.parent != null && ((CharacterHeadSurface)nearestSurface).character.transform.parent.parent != null && ((CharacterHeadSurface)nearestSurface).character.transform.parent.parent.gameObject.GetComponent<Character>() != null && ((CharacterHeadSurface)nearestSurface).character.transform.parent.parent.gameObject.GetComponent<Character>().isSleeping) {
					return false;
				}
				
			} else if(nearestSurface is HatSurface) {
				if(((HatSurface)nearestSurface).AttachedToCharacter() == null || ((HatSurface)nearestSurface).AttachedToCharacter().isSleeping) {
					return false;
				} else if(((HatSurface)nearestSurface).AttachedToCharacter() != null && ((HatSurface)nearestSurface).AttachedToCharacter().transform.parent != null && ((HatSurface)nearestSurface).AttachedToCharacter().transform.parent.parent != null && ((HatSurface)nearestSurface).AttachedToCharacter().transform.parent.parent.gameObject.GetComponent<Character>() != null && ((HatSurface)nearestSurface).AttachedToCharacter().transform.parent.parent.gameObject.GetComponent<Character>().isSleeping) {
					return false;
				}
			}
		}
		
		// An item never lands on its own surface.
		if(nearestSurface == item.gameObject.GetComponent<Surface>()) {
			return false;
		}
		
		// Beds take only characters and only while free; characters may not use other tabletops or
		// shelves.
		if(!(item is DraggableCharacter) && nearestSurface is BedSurface) {
			return false;
		}
		if(item is DraggableCharacter && nearestSurface is TabletopSurface && !(nearestSurface is BedSurface)) {
			return false;
		}
		if(item is DraggableCharacter && nearestSurface is ShelfSurface) {
			return false;
		}
		if(nearestSurface is BedSurface && ((BedSurface)nearestSurface).taken) {
			return false;
		}
		// Chairs take only characters or animals, baby-only chairs take only babies, and a
		// non-sofa chair must be free; a chair held in a hand accepts nothing.
		if(nearestSurface is ChairSurface && ((ChairSurface)nearestSurface).onlyForBabies && !(item is DraggableBaby)) {
			return false;
		}
		if(nearestSurface is ChairSurface && !(item is DraggableCharacter) && !(item is DraggableAnimal)) {
			return false;
		}
		if(nearestSurface is ChairSurface && !(nearestSurface is SofaSurface) && ((ChairSurface)nearestSurface).taken) {
			return false;
		}
		if(nearestSurface is ChairSurface && nearestSurface.transform.parent != null && nearestSurface.transform.parent.GetComponent<CharacterHandSurface>() != null) {
			return false;
		}
		
		// A chair with someone in it cannot be put into a hand.
		if(item.GetComponent<ChairSurface>() != null && item.GetComponent<ChairSurface>().taken && nearestSurface is CharacterHandSurface) {
			return false;
		}
		
		// Stops a stack from being placed into a container that is itself part of that stack.
		if(nearestSurface is ContainerSurface && item.GetComponent<StackableSurface>() != null) {
			StackableSurface itemStack = item.GetComponent<StackableSurface>();
			foreach (GeneralItem itm in itemStack.ItemsOnSurface) {
				if(itm.transform == nearestSurface.transform) {
					return false;
				}
			}
		}
		
		if(nearestSurface is IceCreamShelfSurface && !(item is DraggableIceBall)) {
			return false;
		}
		// Cone items never stack onto stackables.
		if(nearestSurface is StackableSurface && item.GetComponent<StackableConeSurface>()) {
			return false;
		}
		
		if(nearestSurface is StackableSurface && nearestSurface.transform.GetComponent<DraggableItem>() != null && nearestSurface.transform.GetComponent<DraggableItem>().IsInTheWater()) {
			return false;
		}
		
		// Cones inside a dispenser, and the dispenser itself, never accept items.
		if(nearestSurface is StackableConeSurface && nearestSurface.transform.parent.GetComponent<ConeDispencerSurface>() != null) {
			return false;
		}
		
		if(nearestSurface is ConeDispencerSurface) {
			return false;
		}
		
		if(nearestSurface is StackableFoodSurface && !item.isEdible) {
			return false;
		}
		
		if(nearestSurface is StackableSurface && item.GetComponent<ContainerSurface>() != null) {
			return false;
		}
		
		// Trash can rules: no animals, wrapped gifts, jars or hats, no tabletops, and no
		// container, stack or chair that still holds items.
		if(nearestSurface is TrashCanSurface && item is DraggableAnimal) {
			return false;
		}
		
		if(nearestSurface is TrashCanSurface && item is DraggableGift && !(((DraggableGift)item).hasBeenUnwrapped)) {
			return false;
		}
		
		if(nearestSurface is TrashCanSurface && item is DraggableJar) {
			return false;
		}
		
		if(nearestSurface is TrashCanSurface && item is DraggableHat) {
			return false;
		}
		
		if(nearestSurface is TrashCanSurface && item.GetComponent<ContainerSurface>() != null && item.GetComponent<ContainerSurface>().NumberOfItems() > 0) {
			return false;
		}
		if(nearestSurface is TrashCanSurface && item.GetComponent<StackableSurface>() != null && item.GetComponent<StackableSurface>().NumberOfItems() > 0) {
			return false;
		}
		if(nearestSurface is TrashCanSurface && item.GetComponent<TabletopSurface>() != null) {
			return false;
		}
		if(nearestSurface is TrashCanSurface && item.GetComponent<ChairSurface>() != null && item.GetComponent<ChairSurface>().NumberOfItems() > 0) {
			return false;
		}
		
		
		// Stackables reject characters, a surface already topped by another stack, a target that
		// is already in the item's own stack, stacks onto a non-empty stack, and any fourth item.
		// Example: a plate holding 3 items is full.
		if(nearestSurface is StackableSurface && item is DraggableCharacter) {
			return false;
		}
		
		if(nearestSurface is StackableSurface && ((StackableSurface)nearestSurface).IsOccupiedByStackableSurface()) {
			return false;
		}
		if(nearestSurface is StackableSurface && item.GetComponent<StackableSurface>() != null && item.GetComponent<StackableSurface>().HasSurfaceInStack(nearestSurface)) {
			return false;
		}
		if(nearestSurface is StackableSurface && nearestSurface.NumberOfItems() > 0 && item.GetComponent<StackableSurface>()) {
			return false;
		}
		
		if(nearestSurface is StackableSurface && nearestSurface.NumberOfItems() >= 3) {
			return false;
		}
		
		// Trays hold at most 10 items.
		if(nearestSurface is TraySurface && nearestSurface.NumberOfItems() >= 10) {
			return false;
		}
		
		if(nearestSurface is HookSurface && !item.isHangable) {
			return false;
		}
		if(nearestSurface is HookSurface && ((HookSurface)nearestSurface).IsOccupied()) {
			return false;
		}
		
		if(nearestSurface is TVSurface && !(item is DraggableMovieDisc)) {
			return false;
		}
		
		if(nearestSurface is MoneySurface && !(item is DraggableMoney)) {
			return false;
		}
		
		if(nearestSurface is VaseContainerSurface && !(item.fitsInVase)) {
			return false;
		}
		
		// A character standing in front of the surface blocks the drop, except for hands, heads,
		// the lake and a hat worn by that same character.
		if(!(item is DraggableCharacter) && CharacterInFrontOfSurface(nearestSurface, item) != null && !(nearestSurface is CharacterHandSurface) && !(nearestSurface is LakeSurface) && !(nearestSurface is CharacterHeadSurface)) {
			if(!(nearestSurface is HatSurface) || ((HatSurface)nearestSurface).AttachedToCharacter() != CharacterInFrontOfSurface(nearestSurface, item)) {
				return false;
			}
		}
		
		// Ordinary shelves reject items whose bottom is more than 0.01 below the shelf's bottom
		// edge; conveyor shelves skip this check.
		if(nearestSurface is ShelfSurface && !(nearestSurface is ConveyoringSurface)) {
			if(nearestSurface.BottomEdge() - 0.01f > item.GetBottomPos()) {
				return false;
			}
		}
		if(DoorIsInFrontOfSurface(nearestSurface)) {
			return false;
		}
		// The size comes from BoundsOnSurface, but the box is recentered on the item's position
		// before the fit test.
		Bounds bounds = item.BoundsOnSurface(nearestSurface);
		bounds = new Bounds(item.transform.position, bounds.size);
		
		// check if item should go inside container
		if(nearestSurface is ContainerSurface) {
			ContainerSurface lowestContainerAtPosition = LowestContainerAtPosition(item.transform.position - new Vector3(0, bounds.extents.y, 0));
			
			if(lowestContainerAtPosition != null && lowestContainerAtPosition != nearestSurface && item.gameObject.GetComponent<Surface>() != lowestContainerAtPosition && (lowestContainerAtPosition.gameObject.GetComponent<SpriteRenderer>()).sortingOrder > (nearestSurface.gameObject.GetComponent<SpriteRenderer>()).sortingOrder) {
				return false;
			}
		}
		
		
		// Ten items fill a container; IsFull is called and its result discarded before the
		// rejection.
		if(nearestSurface is ContainerSurface && ((ContainerSurface)nearestSurface).NumberOfItems() >= 10) {
			// container full
			((ContainerSurface)nearestSurface).IsFull();
			return false;
		}
		
		
		
		// The ice cream vendor accepts only an object named "IceCream" that also has a
		// DraggableAnimal; the treasure chest front rejects that name.
		if(nearestSurface is IceCreamGuySurface) {
			if(item.gameObject.name != "IceCream" || item.gameObject.GetComponent<DraggableAnimal>() == null) {
				return false;
			}
		}
				if(nearestSurface is ContainerSurface && nearestSurface.gameObject.name == "TreasureChest_Front" && item.gameObject.name == "IceCream") {
			return false;
		}
		
		
		// Containers floating as items in water reject drops, as do surfaces the item does not fit
		// on.
		if(nearestSurface is ContainerSurface && nearestSurface.gameObject.GetComponent<DraggableItem>() != null && nearestSurface.gameObject.GetComponent<DraggableItem>().IsInTheWater()) {
			return false;
		}
		if(!nearestSurface.ItemFitsOnSurface(bounds)) {
			return false;
		}
		
		// Surfaces under a sleeping character are refused, except that edible items may still go
		// to a head.
		if(!item.isEdible || !(nearestSurface is CharacterHeadSurface)) {
			if(SurfaceIsChildOfSleepingCharacter(nearestSurface)) {
				return false;
			}
		}
		
		if(SurfaceIsOnBottomOfLake(nearestSurface)) {
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Clamps the ray start to the surface's vertical range, finds the lowest character there and
	/// returns it only if its bottom is below the surface's bottom edge and it sorts above the
	/// surface. The character must carry a DraggableItem.
	/// </summary>
	BaseCharacter CharacterInFrontOfSurface(Surface surface, DraggableItem item) {
		Vector2 startPos = item.transform.position;
		if(item.GetBottomPos() > surface.TopEdge()) {
			startPos = new Vector2(startPos.x, surface.TopEdge());
		} else if(item.GetBottomPos() < surface.BottomEdge()) {
			startPos = new Vector2(startPos.x, surface.BottomEdge());
		}
		
		
		BaseCharacter character = LowestCharacterAtPosition(startPos);
		
		if(character == null) {
			return null;
		}
		
		DraggableItem characterItem = character.gameObject.GetComponent<DraggableItem>();
		if(character != null && characterItem.GetBottomPos() < surface.BottomEdge() && SortingOrderForSurface(surface) < characterItem.GetSortingOrder()) {
			return character;
		}
		
		return null;
	}
	
	/// <summary>
	/// Casts at the surface's pivot and reports true when a tappable or draggable fridge door there
	/// sorts above the surface.
	/// </summary>
	public bool DoorIsInFrontOfSurface(Surface surface) {
		if(surface == null) {
			return false;
		}
		RaycastHit2D[] hits = HitsAtPosition(surface.transform.position);
		
		foreach (RaycastHit2D hit in hits) {
			TappableDoorItem fridgeDoor = hit.collider.gameObject.GetComponent<TappableDoorItem>();
			if(fridgeDoor != null && fridgeDoor.GetComponent<SpriteRenderer>() != null && fridgeDoor.GetComponent<SpriteRenderer>().sortingOrder > SortingOrderForSurface(surface)) {
				return true;
			} 
			
			DraggableFridgeDoor fridgeDoor2 = hit.collider.gameObject.GetComponent<DraggableFridgeDoor>();
			if(fridgeDoor2 != null && fridgeDoor2.GetComponent<SpriteRenderer>() != null && fridgeDoor2.GetComponent<SpriteRenderer>().sortingOrder > SortingOrderForSurface(surface)) {
				return true;
			}  
		}
		
		return false;
	}
	
	/// <summary>
	/// Lowest means the smallest bottom position; every character hit must carry a DraggableItem.
	/// </summary>
	public BaseCharacter LowestCharacterAtPosition(Vector3 startPosForRay) {
		BaseCharacter nearestCharacter = null;
		RaycastHit2D[] hits = HitsAtPosition(startPosForRay);
		foreach (RaycastHit2D hit in hits) {
			BaseCharacter character = hit.collider.gameObject.GetComponent<BaseCharacter>();
			
			if(character != null && nearestCharacter == null) {
				nearestCharacter = character;
			} else if(character != null && character.gameObject.GetComponent<DraggableItem>().GetBottomPos() < nearestCharacter.gameObject.GetComponent<DraggableItem>().GetBottomPos()) {
				nearestCharacter = character;
			}
		}
		
		return nearestCharacter;
	}
	
	/// <summary>
	/// Uses the cached downward cast and reaches containers directly or through an ISurfaceRelay. A
	/// container whose top edge lies more than 0.2 below the start is skipped, and the lowest
	/// bottom edge wins. Example: a start at y 3 and a top edge at 2.7 gives 0.3, so that container
	/// is skipped.
	/// </summary>
	public ContainerSurface LowestContainerAtPosition(Vector3 startPosForRay) {
		ContainerSurface nearestContainer = null;
		RaycastHit2D[] hits = HitsBelowPosition(startPosForRay);
		foreach (RaycastHit2D hit in hits) {
			ContainerSurface container = hit.collider.gameObject.GetComponent<ContainerSurface>();
			if(container == null && hit.collider.gameObject.GetComponent("ISurfaceRelay") != null) {
				Surface surface = ((ISurfaceRelay)hit.collider.gameObject.GetComponent("ISurfaceRelay")).AssociatedSurface();
				if(surface is ContainerSurface) {
					container = (ContainerSurface)surface;
				}
			}
			if(container == null) {
				continue;
			}
			if(startPosForRay.y - container.TopEdge() > 0.2f) {
				continue;
			}
			if(container != null && nearestContainer == null) {
				nearestContainer = container;
			} else if(container != null && container.BottomEdge() < nearestContainer.BottomEdge()) {
				nearestContainer = container;
			}
		}
		
		return nearestContainer;
	}
	
	/// <summary>
	/// Runs after every Update, so casts are shared within one frame and redone in the next;
	/// colliders moved earlier in the same frame are not seen by cached queries.
	/// </summary>
	void LateUpdate() {
		hitsAtPosition.Clear();
		hitsBelowPosition.Clear();
	}
	
	/// <summary>
	/// Checks every ancestor but not the surface's own object.
	/// </summary>
	bool SurfaceIsChildOfSleepingCharacter(Surface surface) {
		for(Transform t = surface.transform.parent; t != null; t = t.parent) {
			if(t.gameObject.GetComponent<Character>() != null && t.gameObject.GetComponent<Character>().isSleeping) {
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// True only when the surface's top parent in the lake is a DraggableItem that should sink.
	/// </summary>
	bool SurfaceIsOnBottomOfLake(Surface aSurface) {
		Transform topTransform = aSurface.TopParentInLakeSurface();
		if(topTransform == null) {
			return false;
		}
		
		DraggableItem otherItem = topTransform.gameObject.GetComponent<DraggableItem>();
		
		if(otherItem == null) {
			return false;
		}
		
		if(!otherItem.ItemShouldSink()) {
			return false;
		}
		
		return true;
	}
	
}
