using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// The sidewalk view. The button "ToggleSideWalkView" slides it up into the screen and back down
/// below it; dragging it moves the row of characters sideways, within limits that fit the row, and
/// the sidewalk tiles wrap around as it moves.
/// </summary>
public class DraggableSidewalk : MonoBehaviour, IInputReceiver {

    /// <summary>
    /// What slides and is dragged: the sidewalk's parent unless set.
    /// </summary>
    public Transform view;
    public float hiddenOffsetY = -8f;
    public float slideTime = 0.5f;

    Sidewalk sidewalk;
    SidewalkCharacterPositioner positioner;
    bool isShown;
    bool isPlaced;
    float shownY;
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
        this.SubscribeToEvent<Button.ButtonEvent>(OnToggleSidewalkView);
    }

    void OnDisable() {
        this.UnsubscribeFromEvent<Button.ButtonEvent>(OnToggleSidewalkView);
    }

    void Update() {
        // The view is laid out where it shows (CharacterPickerArea.Start), then kept below the
        // screen until it is opened.
        if (!isPlaced) {
            isPlaced = true;
            shownY = view.localPosition.y;
            view.localPosition = new Vector3(view.localPosition.x, shownY + hiddenOffsetY, view.localPosition.z);
        }
        sidewalk.UpdateWrapping();
    }

    void OnToggleSidewalkView(Button.ButtonEvent e) {
        if (e.Name != "ToggleSideWalkView") {
            return;
        }
        isShown = !isShown;
        float y = isShown ? shownY : shownY + hiddenOffsetY;
        HOTween.To(view, slideTime, new TweenParms().Prop("localPosition", new Vector3(view.localPosition.x, y, view.localPosition.z)).Ease(EaseType.EaseInOutSine));
    }

    /// <summary>
    /// The view may move sideways as far as it takes to bring either end of the row on screen; the
    /// current position is brought within the limits when clampNow is set.
    /// </summary>
    public void UpdateMinAndMaxPositions(bool clampNow) {
        float rowWidth = 0f;
        if (positioner != null) {
            rowWidth = positioner.CharactersOnSidewalk.Count * positioner.targetPositionSpacing;
        }
        maxX = Mathf.Max(0f, (rowWidth - RoomDimensions.Instance.CameraWidth) * 0.5f);
        minX = -maxX;
        if (clampNow) {
            MoveViewTo(view.localPosition.x);
        }
    }

    public void DragStarted(Vector2 position, int fingerId) {
        UpdateMinAndMaxPositions(false);
        lastDragX = Camera.main.ScreenToWorldPoint(position).x;
    }

    public void DragMoved(Vector2 position, float deltaTime, int fingerId) {
        float x = Camera.main.ScreenToWorldPoint(position).x;
        MoveViewTo(view.localPosition.x + x - lastDragX);
        lastDragX = x;
    }

    public void DragEnded(Vector2 position, Vector2 startPosition, float deltaTime, int fingerId) {
    }

    public void Tap(Vector2 position, Vector2 startPosition, int fingerId) {
    }

    void MoveViewTo(float x) {
        view.localPosition = new Vector3(Mathf.Clamp(x, minX, maxX), view.localPosition.y, view.localPosition.z);
    }
}
