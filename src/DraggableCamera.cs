using UnityEngine;

/// <summary>
/// The main camera scrolls sideways when the background is dragged, and while a dragged item is
/// held near the left or right screen edge; it stays within the room's bounds.
/// </summary>
public class DraggableCamera : MonoBehaviour, IInputReceiver {

    // Part of the screen width at each side where a held item scrolls the room.
    public float edgeMargin = 0.1f;
    // World units a second.
    public float itemScrollSpeed = 8f;

    Vector2 lastPosition;
    DraggableItem scrollingItem;
    float scrollDirection;

    public void DragStarted(Vector2 position, int fingerId) {
        lastPosition = position;
    }

    public void DragMoved(Vector2 position, float deltaTime, int fingerId) {
        Camera cam = GetComponent<Camera>();
        Vector3 delta = cam.ScreenToWorldPoint(lastPosition) - cam.ScreenToWorldPoint(position);
        lastPosition = position;
        ScrollBy(delta.x);
    }

    public void DragEnded(Vector2 position, Vector2 startPosition, float deltaTime, int fingerId) {
    }

    public void Tap(Vector2 position, Vector2 startPosition, int fingerId) {
    }

    public void checkItemScrolling(DraggableItem item) {
        float x = GetComponent<Camera>().WorldToScreenPoint(item.transform.position).x;
        scrollingItem = item;
        scrollDirection = 0;
        if (x < Screen.width * edgeMargin) {
            scrollDirection = -1;
        } else if (x > Screen.width * (1 - edgeMargin)) {
            scrollDirection = 1;
        }
    }

    public void stopItemDragging(DraggableItem item) {
        if (scrollingItem == item) {
            scrollingItem = null;
        }
    }

    void Update() {
        if (scrollingItem != null && scrollDirection != 0) {
            ScrollBy(scrollDirection * itemScrollSpeed * Time.deltaTime);
        }
    }

    void ScrollBy(float dx) {
        Camera cam = GetComponent<Camera>();
        Vector3 position = transform.position;
        position.x += dx;
        Bounds room = RoomDimensions.Instance.Bounds;
        float halfWidth = cam.orthographicSize * cam.pixelWidth / cam.pixelHeight;
        if (room.size.x > 0) {
            position.x = room.size.x > halfWidth * 2 ? Mathf.Clamp(position.x, room.min.x + halfWidth, room.max.x - halfWidth) : room.center.x;
        }
        transform.position = position;
    }
}
