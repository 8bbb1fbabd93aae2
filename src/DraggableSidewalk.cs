using UnityEngine;

/// <summary>
/// The sidewalk view. The sidewalk lies below the room and goes along with the camera; the button
/// "ToggleSideWalkView" lowers the camera to show it and raises it back. Dragging the sidewalk
/// moves its row of characters sideways, within limits that fit the row, and the tiles wrap
/// around as it moves.
/// </summary>
public class DraggableSidewalk : MonoBehaviour, IInputReceiver {

    /// <summary>
    /// What goes along with the camera and is dragged: the sidewalk's parent unless set.
    /// </summary>
    public Transform view;
    public float viewDrop = 3f;
    public float slideSpeed = 12f;

    Sidewalk sidewalk;
    SidewalkCharacterPositioner positioner;
    bool isShown;
    float cameraRestY;
    float offsetX;
    float minX;
    float maxX;
    float lastDragX;

    void Awake() {
        sidewalk = GetComponent<Sidewalk>();
        if (view == null) {
            view = transform.parent;
        }
    }

    void Start() {
        positioner = (SidewalkCharacterPositioner)FindObjectOfType(typeof(SidewalkCharacterPositioner));
        cameraRestY = Camera.main.transform.position.y;
        offsetX = view.position.x - Camera.main.transform.position.x;
    }

    void OnEnable() {
        this.SubscribeToEvent<Button.ButtonEvent>(OnToggleSidewalkView);
    }

    void OnDisable() {
        this.UnsubscribeFromEvent<Button.ButtonEvent>(OnToggleSidewalkView);
    }

    void LateUpdate() {
        Transform cam = Camera.main.transform;
        float targetY = isShown ? cameraRestY - viewDrop : cameraRestY;
        cam.position = new Vector3(cam.position.x, Mathf.MoveTowards(cam.position.y, targetY, slideSpeed * Time.deltaTime), cam.position.z);
        view.position = new Vector3(cam.position.x + offsetX, view.position.y, view.position.z);
        sidewalk.UpdateWrapping();
    }

    void OnToggleSidewalkView(Button.ButtonEvent e) {
        if (e.Name == "ToggleSideWalkView") {
            isShown = !isShown;
        }
    }

    /// <summary>
    /// The row may move sideways as far as it takes to bring either end of it on screen; the
    /// current place is brought within the limits when clampNow is set.
    /// </summary>
    public void UpdateMinAndMaxPositions(bool clampNow) {
        float rowWidth = 0f;
        if (positioner != null) {
            rowWidth = positioner.CharactersOnSidewalk.Count * positioner.targetPositionSpacing;
        }
        maxX = Mathf.Max(0f, (rowWidth - RoomDimensions.Instance.CameraWidth) * 0.5f);
        minX = -maxX;
        if (clampNow) {
            offsetX = Mathf.Clamp(offsetX, minX, maxX);
        }
    }

    public void DragStarted(Vector2 position, int fingerId) {
        UpdateMinAndMaxPositions(false);
        lastDragX = Camera.main.ScreenToWorldPoint(position).x;
    }

    public void DragMoved(Vector2 position, float deltaTime, int fingerId) {
        float x = Camera.main.ScreenToWorldPoint(position).x;
        // A row outside its limits, as one that has just shrunk, only moves back in with the finger.
        offsetX = Mathf.Clamp(offsetX + x - lastDragX, Mathf.Min(minX, offsetX), Mathf.Max(maxX, offsetX));
        lastDragX = x;
    }

    public void DragEnded(Vector2 position, Vector2 startPosition, float deltaTime, int fingerId) {
    }

    public void Tap(Vector2 position, Vector2 startPosition, int fingerId) {
    }
}
