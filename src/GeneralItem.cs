using UnityEngine;

/// <summary>
/// Base of every item in a room: its size and centre (from the box collider, else the sprite,
/// through the world scale), its draw order, and its tint from the lights.
/// </summary>
public class GeneralItem : MonoBehaviour {

    public enum AudioType { hard, soft }

    public AudioType audioType;
    public bool isCooked;
    public bool isLitAsBackground;

    protected SpriteRenderer sprite;

    bool boundsValid;
    Vector3 localSize;
    Vector3 localCenter;
    int sortingOrder;

    public virtual void Awake() {
        sprite = GetComponent<SpriteRenderer>();
    }

    public virtual void Start() {
        // A cooked item put back from a save keeps only the flag, so its cooked look is shown again.
        if (isCooked) {
            StateChangeRecipeBank.ShowCookedState(gameObject);
        }
        Events.Instance.AddListener<LightingEvent>(OnLightingChanged);
        OnLightingChanged(new LightingEvent());
    }

    /// <summary>
    /// Size and centre offset of the item in world units, unrotated. The pick-up scale of a held
    /// item is left out, so drops measure the item as it will rest.
    /// </summary>
    public Vector3 ItemSize() {
        UpdateBounds();
        return Abs(Vector3.Scale(localSize, WorldScale()));
    }

    public Vector3 Center() {
        UpdateBounds();
        return Vector3.Scale(localCenter, WorldScale());
    }

    public Bounds BoundsForRotation(float zAngleDegrees) {
        Vector3 size = ItemSize();
        float angle = zAngleDegrees * Mathf.Deg2Rad;
        float cos = Mathf.Abs(Mathf.Cos(angle));
        float sin = Mathf.Abs(Mathf.Sin(angle));
        return new Bounds(Center(), new Vector3(size.x * cos + size.y * sin, size.x * sin + size.y * cos, size.z));
    }

    public virtual Bounds BoundsOnSurface(Surface surface) {
        return BoundsForRotation(transform.eulerAngles.z);
    }

    public float GetBottomPos() {
        return transform.position.y + Center().y - BoundsForRotation(transform.eulerAngles.z).extents.y;
    }

    public void InvalidateBounds() {
        boundsValid = false;
    }

    public int GetSortingOrder() {
        return sprite != null ? sprite.sortingOrder : sortingOrder;
    }

    /// <summary>
    /// Every renderer under the item moves by the same amount, so its parts and what it holds
    /// keep their order relative to it.
    /// </summary>
    public virtual void SetOrderInLayer(int order) {
        int delta = order - GetSortingOrder();
        sortingOrder = order;
        if (delta == 0) {
            return;
        }
        foreach (SpriteRenderer renderer in GetComponentsInChildren<SpriteRenderer>(true)) {
            renderer.sortingOrder += delta;
        }
    }

    public virtual void UpdateSortingLayer(float itemPositionY) {
        Bounds b = BoundsForRotation(transform.eulerAngles.z);
        Vector3 bottom = new Vector3(transform.position.x, itemPositionY - b.extents.y + Center().y, transform.position.z);
        SetOrderInLayer(Utilities.Instance.LayerOrderForPosition(bottom));
    }

    public Vector3 ScreenToGamePoint(Vector2 screenPosition) {
        Vector3 point = Camera.main.ScreenToWorldPoint(new Vector3(screenPosition.x, screenPosition.y, 0));
        return new Vector3(point.x, point.y, 0);
    }

    /// <summary>
    /// Tints the item's own sprites (not those of items it holds) with the light where it stands.
    /// </summary>
    public virtual void OnLightingChanged(LightingEvent e) {
        if (LightManager.Instance == null) {
            return;
        }
        foreach (SpriteRenderer renderer in GetComponentsInChildren<SpriteRenderer>()) {
            if (OwnerOf(renderer.transform) == this && renderer.GetComponent<LightReceiver>() == null) {
                LightManager.Instance.setTintForSprite(renderer, isLitAsBackground);
            }
        }
    }

    GeneralItem OwnerOf(Transform t) {
        while (t.GetComponent<GeneralItem>() == null) {
            t = t.parent;
        }
        return t.GetComponent<GeneralItem>();
    }

    void UpdateBounds() {
        if (boundsValid) {
            return;
        }
        BoxCollider2D box = GetComponent<BoxCollider2D>();
        SpriteRenderer renderer = GetComponent<SpriteRenderer>();
        if (box != null) {
            localSize = box.size;
            localCenter = box.center;
        } else if (renderer != null && renderer.sprite != null) {
            localSize = renderer.sprite.bounds.size;
            localCenter = renderer.sprite.bounds.center;
        }
        boundsValid = true;
    }

    Vector3 WorldScale() {
        Vector3 scale = transform.lossyScale;
        DraggableItemAnimations animations = GetComponent<DraggableItemAnimations>();
        if (animations != null) {
            scale /= animations.CurrentScaleFactor();
        }
        return scale;
    }

    static Vector3 Abs(Vector3 v) {
        return new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z));
    }
}
