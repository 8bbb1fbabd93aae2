using UnityEngine;

/// <summary>
/// What the input component hands a finger's touches to: the object drawn in front under it.
/// </summary>
public interface IInputReceiver {
    void DragStarted(Vector2 position, int fingerId);
    void DragMoved(Vector2 position, float deltaTime, int fingerId);
    void DragEnded(Vector2 position, Vector2 startPosition, float deltaTime, int fingerId);
    void Tap(Vector2 position, Vector2 startPosition, int fingerId);
}
