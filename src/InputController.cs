using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Hands each finger's touches to the input receiver drawn in front under it when the finger went
/// down, or to the camera when there is none: DragStarted, then DragMoved every frame the finger
/// stays down, then Tap if it barely moved, else DragEnded.
/// </summary>
public class InputController : MonoBehaviour {

    // In pixels: a finger that never got further than this from where it went down taps.
    public float tapDistance = 10f;

    class Finger {
        public IInputReceiver receiver;
        public Vector2 start;
        public Vector2 last;
        public bool moved;
    }

    Dictionary<int, Finger> fingers = new Dictionary<int, Finger>();

    void Update() {
        for (int i = 0; i < Input.touchCount; i++) {
            Touch touch = Input.GetTouch(i);
            Finger finger;
            fingers.TryGetValue(touch.fingerId, out finger);
            if (finger != null && (Object)finger.receiver == null) {
                // The receiver was destroyed while held (eaten, thrown away).
                fingers.Remove(touch.fingerId);
                continue;
            }

            if (finger == null) {
                if (touch.phase == TouchPhase.Began) {
                    StartFinger(touch);
                }
            } else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {
                MoveFinger(finger, touch);
                fingers.Remove(touch.fingerId);
                if (finger.moved) {
                    finger.receiver.DragEnded(touch.position, finger.start, Time.deltaTime, touch.fingerId);
                } else {
                    finger.receiver.Tap(touch.position, finger.start, touch.fingerId);
                }
            } else {
                MoveFinger(finger, touch);
            }
        }
    }

    void StartFinger(Touch touch) {
        IInputReceiver receiver = ReceiverAt(touch.position);
        if ((Object)receiver == null) {
            return;
        }
        Finger finger = new Finger();
        finger.receiver = receiver;
        finger.start = touch.position;
        finger.last = touch.position;
        fingers[touch.fingerId] = finger;
        receiver.DragStarted(touch.position, touch.fingerId);
    }

    void MoveFinger(Finger finger, Touch touch) {
        if (Vector2.Distance(touch.position, finger.start) > tapDistance) {
            finger.moved = true;
        }
        if (touch.phase != TouchPhase.Ended || touch.position != finger.last) {
            finger.receiver.DragMoved(touch.position, Time.deltaTime, touch.fingerId);
        }
        finger.last = touch.position;
    }

    /// <summary>
    /// A collider belongs to the nearest receiver at or above it (a hand or head belongs to its
    /// character); among those hit, the highest sorting order is in front.
    /// </summary>
    IInputReceiver ReceiverAt(Vector2 screenPosition) {
        Vector3 point = Camera.main.ScreenToWorldPoint(new Vector3(screenPosition.x, screenPosition.y, 0));
        IInputReceiver best = null;
        int bestOrder = int.MinValue;
        foreach (RaycastHit2D hit in Physics2D.RaycastAll(point, Vector2.zero)) {
            Component receiver = null;
            for (Transform t = hit.collider.transform; t != null && receiver == null; t = t.parent) {
                receiver = t.GetComponent("IInputReceiver");
            }
            if (receiver == null) {
                continue;
            }
            int order = SortingOrderOf(receiver);
            if (best == null || order > bestOrder) {
                best = (IInputReceiver)receiver;
                bestOrder = order;
            }
        }
        if (best == null) {
            best = Camera.main.GetComponent<DraggableCamera>();
        }
        return best;
    }

    static int SortingOrderOf(Component receiver) {
        GeneralItem item = receiver.GetComponent<GeneralItem>();
        if (item != null) {
            return item.GetSortingOrder();
        }
        SpriteRenderer renderer = receiver.GetComponent<SpriteRenderer>();
        return renderer != null ? renderer.sortingOrder : int.MinValue;
    }
}
