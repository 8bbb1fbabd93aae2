using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A character: holds items in its hands, wears hats, sits, lies down to sleep, blinks, swings its
/// limbs as it moves, and walks to its place on the sidewalk. What a hand holds and which hats are
/// worn is read from the hand, head and hat surfaces.
/// </summary>
public class Character : BaseCharacter {

    public DraggableCharacter draggableCharacter;
    public bool isSleeping;
    public bool isSittingDown;

    public float walkingSpeed = 6f;
    public float slowWalkingSpeed = 3f;
    public float sittingLegAngle = 90f;

    CharacterHandSurface leftHand;
    CharacterHandSurface rightHand;
    CharacterHeadSurface head;
    FollowLimb leftArm;
    FollowLimb rightArm;
    Vector3 leftHandOnArm;
    Vector3 rightHandOnArm;
    List<FollowLimb> limbs = new List<FollowLimb>();
    EyeBlink eyeBlink;
    List<SpriteRenderer> parts = new List<SpriteRenderer>();

    bool isWalking;
    bool walkingToRow;
    Vector3 sidewalkPosition;

    public bool IsWalking {
        get {
            return isWalking;
        }
        set {
            isWalking = value;
        }
    }

    public Vector3 SidewalkPosition {
        get {
            return sidewalkPosition;
        }
    }

    public GameObject ItemInLeftHand {
        get {
            return ItemOn(leftHand);
        }
    }

    public GameObject ItemInRightHand {
        get {
            return ItemOn(rightHand);
        }
    }

    void Awake() {
        draggableCharacter = GetComponent<DraggableCharacter>();
        eyeBlink = GetComponent<EyeBlink>();

        foreach (CharacterHandSurface hand in GetComponentsInChildren<CharacterHandSurface>(true)) {
            if (IsOwnPart(hand.transform)) {
                hand.character = this;
                if (hand.leftHand) {
                    leftHand = hand;
                } else {
                    rightHand = hand;
                }
            }
        }
        foreach (CharacterHeadSurface headSurface in GetComponentsInChildren<CharacterHeadSurface>(true)) {
            if (IsOwnPart(headSurface.transform)) {
                headSurface.character = this;
                head = headSurface;
            }
        }
        foreach (FollowLimb limb in GetComponentsInChildren<FollowLimb>(true)) {
            if (!IsOwnPart(limb.transform)) {
                continue;
            }
            limbs.Add(limb);
        }
        // A hand belongs to the limb nearest to it, and is kept where it is on that arm.
        leftArm = NearestLimb(leftHand);
        rightArm = NearestLimb(rightHand);
        if (leftArm != null) {
            leftHandOnArm = leftArm.transform.InverseTransformPoint(leftHand.transform.position);
        }
        if (rightArm != null) {
            rightHandOnArm = rightArm.transform.InverseTransformPoint(rightHand.transform.position);
        }

        foreach (SpriteRenderer part in GetComponentsInChildren<SpriteRenderer>(true)) {
            if (IsOwnPart(part.transform)) {
                parts.Add(part);
            }
        }
    }

    void Start() {
        if (isSleeping) {
            LieDown(true);
        } else if (isSittingDown) {
            SitDown();
        }

        // A character placed on the sidewalk joins it (and takes its place in the row); while the
        // view is hidden it waits off screen on the nearer side, as the row does when it closes.
        SidewalkSurface sidewalk = transform.parent != null ? transform.parent.GetComponent<SidewalkSurface>() : null;
        if (sidewalk != null) {
            sidewalk.AddToSurface(draggableCharacter, transform.position.y);
            if (!Utilities.Instance.SidewalkIsVisible()) {
                float cameraX = sidewalk.transform.InverseTransformPoint(Camera.main.transform.position).x;
                float offScreen = RoomDimensions.Instance.ScreenWidthInPixels / RoomDimensions.Instance.PixelsPerUnit * 0.5f + 8f;
                transform.localPosition = new Vector3(transform.localPosition.x < cameraX ? cameraX - offScreen : cameraX + offScreen, 0, transform.localPosition.z);
            }
        }
    }

    /// <summary>
    /// A character that is gone leaves the row on the sidewalk.
    /// </summary>
    void OnDestroy() {
        SidewalkCharacterPositioner positioner = (SidewalkCharacterPositioner)FindObjectOfType(typeof(SidewalkCharacterPositioner));
        if (positioner != null && positioner.CharactersOnSidewalk.Contains(this)) {
            positioner.RemoveCharacter(this);
        }
    }

    /// <summary>
    /// Walks toward the sidewalk position, and stops there. Only a character standing on the
    /// sidewalk walks.
    /// </summary>
    void Update() {
        if (!isWalking) {
            return;
        }
        if (transform.parent == null || transform.parent.GetComponent<SidewalkSurface>() == null) {
            isWalking = false;
            return;
        }
        Vector3 target = new Vector3(sidewalkPosition.x, sidewalkPosition.y, transform.localPosition.z);
        float speed = walkingToRow ? walkingSpeed : slowWalkingSpeed;
        transform.localPosition = Vector3.MoveTowards(transform.localPosition, target, speed * Time.deltaTime);
        if (transform.localPosition == target) {
            isWalking = false;
            AudioHelper.StopClipWithName("characterWalkFast", transform);
            AudioHelper.StopClipWithName("characterWalkSlow", transform);
        }
    }

    /// <summary>
    /// The hands follow their arms as they swing or reach for an item.
    /// </summary>
    void LateUpdate() {
        if (leftArm != null) {
            leftHand.transform.position = leftArm.transform.TransformPoint(leftHandOnArm);
        }
        if (rightArm != null) {
            rightHand.transform.position = rightArm.transform.TransformPoint(rightHandOnArm);
        }
    }

    /// <summary>
    /// The place to walk to, in the sidewalk surface's space: a slot in the row (walked to
    /// briskly) or a point off screen (walked to slowly).
    /// </summary>
    public void SetSidewalkPosition(Vector3 localPosition, bool slotInRow) {
        sidewalkPosition = localPosition;
        walkingToRow = slotInRow;
    }

    public void StandUp() {
        if (isSleeping && eyeBlink != null) {
            eyeBlink.ResumeBlink();
        }
        isSleeping = false;
        isSittingDown = false;
        foreach (FollowLimb limb in limbs) {
            limb.UnFreeze();
        }
    }

    public void SitDown() {
        isSittingDown = true;
        foreach (FollowLimb limb in limbs) {
            if (limb == leftArm || limb == rightArm) {
                continue;
            }
            limb.FreezeAtAngle(limb.startAngle + sittingLegAngle);
        }
    }

    /// <summary>
    /// Lies down asleep. The character turns to lying over the next frames, or at once when
    /// turnNow is set (a sleeping character restored at load).
    /// </summary>
    public void LieDown(bool turnNow) {
        isSleeping = true;
        isSittingDown = false;
        if (eyeBlink != null) {
            eyeBlink.PauseBlink();
        }
        foreach (FollowLimb limb in limbs) {
            limb.FreezeAtOriginalRotation();
        }
        draggableCharacter.RotateToAngle(90f);
        if (turnNow) {
            transform.localEulerAngles = new Vector3(0, 0, 90f);
        }
    }

    public bool isHoldingLightSource() {
        return HoldsLight(ItemInLeftHand) || HoldsLight(ItemInRightHand);
    }

    public void ItemIsHoveringAboveLeftHand(GameObject item) {
        if (leftArm != null) {
            leftArm.TargetItem = item;
        }
    }

    public void ItemIsHoveringAboveRightHand(GameObject item) {
        if (rightArm != null) {
            rightArm.TargetItem = item;
        }
    }

    public void ItemStoppedHoveringAboveLeftHand() {
        if (leftArm != null) {
            leftArm.TargetItem = null;
        }
    }

    public void ItemStoppedHoveringAboveRightHand() {
        if (rightArm != null) {
            rightArm.TargetItem = null;
        }
    }

    /// <summary>
    /// Takes the hat off whatever of this character it is worn on: the head or the hat below.
    /// </summary>
    public void RemoveHat(GameObject hat) {
        Surface wornOn = hat.transform.parent != null ? hat.transform.parent.GetComponent<Surface>() : null;
        if (wornOn != null && (wornOn == head || wornOn is HatSurface)) {
            wornOn.RemoveItemFromSurface(hat.GetComponent<GeneralItem>());
        }
    }

    /// <summary>
    /// The hat surface of the top hat of the stack on the head, or null when no hat is worn.
    /// </summary>
    public HatSurface TopHatSurface() {
        HatSurface top = null;
        Surface below = head;
        while (below != null) {
            HatSurface next = null;
            foreach (GeneralItem item in below.ItemsOnSurface) {
                if (item != null && item.GetComponent<HatSurface>() != null) {
                    next = item.GetComponent<HatSurface>();
                    break;
                }
            }
            if (next == null) {
                break;
            }
            top = next;
            below = next;
        }
        return top;
    }

    /// <summary>
    /// What the character holds and wears is drawn in front of all of its parts.
    /// </summary>
    public void SortItemsInFront(ArrayList items) {
        int order = int.MinValue;
        foreach (SpriteRenderer part in parts) {
            order = Mathf.Max(order, part.sortingOrder + 1);
        }
        foreach (GeneralItem item in items) {
            item.SetOrderInLayer(order);
        }
    }

    /// <summary>
    /// True for the character's own parts, not for the items and characters it holds or wears.
    /// </summary>
    bool IsOwnPart(Transform part) {
        Transform t = part;
        while (t != null && t.GetComponent<GeneralItem>() == null && t.GetComponent<Character>() == null) {
            t = t.parent;
        }
        return t == transform;
    }

    FollowLimb NearestLimb(CharacterHandSurface hand) {
        FollowLimb nearest = null;
        foreach (FollowLimb limb in limbs) {
            if (hand != null && (nearest == null || (limb.transform.position - hand.transform.position).sqrMagnitude < (nearest.transform.position - hand.transform.position).sqrMagnitude)) {
                nearest = limb;
            }
        }
        return nearest;
    }

    static GameObject ItemOn(Surface hand) {
        if (hand == null) {
            return null;
        }
        foreach (GeneralItem item in hand.ItemsOnSurface) {
            if (item != null) {
                return item.gameObject;
            }
        }
        return null;
    }

    static bool HoldsLight(GameObject item) {
        return item != null && item.GetComponentsInChildren<LightSource>().Length > 0;
    }
}
