using UnityEngine;

/// <summary>
/// A tappable button. A tap raises a ButtonEvent carrying the button's name; drags do nothing.
/// </summary>
public class Button : MonoBehaviour, IInputReceiver {

    public class ButtonEvent : GameEvent {
        public string Name;
    }

    public void Tap(Vector2 position, Vector2 startPosition, int fingerId) {
        Events.Instance.Raise(new ButtonEvent { Name = gameObject.name });
    }

    public void DragStarted(Vector2 position, int fingerId) {
    }

    public void DragMoved(Vector2 position, float deltaTime, int fingerId) {
    }

    public void DragEnded(Vector2 position, Vector2 startPosition, float deltaTime, int fingerId) {
    }
}
