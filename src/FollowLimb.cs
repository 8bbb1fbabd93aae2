/*
 * Swings a limb about a pivot so it trails its parent's movement or reaches toward a target item.
 * Each Update picks a target angle, clamps it to the range set in Awake unless frozen, eases the
 * rotation toward it and moves the limb so it stays attached at the pivot.
 */
using UnityEngine;

public class FollowLimb : MonoBehaviour
{
    public Transform PivotTransform;

    public float ReturnToStartRotationWeight = 1.0f;
    public float MaxCWAngleDeviation = 180;
    public float MaxACWAngleDeviation = 180;

    private GameObject targetItem;
    private Transform limbTransform;
    private Vector3 pivotOffset = Vector3.zero;

    private Transform previousCharacterParent;
    private Vector3 previousParentPosition = Vector3.zero;
    private Transform previousParent;

    public float startAngle = 0f;
    private float targetAngle = 0;
    private float minAngle = 0;
    private float maxAngle = 0;
    private float previousRotation = 0;
    private float currentRotation;
    private float lerpSpeed = 7f;
    private bool frozen = false;

    public bool isOnStartMenu = false;

    public GameObject TargetItem
    {
        get
        {
            return targetItem;
        }
        set
        {
            targetItem = value;
        }
    }

    private void Awake ()
    {
        Vector3 pivotPosition = PivotTransform.position;
        Vector3 limbPosition = transform.position;
        // Moving the pivot to the limb's depth keeps pivotOffset in the XY plane, so rotating it
        // about Z later moves the limb only in X and Y.
        pivotPosition.z = limbPosition.z;

        PivotTransform.position = pivotPosition;
        pivotOffset = PivotTransform.position - transform.position;

        startAngle = transform.localRotation.eulerAngles.z;
        targetAngle = startAngle;

        if (transform.parent)
        {
            previousParentPosition = transform.parent.localPosition;
            previousCharacterParent = transform.parent.parent;
        }
        minAngle = startAngle - MaxACWAngleDeviation;
        maxAngle = startAngle + MaxCWAngleDeviation;
        limbTransform = transform;
    }

    void Start ()
    {
        currentRotation = transform.localEulerAngles.z;
        previousRotation = currentRotation;
    }

    private void Update ()
    {
        if (limbTransform.parent == null || limbTransform.parent.parent == null)
        {
            return;
		}

        // On a change of grandparent the baseline resets, so the jump in position is not taken as
        // movement.
        if (previousCharacterParent != limbTransform.parent.parent)
        {
            previousCharacterParent = limbTransform.parent.parent;
            previousParentPosition = limbTransform.parent.localPosition;
        }

        Vector3 movement = limbTransform.parent.localPosition - previousParentPosition;
        movement.z = 0;

        if (targetItem != null)
        {
            // Vector3.Angle is unsigned (0 to 180), so the sign comes from X, and the result is
            // then taken halfway from the start angle; for example, start 0 and an item level with
            // the pivot to its right gives 90, then 45.
            Vector3 endPointToItem = PivotTransform.position - targetItem.transform.position;
            targetAngle = Vector3.Angle (Vector3.up, endPointToItem);
            if (endPointToItem.x > 0)
            {
                targetAngle *= -1;
            }
            targetAngle = Mathf.LerpAngle (startAngle, targetAngle, 0.5f);
            
        }      
        else if(!frozen)
        {
            if (isOnStartMenu)
            {
                // On the start menu only vertical motion counts, amplified by a random factor of 3
                // to 6, and the easing speed is re-rolled each time.
                movement.y = movement.y * UnityEngine.Random.Range(3f, 6f);            
                movement.x = 0;                
                lerpSpeed = UnityEngine.Random.Range(2.5f, 4.0f);
            }
            if (movement.magnitude > 0)
            {
                targetAngle = Vector3.Angle (Vector3.up, movement);
                if (movement.x > 0)
                {
                    targetAngle *= -1;
                }
            }
            // Movement size sets how far the target leans from the start angle: with weight 1, a
            // 0.3-unit move gives 30% of the way, and no movement gives the start angle.
            float weight = (ReturnToStartRotationWeight == 0) ? Mathf.Infinity : (1 / ReturnToStartRotationWeight);
            if(startAngle - targetAngle > 0.1f || startAngle - targetAngle < -0.1f)
            {
                targetAngle = Mathf.LerpAngle (startAngle, targetAngle, movement.magnitude * weight);
            }
            else
            {
                targetAngle = startAngle;
            }
        }
        // Frozen angles skip the clamp, so FreezeAtAngle can hold an angle outside the range.
        if (!frozen)
        {
            if (targetAngle < minAngle)
            {
                targetAngle = minAngle;
            }
            else if (targetAngle > maxAngle)
            {
                targetAngle = maxAngle;
            }
        }

        if (currentRotation - targetAngle > 0.1f || currentRotation - targetAngle < -0.1f)
        {
            // Each frame covers deltaTime × lerpSpeed of the remaining gap, about 12% at 60 fps
            // with speed 7; within 0.1 degrees it stops.
            float angle = Mathf.LerpAngle (currentRotation, targetAngle, Time.deltaTime * lerpSpeed);
            currentRotation = angle;
            limbTransform.localEulerAngles = new Vector3 (0, 0, angle);
        }

        if (currentRotation != previousRotation)
        {
            Quaternion rotation = Quaternion.identity;
            // Rotates pivotOffset by how far the limb's world Z rotation has moved from startAngle
            // and places the limb that far from the pivot, keeping its own Z.
            rotation.eulerAngles = new Vector3 (0, 0, limbTransform.rotation.eulerAngles.z - startAngle);
            float limbZ = limbTransform.position.z;
            Vector3 newLimbPosition = PivotTransform.position - rotation * pivotOffset;
            newLimbPosition.z = limbZ;
            if (limbTransform.position.x != newLimbPosition.x || limbTransform.position.y != newLimbPosition.y)
            {
                limbTransform.position = newLimbPosition;
            }
        }

        previousCharacterParent = limbTransform.parent.parent;
        previousParentPosition = limbTransform.parent.localPosition;
        previousRotation = currentRotation;

        if (Mathf.Abs (currentRotation - targetAngle) < 0.1f)
        {
            return;
        }
        // Unity reports local Euler angles in 0 to 360, so re-reading can turn a negative eased
        // value into its wrapped equivalent.
        currentRotation = transform.localEulerAngles.z;
    }

    public void setStartAngleHard()
    {
        targetAngle = startAngle;
        transform.localRotation = Quaternion.Euler(0, 0, startAngle);
    }

    public void FreezeAtOriginalRotation ()
    {
        // Freezing stops movement-based targeting and the clamp, but Update still eases toward the
        // stored angle, and a target item still overrides it.
        frozen = true;
        targetAngle = startAngle;
    }
    public void FreezeAtAngle (float angle)
    {
        frozen = true;
        targetAngle = angle;
    }
    public void UnFreeze ()
    {
        frozen = false;
    }
}
