using UnityEngine;

/// <summary>
/// An item that reacts to taps: it plays its tap sound and toggles its animated sprite and its
/// light. It cannot be dragged; DraggableItem can.
/// </summary>
public class TappableItem : GeneralItem, IInputReceiver {

    public bool isEdible;

    protected LightSource lightSource;
    protected BaseToggleSprite animatedSprite;

    public override void Awake() {
        base.Awake();
        lightSource = GetComponent<LightSource>();
        animatedSprite = GetComponent<BaseToggleSprite>();
    }

    public virtual void DragStarted(Vector2 position, int fingerId) {
    }

    public virtual void DragMoved(Vector2 position, float deltaTime, int fingerId) {
    }

    public virtual void DragEnded(Vector2 position, Vector2 startPosition, float deltaTime, int fingerId) {
    }

    public virtual void Tap(Vector2 position, Vector2 startPosition, int fingerId) {
        AudioHelper.playEventSound(transform, AudioParams.SoundEvents.tap, audioType);
        if (animatedSprite != null) {
            animatedSprite.ToggleState();
        }
        if (lightSource != null) {
            lightSource.toggleLight();
        }
    }

    public virtual bool CanBeDragged() {
        return false;
    }
}
