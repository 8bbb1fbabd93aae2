using UnityEngine;
using System;

/// <summary>
/// The moves of a draggable item, run frame by frame: the lift to the point above the finger and
/// the pick-up scale, falls with or without a bounce, landings in containers, on stacks, hooks,
/// hands, heads and beds, eating, the entry into the lake (splash, sinking to the bottom) and the
/// float bob. Moves are in world x and y; z is left to the surfaces' sorting.
/// </summary>
public class DraggableItemAnimations : MonoBehaviour {

    enum Move { none, toPoint, fall, bounce, position }
    enum Scale { none, up, restore, down }

    const float Gravity = 40f;
    const float BounceHeight = 0.15f;
    const float FloatHeight = 0.05f;
    const float FloatPeriod = 2f;

    Move move;
    Vector3 moveFrom, moveTo;
    float moveTime, moveDuration;
    Action moveDone;

    Scale scale;
    Vector3 scaleFrom, scaleTo;
    float scaleTime, scaleDuration;
    Action scaleDone;
    Vector3 restScale;
    bool scaled;

    Vector3 pointStart, pointTarget;
    bool liftingToPoint;

    bool floating;
    float floatTime;
    Vector3 positionBeforeFloating;

    void Update() {
        float dt = Time.deltaTime;
        if (move != Move.none) {
            moveTime += dt;
            float t = moveDuration > 0 ? Mathf.Clamp01(moveTime / moveDuration) : 1f;
            float eased = move == Move.fall ? t * t : 1 - (1 - t) * (1 - t);
            Vector3 p = Vector3.Lerp(moveFrom, moveTo, eased);
            if (move == Move.bounce) {
                p = moveTo + Vector3.up * BounceHeight * Mathf.Sin(t * Mathf.PI);
            }
            SetXY(p);
            if (t >= 1) {
                Action done = moveDone;
                move = Move.none;
                moveDone = null;
                if (done != null) done();
            }
        }
        if (scale != Scale.none) {
            scaleTime += dt;
            float t = Mathf.Clamp01(scaleTime / scaleDuration);
            transform.localScale = Vector3.Lerp(scaleFrom, scaleTo, 1 - (1 - t) * (1 - t));
            if (t >= 1) {
                Action done = scaleDone;
                scale = Scale.none;
                scaleDone = null;
                if (done != null) done();
            }
        }
        if (floating) {
            floatTime += dt;
            SetXY(positionBeforeFloating + Vector3.up * FloatHeight * Mathf.Sin(floatTime * 2 * Mathf.PI / FloatPeriod));
        }
    }

    // ---- drag start and end ----

    public void SetupAnimationToPoint(DraggableItem item, Vector3 worldPoint) {
        pointStart = transform.position;
        pointTarget = new Vector3(worldPoint.x, worldPoint.y, transform.position.z);
        liftingToPoint = true;
        StartMove(Move.toPoint, pointTarget, 0.1f, null);
    }

    public void PauseAnimationToPoint() {
        StopMove(Move.toPoint);
        liftingToPoint = false;
    }

    public Vector3 WillAnimateTo() {
        return pointTarget;
    }

    /// <summary>
    /// A lift that never turned into a drag (a tap) is undone: the item goes back where it was.
    /// </summary>
    public void CancelAnimationToPoint() {
        StopMove(Move.toPoint);
        if (liftingToPoint) {
            SetXY(pointStart);
            liftingToPoint = false;
        }
    }

    public void RunAnimateDragStart(DraggableItem item) {
        StartScale(Scale.up, RestScale() * item.scaleFactor, 0.1f, null);
    }

    public void CancelAnimateDragStart() {
        if (scale == Scale.up) {
            scale = Scale.none;
        }
    }

    public void RestoreScale(DraggableItem item) {
        if (scaled) {
            StartScale(Scale.restore, restScale, 0.1f, delegate { scaled = false; });
        }
    }

    public bool IsAnimatingScaleDown() {
        return scale == Scale.down;
    }

    /// <summary>
    /// How much bigger than at rest the item is drawn now (1 when not picked up).
    /// </summary>
    public float CurrentScaleFactor() {
        if (!scaled || restScale.y == 0) {
            return 1f;
        }
        return Mathf.Abs(transform.localScale.y / restScale.y);
    }

    public void CancelBounceMoveAndFalldownAnims() {
        StopMove(Move.fall);
        StopMove(Move.bounce);
        StopMove(Move.position);
    }

    public void CancelFallDownAnim() {
        StopMove(Move.fall);
    }

    public void CancelBounceAnim() {
        StopMove(Move.bounce);
    }

    public void CancelAllAnimations(DraggableItem item) {
        move = Move.none;
        moveDone = null;
        scale = Scale.none;
        scaleDone = null;
        liftingToPoint = false;
        CancelFloatAnim();
    }

    // ---- landings ----

    /// <summary>
    /// The item is already on the surface. It falls to the drop point; a fall into the lake ends
    /// in the splash into the water.
    /// </summary>
    public void RunFallDownAnimation(DraggableItem item, float dropY, float dropX, bool withBounce, Surface targetSurface) {
        float startY = transform.position.y;
        Vector3 target = new Vector3(dropX, dropY, transform.position.z);
        targetSurface.WillAddItemAtPosition(item, target);
        StartMove(Move.fall, target, FallTime(dropY), delegate {
            if (targetSurface is LakeSurface) {
                EnterLake(item, (LakeSurface)targetSurface, startY);
            } else if (withBounce) {
                StartMove(Move.bounce, target, 0.2f, delegate { targetSurface.DidFinishAddingItem(item); });
            } else {
                targetSurface.DidFinishAddingItem(item);
            }
        });
    }

    /// <summary>
    /// The item drops inside the container and is added to it when it lands; an item in a trash
    /// can shrinks away on its way down.
    /// </summary>
    public void RunAddToContainerAnimation(DraggableItem item, float dropY, float dropX, ContainerSurface container) {
        transform.parent = container.transform;
        item.RotateToAngle(item.rotationInContainer);
        Vector3 target = new Vector3(dropX, dropY, transform.position.z);
        container.WillAddItemAtPosition(item, target);
        if (container is TrashCanSurface) {
            StartScale(Scale.down, RestScale() * 0.1f, 0.3f, null);
        }
        StartMove(Move.fall, target, FallTime(dropY), delegate {
            container.AddToSurface(item, dropY);
            container.DidFinishAddingItem(item);
        });
    }

    public void RunMoveToPositionAnimation(DraggableItem item, Vector3 worldPosition) {
        item.RotateToAngle(item.rotationWhenHanging);
        MoveOnto(item, transform.parent.GetComponent<Surface>(), worldPosition, 0.2f);
    }

    public void PutOnStackableSurface(DraggableItem item, StackableSurface stack) {
        transform.parent = stack.transform;
        float y = stack.TopEdge() + item.BoundsOnSurface(stack).extents.y - item.Center().y;
        stack.AddToSurface(item, y);
        MoveOnto(item, stack, new Vector3(transform.position.x, y, transform.position.z), 0.2f);
    }

    /// <summary>
    /// The item is held at the middle of the hand, turned and moved by rotationWhenHeld and
    /// offsetWhenHeld, both mirrored when the character faces the other way.
    /// </summary>
    public void PutItemInHand(DraggableItem item, CharacterHandSurface hand) {
        bool mirrored = hand.transform.lossyScale.x < 0;
        float rotation = item.rotationWhenHeld;
        Vector2 offset = item.offsetWhenHeld;
        if (mirrored && !item.doNotMirrorRotation) {
            rotation = 360f - rotation;
        }
        if (mirrored && !item.doNotMirrorXOffset) {
            offset.x = -offset.x;
        }
        Vector3 target = new Vector3((hand.LeftEdge() + hand.RightEdge()) * 0.5f + offset.x,
            (hand.BottomEdge() + hand.TopEdge()) * 0.5f + offset.y, transform.position.z);
        transform.parent = hand.transform;
        hand.AddToSurface(item, target.y);
        item.RotateToAngle(rotation);
        MoveOnto(item, hand, target, 0.2f);
    }

    public void PutHatOnHead(DraggableItem hat, CharacterHeadSurface head) {
        PutHatOn(hat, head);
    }

    public void PutHatOnAnotherHat(DraggableItem hat, HatSurface hatSurface) {
        PutHatOn(hat, hatSurface);
    }

    void PutHatOn(DraggableItem hat, Surface below) {
        float y = below.TopEdge() + hat.BoundsForRotation(0).extents.y - hat.Center().y;
        Vector3 target = new Vector3((below.LeftEdge() + below.RightEdge()) * 0.5f - hat.Center().x, y, transform.position.z);
        transform.parent = below.transform;
        below.AddToSurface(hat, y);
        hat.RotateToAngle(0);
        MoveOnto(hat, below, target, 0.2f);
    }

    /// <summary>
    /// The food goes to the mouth and shrinks away, then it is gone.
    /// </summary>
    public void EatItem(DraggableItem food, CharacterHeadSurface head) {
        Vector3 mouth = head.transform.TransformPoint(head.mouthPosition);
        StartMove(Move.position, mouth, 0.2f, null);
        StartScale(Scale.down, RestScale() * 0.1f, 0.3f, delegate {
            food.RemoveItemFromSurface();
            if (TravelObjectsHandler.Instance != null) {
                TravelObjectsHandler.Instance.ThrewAwayItem(food);
            }
            Destroy(food.gameObject);
        });
    }

    /// <summary>
    /// The character turns on its side and moves to the middle of the bed's height.
    /// </summary>
    public void RunLieDownAnimation(DraggableItem item, BedSurface bed) {
        item.RotateToAngle(90f);
        Vector3 target = new Vector3(Mathf.Clamp(transform.position.x, bed.LeftEdge(), bed.RightEdge()),
            (bed.BottomEdge() + bed.TopEdge()) * 0.5f, transform.position.z);
        MoveOnto(item, bed, target, 0.3f);
    }

    // ---- the lake ----

    public void RunFloatAnimation(DraggableItem item) {
        positionBeforeFloating = transform.position;
        floatTime = 0;
        floating = true;
    }

    public bool IsRunningFloatAnim() {
        return floating;
    }

    public void CancelFloatAnim() {
        floating = false;
        positionBeforeFloating = Vector3.zero;
    }

    public Vector3 GetPositionBeforeFloating() {
        return floating ? positionBeforeFloating : Vector3.zero;
    }

    /// <summary>
    /// The item reaches the water: it splashes in (unless it was dragged within the water), and a
    /// sinking item goes on down to the lake bottom before it settles.
    /// </summary>
    void EnterLake(DraggableItem item, LakeSurface lake, float startY) {
        // The water line becomes the item's child, so the item must be back at its rest scale.
        if (scale == Scale.up || scale == Scale.restore) {
            scale = Scale.none;
            transform.localScale = restScale;
            scaled = false;
        }
        float y = transform.position.y;
        item.SetCurrentWaterLevelBasedOnPos(y);
        if (item.IsInTheWater()) {
            item.ResetRotation(false);
        } else {
            item.AddToWater(true, startY, y);
        }
        if (!item.ItemShouldSink()) {
            item.FinishedFallDownToSurface(lake, false);
            return;
        }
        float bottom = item.GetBottomPos();
        float targetY = y + lake.ClosestBottomPosition(new Vector2(transform.position.x, bottom)) - bottom;
        StartMove(Move.position, new Vector3(transform.position.x, targetY, transform.position.z),
            Mathf.Clamp(Mathf.Abs(targetY - y) * 0.5f, 0.3f, 2f), delegate {
                // On the bottom the water level lies far above the item, as for the lake's own items.
                item.SetCurrentWaterLevelBasedOnPos(Camera.main.orthographicSize);
                item.FinishedFallDownToSurface(lake, false);
            });
    }

    // ---- helpers ----

    void MoveOnto(DraggableItem item, Surface surface, Vector3 target, float duration) {
        surface.WillAddItemAtPosition(item, target);
        StartMove(Move.position, target, duration, delegate { surface.DidFinishAddingItem(item); });
    }

    void StartMove(Move kind, Vector3 target, float duration, Action done) {
        move = kind;
        moveFrom = transform.position;
        moveTo = target;
        moveTime = 0;
        moveDuration = duration;
        moveDone = done;
    }

    void StopMove(Move kind) {
        if (move == kind) {
            move = Move.none;
            moveDone = null;
        }
    }

    void StartScale(Scale kind, Vector3 target, float duration, Action done) {
        RestScale();
        scale = kind;
        scaleFrom = transform.localScale;
        scaleTo = target;
        scaleTime = 0;
        scaleDuration = duration;
        scaleDone = done;
    }

    // The scale the item has at rest, taken the first time it is scaled.
    Vector3 RestScale() {
        if (!scaled) {
            restScale = transform.localScale;
            scaled = true;
        }
        return restScale;
    }

    float FallTime(float dropY) {
        return Mathf.Clamp(Mathf.Sqrt(2 * Mathf.Abs(transform.position.y - dropY) / Gravity), 0.05f, 0.6f);
    }

    void SetXY(Vector3 p) {
        transform.position = new Vector3(p.x, p.y, transform.position.z);
    }
}
