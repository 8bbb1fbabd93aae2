/*
 * Moves a touch-dragged scene item, drops it onto the surface found below it, and runs its lake
 * behaviour: floating or sinking, a waterline sprite, splash and ripple effects, and a water level
 * fed to the sprite shaders. Input arrives through DragStarted, DragMoved, DragEnded and Tap. Each
 * of these checks the finger id, calls the overridable Before and After hooks, and hands the event
 * to the current dragging-state object. AddToWater swaps that object for the in-water state, and
 * CheckIfStillInWater swaps it back to the general one. Update eases the z rotation toward the
 * target set by RotateToAngle and pushes the water level to the materials each frame. The
 * waterline object, currentWaterLevel and the animation controller are shared by every water
 * method, and the waterline is resized whenever the level changes.
 */
using UnityEngine;
using System.Collections;
using System;

public class DraggableItem : TappableItem, IInputReceiver
{
    [HideInInspector]
    public float scaleFactor = 1.2f;
    /// <summary>
    /// Looked up on the same object in Awake and added there when absent, so later calls can rely
    /// on it.
    /// </summary>
    protected DraggableItemAnimations animationController;

    /// <summary>
    /// Set by DropDownToSurface when the target is a TrashCanSurface; nothing in this class clears
    /// it again.
    /// </summary>
    public bool isBeingTrashed = false;

    public float rotationWhenHeld = 0.0f;
    public Vector2 offsetWhenHeld = new Vector2(0.0f, 0.0f);

    /// <summary>
    /// Angles that BoundsOnSurface measures the item at. Container and bread basket surfaces use
    /// rotationInContainer. Floor, shelf, tabletop and stackable surfaces use rotationOnShelf.
    /// Every other surface, and a null one, uses 0.
    /// </summary>
    public float rotationInContainer;
    public float rotationOnShelf;
    public float rotationWhenHanging;

    [HideInInspector]
    public float originalRotation;

    public Vector3 previousPosition;
    public bool doNotMirrorRotation = false;

    [HideInInspector]
    public bool shouldAnimateToOffset;

    public bool isHangable = false;
    public bool fitsInVase = false;

    /// <summary>
    /// These three record which character, and which of its hands, have been told that this item
    /// hovers above them. StopHovering can then tell that character it stopped, even after the item
    /// has moved elsewhere.
    /// </summary>
    private Character hoveringAboveCharacter;
    private bool hoveringAboveLeftHand;
    private bool hoveringAboveRightHand;

    /// <summary>
    /// Target rotation that Update eases toward, one step per frame. Only RotateToAngle writes it.
    /// </summary>
    private Quaternion rotateTo;
    /// <summary>
    /// While true, Update skips the rotation easing but still refreshes the water level.
    /// FreezeRotation sets it on this item and on every DraggableItem below it.
    /// </summary>
    bool rotationFrozen;

    /// <summary>
    /// The "LooseItems" object found in Start. It becomes the parent after the item leaves a
    /// surface, or after a cancelled drag when no previous surface is known. It stays null when
    /// that object is missing.
    /// </summary>
    protected Transform defaultParentTransform;

    /// <summary>
    /// Recorded by RemoveItemFromSurface from the current parent, so CancelDrag can put the item
    /// back under that surface.
    /// </summary>
    protected Surface previousSurface;

    /// <summary>
    /// World position captured when a drag is prepared; CancelDrag restores it.
    /// </summary>
    private Vector3 positionBeforeDrag;

    private Transform itemTransform;

    [HideInInspector]
    public bool isBeingDragged = false;
    [HideInInspector]
    public float dragOffset;

    public bool IsBeingDragged
    {
        get
        {
            return this.isBeingDragged;
        }
    }

    /// <summary>
    /// Written only by AddToWater. It decides whether a drag tilts the item and whether the water
    /// shader level is updated.
    /// </summary>
    protected bool isInTheWater = false;

    /// <summary>
    /// The previous frame's target and turn direction. Update compares them to spot a step that
    /// overshot an unchanged target.
    /// </summary>
    private Quaternion lastRotateTo;
    private float lastDir;

    /// <summary>
    /// Never null after Awake. SwitchToDraggingState is the only writer, so the exit and enter
    /// calls stay paired.
    /// </summary>
    private DraggingStateGeneral draggingState;

    /// <summary>
    /// -1 means no finger owns the item. Drag and tap events carrying any other finger id are
    /// ignored while one finger owns it.
    /// </summary>
    protected int currentFingerId = -1;

    /// <summary>
    /// Created lazily by SetupWaterLineWithSpriteName. It is unparented while AddToWater sizes it,
    /// becomes a child of the item after a lake drop or during a water drag, and is handed to the
    /// lake and released by RunExitSplash.
    /// </summary>
    GameObject waterLine = null;
    /// <summary>
    /// Material restored by ResetMaterial. It is captured in Start and recaptured in
    /// AddWaterMaterial whenever the root renderer is not already on the lake material.
    /// </summary>
    protected Material originalMaterial;
    public bool doNotMirrorXOffset = true;

    [HideInInspector]
    public float maxPosY = -1.6f;

    [HideInInspector]
    public float minPosY = -6.6f;

    /// <summary>
    /// World y of the water surface at this item. The waterline sprite sits 0.18 above it.
    /// </summary>
    protected float currentWaterLevel;
    /// <summary>
    /// Time.time of the last splash or ripple. Drag ripples are spawned only when more than 0.07
    /// seconds have passed since it.
    /// </summary>
    float lastSplash = 0.0f;
    /// <summary>
    /// World width that a waterline x scale of 1 stands for. GetWaterLineScaleAndXPos divides the
    /// covered width by it.
    /// </summary>
    float waterLineWidth = 2.64f;

    public bool shouldSink = false;

    /// <summary>
    /// Signed x distance covered during the last measurement window of a little over 0.2 seconds.
    /// It is not divided by time, and a direction change resets it to 0.
    /// </summary>
    private float draggingSpeed;
    private float timeSinceLastSpeedMeasurement;
    private float previousPositionForSpeedMeasurement;
    /// <summary>
    /// Looping sound played while the item is dragged through water. Its volume follows
    /// draggingSpeed.
    /// </summary>
    private AudioParams waterDrag;

    /// <summary>
    /// Y value reported to lake sorting. AddToWater and UpdateYPositionForSortingInLake set it.
    /// </summary>
    float yPositionForSortingInLake;

    /// <summary>
    /// True after a sinking item is added to water; cleared whenever AddToWater removes the item.
    /// </summary>
    bool isOnBottomOfLake;

    /// <summary>
    /// Last water level sent to the shaders, so UpdateWaterLevel can skip unchanged frames.
    /// </summary>
    private float previousWaterLevelPos;

    public override void Awake()
    {
        base.Awake();

        animationController = gameObject.GetComponent<DraggableItemAnimations>();
        if (animationController == null)
            animationController = gameObject.AddComponent<DraggableItemAnimations>();

        // Starting in the general state; because draggingState is still null here,
        // SwitchToDraggingState calls no ExitState.
        SwitchToDraggingState(new DraggingStateGeneral());
    }

    public override void Start()
    {
        base.Start();

        itemTransform = this.gameObject.transform;

        float deviceDPI = Screen.dpi;
        // Screen.dpi returns 0 when the density is unknown, so a fixed density is used instead.
        if (deviceDPI == 0) deviceDPI = 163;

        // 44 pixels at the iPhone 3G pixel density of 163 dpi
        float dragOffsetPercentage = 0.26993865f;
        // The int cast truncates, so at 100 dpi the product 26.99 becomes an offset of 26 pixels.
        dragOffset = (int)(deviceDPI * dragOffsetPercentage);

        originalRotation = 0.0f;
        // When no "LooseItems" object exists, defaultParentTransform stays null, and items left
        // without a surface are parented to the scene root.
        if (GameObject.Find("LooseItems") != null)
            defaultParentTransform = GameObject.Find("LooseItems").transform;

        if (this.gameObject.GetComponent<SpriteRenderer>() != null)
        {
            originalMaterial = this.gameObject.GetComponent<SpriteRenderer>().sharedMaterial;
        }
    }

    /// <summary>
    /// The old state exits before the new one enters, so a state's cleanup runs before its
    /// successor sets anything up.
    /// </summary>
    public void SwitchToDraggingState(DraggingStateGeneral state)
    {
        if (draggingState != null)
            draggingState.ExitState(this);
        draggingState = state;
        draggingState.EnterState(this);
    }

    #region delegation overridables
    /// <summary>
    /// A Before hook returning false aborts the event before the dragging state sees it; the return
    /// value of the After hooks is ignored.
    /// </summary>
    public virtual bool BeforeDragStarted(Vector2 position) { return true; }					//Override to place code before Drag Start
    public virtual bool AfterDragStarted(Vector2 position) { return true; }						//Override to place code after Drag Start
    public virtual bool BeforeDragMoved(Vector2 position, float deltaTime) { return true; }		//Override to place code before Drag Move
    public virtual bool AfterDragMoved(Vector2 position, float deltaTime) { return true; }		//Override to place code after Drag Move
    public virtual bool BeforeDragEnded(Vector2 position, Vector2 startPosition, float deltaTime) { return true; }//Override to place code before Drag End
    public virtual bool AfterDragEnded(Vector2 position, Vector2 startPosition, float deltaTime) { return true; }	//Override to place code after Drag End
    public virtual bool BeforeTap(Vector2 position, Vector2 startPosition) { return true; }				//Override to place code before tap response
    public virtual bool AfterTap(Vector2 position, Vector2 startPosition) { return true; }					//Override to place code after tap response
    #endregion

    /// <summary>
    /// Cancels running bounce, move and fall-down animations, then records the start position and
    /// the finger's game point as the base for later move deltas. The AddToWater(false) call clears
    /// the water flag, restores the original materials and removes the radio's underwater effect.
    /// </summary>
    public void PrepareForDragging(Vector2 position)
    {
        animationController.CancelBounceMoveAndFalldownAnims();

        positionBeforeDrag = transform.position;

        this.previousPosition = ScreenToGamePoint(position);

        this.AddToWater(false, 0.0f, 0.0f);
    }

    /// <summary>
    /// The exit splash runs before the surface removal because RunExitSplash reads the parent's
    /// LakeSurface, which the reparenting below replaces.
    /// </summary>
    public void DragFromSurface()
    {
        animationController.CancelAllAnimations(this);

        if (isInTheWater)
        {
            RunExitSplash();
        }

        RemoveItemFromSurface();

        if (defaultParentTransform)
            transform.parent = defaultParentTransform;
    }

    /// <summary>
    /// Starts a drag for an item already in water. If a float animation was running, the item is
    /// first moved back to its recorded resting point, so the drag starts from there and not from a
    /// bobbing offset.
    /// </summary>
    public void PrepareForDraggingInWater(Vector2 position)
    {
        // A string-named StopCoroutine stops only coroutines started by name, as
        // FinishedFallDownToSurface starts this one.
        StopCoroutine("StartFloatingAnimationAfterDelay");
        Vector2 positionToWorkWith = (Vector2)transform.position;
        // Vector3.zero is read as "no pre-float position recorded".
        if (animationController.GetPositionBeforeFloating() != Vector3.zero)
        {
            positionToWorkWith = animationController.GetPositionBeforeFloating();
        }

        animationController.CancelBounceMoveAndFalldownAnims();

        transform.position = positionToWorkWith;
        positionBeforeDrag = transform.position;

        this.previousPosition = ScreenToGamePoint(position);

        if (waterLine != null)
        {
            // Parenting the waterline to the item makes it follow the item during the drag. It is
            // then resized for the current level.
            waterLine.transform.parent = transform;
            UpdateWaterLineScaleAndPosition();
        }

        // The previous loop is faded out before a new one is created, so two drag loops do not
        // overlap.
        StopDraggingInWaterSound();
        // play new dragging sound
        float volume = 0.1f;
        waterDrag = AudioParams.Create("CharacterDraggedThroughWater",
                                       transform,
                                       volume,
                                       true,
                                       0.0f,
                                       1.0f,
                                       60f,
                                       3.0f, 
                                       0f, 
                                       0, 
                                       113);
        AudioManager.Play(waterDrag);
    }

    public void SetupVisualStateForDragging()
    {
        // Resets the speed measurement so the first window starts at the item's current x.
        timeSinceLastSpeedMeasurement = 0;
        previousPositionForSpeedMeasurement = transform.position.x;
        draggingSpeed = 0;

        this.RotateToAngle(this.originalRotation);

        if (gameObject.GetComponent<StateChange>())
            gameObject.GetComponent<StateChange>().showDraggedState();

        // Characters are stood up so they are held upright while dragged.
        if (this is DraggableCharacter)
            this.GetComponent<Character>().StandUp();
    }

    public void SortItemsOnSurface()
    {
        if (gameObject.GetComponent<Surface>() != null)
            gameObject.GetComponent<Surface>().SortItems();
    }

    public void BringToFrontOfScreen()
    {
        // The order grows with screen height; a 768-pixel-high screen gives 15360.
        SetOrderInLayer(Screen.height * 20);
    }

    public void SetupAnimationsForDragging(Vector2 position)
    {
        // With an offset, the item animates to a point dragOffset pixels above the touch. For
        // example, a touch at y 300 with offset 44 targets the game point of screen y 344.
        if (dragOffset != 0.0f)
        {
            shouldAnimateToOffset = true;
            animationController.SetupAnimationToPoint(this, ScreenToGamePoint(new Vector2(position.x, position.y + dragOffset)));
        }

        animationController.RunAnimateDragStart(this);
    }

    /// <summary>
    /// Applies the finger's movement since the last accepted point to the item's current position,
    /// keeps z unchanged, and stops the item's bottom edge at MinYPosition. It also updates the
    /// speed measurement and, in water, the tilt and waterline.
    /// </summary>
    public void MoveToNewPosition(Vector2 position, float deltaTime)
    {
        animationController.CancelFallDownAnim();

        var point = ScreenToGamePoint(position);
        var moveDeltaRaw = point - previousPosition;

        var moveDelta = new Vector3(transform.position.x + moveDeltaRaw.x,
            transform.position.y + moveDeltaRaw.y, transform.position.z);

        timeSinceLastSpeedMeasurement += deltaTime;
        // A change of horizontal direction restarts the window at the current x. A speed measured
        // while moving right therefore never carries over into a move to the left.
        if ((point.x - previousPosition.x > 0 && draggingSpeed < 0) ||
            (point.x - previousPosition.x < 0 && draggingSpeed > 0))
        {
            timeSinceLastSpeedMeasurement = 0;
            previousPositionForSpeedMeasurement = point.x;
            draggingSpeed = 0;
        }
        // After more than 0.2 seconds the speed is the x distance since the window start. Moving
        // from x 1.0 to x 1.6 over one window gives 0.6.
        if (timeSinceLastSpeedMeasurement > 0.2f)
        {
            draggingSpeed = point.x - previousPositionForSpeedMeasurement;
            timeSinceLastSpeedMeasurement = 0;
            previousPositionForSpeedMeasurement = point.x;
        }

        // The tilt uses the raw finger delta before any clamping, so it reflects the finger's
        // direction even when the item is held at the bottom limit.
        if (isInTheWater)
            RotateWhileDraggedInWater(moveDeltaRaw);

        // Returning before previousPosition is updated keeps a movement too small to change the
        // position from being lost; the next call measures from the older point.
        if (moveDelta == transform.position)
            return;

        // On the first effective move after a drag start with offset, the offset animation is
        // paused and the item is placed at its target. isBeingDragged stays false until a later
        // move.
        if (shouldAnimateToOffset)
        {
            animationController.PauseAnimationToPoint();
            this.previousPosition = point;
            transform.position = animationController.WillAnimateTo();

            shouldAnimateToOffset = false;
            return;
        }

        isBeingDragged = true;

        // Bottom clamp example: with center.y 0, height 2 and minimum -4, a target y of -3.5 puts
        // the bottom at -4.5. The y is therefore raised to -4 - 0 + 1 = -3, which puts the bottom
        // exactly on the limit.
        float draggedBottom = moveDelta.y + Center().y - (ItemSize().y * 0.5f);
        float minYPos = MinYPosition();

        if (draggedBottom < minYPos)
        {
            moveDelta = new Vector3(moveDelta.x, minYPos - Center().y + (ItemSize().y * 0.5f), moveDelta.z);
        }

        this.previousPosition = point;
        transform.position = moveDelta;
    }

    public void CleanupAfterDrag()
    {
        // Hover notifications are ended before the flag is cleared, so no character keeps an "item
        // above hand" state after release.
        this.StopHovering();
        isBeingDragged = false;

        Camera.main.GetComponent<DraggableCamera>().stopItemDragging(this);

        if (GetComponent<Emitter>())
            GetComponent<Emitter>().removeParticles();
    }

    public void UpdateItemStateAfterDrag()
    {
        StateChange stateChangeScript = gameObject.GetComponent<StateChange>();
        if (stateChangeScript)
            stateChangeScript.showRestedState();
    }

    public void ResetAnimationsAfterDrag()
    {
        animationController.CancelAnimateDragStart();
        animationController.CancelAnimationToPoint();

        // Scale is restored only when no scale-down animation is running, so that animation is not
        // overridden.
        if (!animationController.IsAnimatingScaleDown())
            animationController.RestoreScale(this);
    }

    public void DropDownToNearestSurfaceAfterTap(Vector2 position, Vector2 startPosition)
    {
        // Both tap positions are unused. The item bounces only if a move had already set
        // isBeingDragged.
        DropDownToNearestSurface(isBeingDragged, null);
    }

    public void ToggleAfterTap()
    {
        // Both toggles are skipped while isBeingDragged is still set, so only a tap on a resting
        // item switches its sprite or light.
        if (animatedSprite != null && !isBeingDragged)
            animatedSprite.ToggleState();

        if (this.lightSource != null && !isBeingDragged)
            this.lightSource.toggleLight();
    }

    public virtual void PlayTapSound()
    {
        AudioHelper.playEventSound(this.transform, AudioParams.SoundEvents.tap, GeneralItem.AudioType.hard);
    }

    public override void DragStarted(Vector2 position , int fingerId)
    {
        // A second finger touching an item that is already owned is logged and ignored.
        if (currentFingerId != -1)
        {
            Debug.Log("Error! currentFingerId " + currentFingerId + " != -1 when drag started for " + gameObject.name);
            return;
        }
        // The finger is claimed before BeforeDragStarted runs. When that hook returns false, the
        // finger stays claimed until a DragEnded or Tap with the same id releases it.
        currentFingerId = fingerId;

        if (!this.BeforeDragStarted(position))
            return;

        draggingState.DragStartedForItem(this, position);

        this.AfterDragStarted(position);
    }

    public override void DragMoved(Vector2 position, float deltaTime, int fingerId)
    {
        if (fingerId != currentFingerId)
            return;

        if (!this.BeforeDragMoved(position, deltaTime))
            return;

        draggingState.DragMovedForItem(this, position, deltaTime);

        this.AfterDragMoved(position, deltaTime);
    }

    public override void DragEnded(Vector2 position, Vector2 startPosition, float deltaTime , int fingerId)
    {
        // An end from a finger other than the owner is logged and ignored, and the owner stays
        // set.
        if (fingerId != currentFingerId)
        {
            Debug.Log("Error! fingerId " + fingerId + " != currentFingerId " + currentFingerId + " when drag ended for " + gameObject.name);
            return;
        }

        if (!this.BeforeDragEnded(position, startPosition, deltaTime))
        {
            // The finger is released even when the hook aborts the end, so the item can be picked
            // up again.
            currentFingerId = -1;
            return;
        }

        draggingState.DragEndedForItem(this, position, startPosition, deltaTime);
        this.AfterDragEnded(position, startPosition, deltaTime);
        currentFingerId = -1;
    }

    public override void Tap(Vector2 position, Vector2 startPosition, int fingerId)
    {
        if (fingerId != currentFingerId)
        {
            Debug.Log("Error! fingerId " + fingerId + " != currentFingerId " + currentFingerId + " when tapping " + gameObject.name);
            return;
        }
        // The finger is released before BeforeTap, so a tap frees the item whether or not the hook
        // lets it through.
        currentFingerId = -1;

        if (!this.BeforeTap(position, startPosition))
            return;

        draggingState.TapItem(this, position, startPosition);
        this.AfterTap(position, startPosition);
    }

    public void UpdateHoveringAboveHand()
    {
        // Babies always check for hands. Other characters never do. Every other item checks only
        // while out of the water.
        if (this is DraggableBaby || (!(this is DraggableCharacter) && !isInTheWater))
            this.HoverAboveHand();
    }

    public void UpdateDrinkContainerWhileDragging()
    {
        if (gameObject.GetComponent<DrinkContainerSurface>() != null)
            gameObject.GetComponent<DrinkContainerSurface>().DrinkOrRefill();
    }

    public void UpdateItemScrolling()
    {
        Camera.main.GetComponent<DraggableCamera>().checkItemScrolling(this);
    }

    public void UpdateLightingWhileDragging()
    {
        // Chooses how the dragged item's tint is refreshed. A switched-off light source is tinted
        // directly. A lit light source only marks the light manager's lights as updated. An item
        // without a light source re-runs its own lighting handler. Items lit as background are
        // left to the light manager.
        bool lightsShouldBeUpdate = false;
        // Check For Lighting Changes
        if (!(this is DraggableCharacter))
        {
            // Non-Background Items Check
            if (!this.isLitAsBackground)
            {
                // Check for LightSource component
                if (this.lightSource != null)
                {
                    // Check if LightSource is turned off
                    if (lightSource.currentBrightness == 0.0f)
                    {
                        // Update "manually" if Brightness == 0

                        if (LightManager.Instance != null)
                            LightManager.Instance.setTintForSprite(sprite, isLitAsBackground);
                    }
                    else
                    {
                        lightsShouldBeUpdate = true;
                    }
                }
                else if (LightManager.Instance != null)
                {
                    if (LightManager.Instance is LightManager)
                        OnLightingChanged(new LightingEvent());
                }
            } //Else ->  Background Are updated by the Light Manager
        }
        else
        {
            // Character 
            OnLightingChanged(new LightingEvent());

            Character c = gameObject.GetComponent<Character>();
            if (c.isHoldingLightSource())
                lightsShouldBeUpdate = true;
        }
        // The flag is raised only for a lit light source or for a character holding one, and only
        // when a light manager exists.
        if (lightsShouldBeUpdate && LightManager.Instance != null)
            LightManager.Instance.lightsUpdated = true;
    }

    public void UpdateBarCodeReaderWhileDragging()
    {
        // Items are checked at their own position. A character is checked through whatever it
        // holds in each hand, at that held item's position.
        if (!(this is DraggableCharacter))
        {
            // If this item has a barCodeReader check if it is over a cash register
            SurfaceManager.Instance.BarCodeReaderAtPosition(this.transform.position, this);
        }
        else
        {
            // If this is a character check if any item
            // attached has a barcode and if it's over a cash register
            Character character = gameObject.GetComponent<Character>();
            if (character.ItemInLeftHand)
                SurfaceManager.Instance.BarCodeReaderAtPosition(character.ItemInLeftHand.transform.position, 
                    character.ItemInLeftHand.GetComponent<GeneralItem>());
            if (character.ItemInRightHand)
                SurfaceManager.Instance.BarCodeReaderAtPosition(character.ItemInRightHand.transform.position, 
                    character.ItemInRightHand.GetComponent<GeneralItem>());
        }
    }

    public virtual void Update()
    {
        // The water level is refreshed before the frozen check, so frozen items still follow the
        // water.
        UpdateWaterLevel(false);
        
        if (rotationFrozen)
            return;
        
        Quaternion rotation = itemTransform.rotation;
        
        // The z angle moves a step toward rotateTo along the shorter way round. From 350 to 10 the
        // raw difference is -340, which becomes +20 turning with dir 1. From 10 to 350 the
        // difference is 340, which becomes 20 turning with dir -1. A raw difference under 2
        // degrees snaps straight to the target.
        if (rotation.eulerAngles.z != rotateTo.eulerAngles.z)
        {
            float rotationAngleR = rotateTo.eulerAngles.z - rotation.eulerAngles.z;
            
            // Avoid loading back and forward between both angules
            if (Mathf.Abs(rotationAngleR) < 2)
            {
                this.itemTransform.rotation = rotateTo;
            }
            else
            {
                // Direction ( clock / un clock wise )
                float dir = 1;
                
                // Adjust angles
                if (rotationAngleR > 180)
                {
                    rotationAngleR = 360 - rotationAngleR;
                    dir = -1;
                }
                else if (rotationAngleR < 0 && Mathf.Abs(rotationAngleR) < 180)
                {
                    dir = -1;
                }
                else if (rotationAngleR < 0 && Mathf.Abs(rotationAngleR) >= 180)
                {
                    dir = 1;
                    rotationAngleR = 360 + rotationAngleR;
                }
                
                // Each step is proportional to the remaining angle at 10 times per second. With 20
                // degrees left and a 0.016 second frame, the step is 3.2 degrees, so the turn
                // slows as it closes in.
                Vector3 move = new Vector3(0, 0, dir) * Time.deltaTime * (Mathf.Abs(rotationAngleR)) * 10;
                
                // Adjust if lastRotation == rotation appear always aside one time mark
                // Related events Drag Start And End
                if (Mathf.Abs(lastRotateTo.eulerAngles.z - rotateTo.eulerAngles.z) < 0.1 && dir != lastDir)
                    this.itemTransform.rotation = rotateTo;
                else
                    this.itemTransform.eulerAngles += move;
                
                // When the target is unchanged from the last frame but the direction has flipped,
                // the previous step overshot. The item then snaps to the target instead of
                // swinging back and forth.
                lastRotateTo = rotateTo;
                lastDir = dir;
            }
        }
        // The waterline is reset to no rotation every frame, so it stays level while its parent
        // item is tilted.
        if(waterLine != null)
            this.waterLine.transform.rotation = Quaternion.identity;
    }

    /// <summary>
    /// Cancels falling and bouncing, then picks the target: addToSurface when given, otherwise the
    /// surface the SurfaceManager finds below the item. The checks run in order, so a hat over a
    /// head is worn rather than eaten, and only drops that match no special case reach
    /// DropDownToSurface.
    /// </summary>
    public void DropDownToNearestSurface(bool withBounce, Surface addToSurface)
    {
        animationController.CancelFallDownAnim();
        animationController.CancelBounceAnim();

        Surface surface = null;

        if (addToSurface != null)
        {
            surface = addToSurface;
        }
        else
        {
            surface = SurfaceManager.Instance.SurfaceBelowItem(this);
        }

        if (surface is CharacterHeadSurface && this is DraggableHat)
        {
            animationController.PutHatOnHead(this, (CharacterHeadSurface)surface);
        }
        else if (surface is HatSurface)
        {
            animationController.PutHatOnAnotherHat(this, (HatSurface)surface);
        }
        else if (surface is CharacterHeadSurface && this.isEdible)
        {
            animationController.EatItem(this, (CharacterHeadSurface)surface);
        }
        else if (surface is TVSurface && this is DraggableMovieDisc)
        {
            this.StartMovie((TVSurface)surface);
        }
        else if (surface is CharacterHandSurface)
        {
            animationController.PutItemInHand(this, (CharacterHandSurface)surface);
        }
        else if (surface is StackableSurface)
        {
            animationController.PutOnStackableSurface(this, (StackableSurface)surface);
        }
        else
        {
            this.DropDownToSurface(surface, withBounce);
        }
    }

    /// <summary>
    /// Computes the resting x and y for the item on targetSurface, reparents it where the surface
    /// kind requires, then starts the animation that takes it there. Each surface kind sets its own
    /// y rule. Shared steps then adjust x to the surface's edges, lift the item onto a character or
    /// container below, and keep it above MinYPosition.
    /// </summary>
    private void DropDownToSurface(Surface targetSurface, bool withBounce)
    {
        DraggableItem draggableItem = this;

        float dropYPos = maxPosY;
        float dropXPos = this.transform.position.x;

        // The bounds are measured at the rotation the item takes on this surface, so rotated items
        // get the extents they will have once placed.
        Bounds itemBoundsOnSurface = draggableItem.BoundsOnSurface(targetSurface);

        if (targetSurface != null)
        {
            if (targetSurface is TrashCanSurface)
            {
                this.isBeingTrashed = true;
            }

            if (targetSurface is LakeSurface)
            {
                // Lake drops always bounce. The lake picks the closest y and x inside its area for
                // the item's size.
                withBounce = true;

                float currentPositionY = this.transform.position.y + Center().y;
                float bottomPos = GetBottomPos();
                dropYPos = ((LakeSurface)targetSurface).ClosestYPositionWithinSurface(this.transform.position.x, currentPositionY, bottomPos, ItemSize().x);

                float sizeX = gameObject.GetComponent<BoxCollider2D>().size.x;
                dropXPos = ((LakeSurface)targetSurface).ClosestXPositionWithinSurface(this.transform.position.x, dropYPos, sizeX, ItemSize().y);

                // Characters and balloons sit deeper in the water. Their y is moved down by their
                // center offset and then raised by 10% or 20% of their height.
                if (this is DraggableCharacter)
                {
                    dropYPos -= this.Center().y;
                    dropYPos += this.ItemSize().y * 0.1f;
                }
                else if (this is DraggableBalloon)
                {
                    dropYPos -= this.Center().y;
                    dropYPos += this.ItemSize().y * 0.2f;
                }

                this.transform.parent = targetSurface.gameObject.transform;
            }
            else if (targetSurface is FloorSurface)
            {
                // On the floor the item keeps its y but is held between the floor's top and bottom
                // edges. Both limits are shifted by the item's half height and center offset.
                dropYPos = this.transform.position.y;

                float surfaceTop = targetSurface.TopEdge();

                if (dropYPos > (surfaceTop - Center().y + itemBoundsOnSurface.extents.y))
                {
                    dropYPos = surfaceTop - Center().y + itemBoundsOnSurface.extents.y;
                }
                else if (dropYPos < (targetSurface.BottomEdge() - Center().y + itemBoundsOnSurface.extents.y))
                {
                    dropYPos = targetSurface.BottomEdge() - Center().y + itemBoundsOnSurface.extents.y;
                }

                this.transform.parent = targetSurface.gameObject.transform;
            }
            else if (targetSurface is ChairSurface)
            {
                this.transform.parent = targetSurface.gameObject.transform;

                // A seat places the item's bottom at the seat's bottom edge plus the chair's y
                // offset. A character is lowered further by its body's bottom y. Chairs other than
                // sofas also fix x to the chair position plus the chair's x offset.
                dropYPos = (targetSurface.BottomEdge() - Center().y) + (ItemSize().y * 0.5f) + ((ChairSurface)targetSurface).CharacterOffsetY;

                if (this is DraggableCharacter)
                    dropYPos -= ((DraggableCharacter)draggableItem).BodyPositionBottomY();

                if (!(targetSurface is SofaSurface))
                    dropXPos = targetSurface.transform.position.x + Center().x + ((ChairSurface)targetSurface).CharacterOffsetX;

                if (GetComponent<Character>() != null)
                {
                    GetComponent<Character>().SitDown();
                }
            }
            else if (targetSurface is ContainerSurface)
            {
                // For a container the item first rests 0.1 above the container bottom. If its top
                // would stay below the container top plus 0.7, it is lifted. Example: with bottom
                // 0, top 1 and half height 0.2, y starts at 0.3, and since 0.5 < 1.7 and the
                // height 0.4 is under 0.7, y becomes 1 + 0.2 - 0.1 = 1.1.
                dropYPos = targetSurface.BottomEdge() + itemBoundsOnSurface.extents.y + 0.1f;

                if (dropYPos + itemBoundsOnSurface.extents.y < targetSurface.TopEdge() + 0.7f)
                {
                    if (itemBoundsOnSurface.extents.y * 2 >= 0.7f)
                        dropYPos = targetSurface.TopEdge() + 0.7f - itemBoundsOnSurface.extents.y;
                    else
                        dropYPos = targetSurface.TopEdge() + itemBoundsOnSurface.extents.y - 0.1f;
                }

                // Trash cans and vases override this: the item sits centered on the surface, 0.05
                // above its bottom edge.
                if (targetSurface is TrashCanSurface || targetSurface is VaseContainerSurface)
                {
                    dropYPos = targetSurface.BottomEdge() + itemBoundsOnSurface.extents.y + 0.05f - this.Center().y;
                    dropXPos = targetSurface.transform.position.x;
                }
            }
            else if (targetSurface is TabletopSurface)
            {
                this.transform.parent = targetSurface.gameObject.transform;

                // On a tabletop the item keeps its y, but its bottom is moved inside the top and
                // bottom edges. On a bed a character lies down, and the drop does not bounce.
                dropYPos = this.transform.position.y;

                if (dropYPos - itemBoundsOnSurface.extents.y + Center().y > targetSurface.TopEdge())
                {
                    dropYPos = targetSurface.TopEdge() + itemBoundsOnSurface.extents.y - Center().y;
                }
                else if (dropYPos - itemBoundsOnSurface.extents.y + Center().y < targetSurface.BottomEdge())
                {
                    dropYPos = targetSurface.BottomEdge() + itemBoundsOnSurface.extents.y - Center().y;
                }

                if (targetSurface is BedSurface && GetComponent<Character>() != null)
                {
                    GetComponent<Character>().LieDown(false);
                    withBounce = false;
                }
            }
            else
            {
                this.transform.parent = targetSurface.gameObject.transform;

                // Other surfaces put the item's bottom on the bottom edge. Non-character items are
                // raised by the surface's own item offset.
                dropYPos = targetSurface.BottomEdge() - this.Center().y + itemBoundsOnSurface.extents.y;

                if (!(this is DraggableCharacter))
                {
                    dropYPos += targetSurface.itemOffsetY;
                }
            }

            // Except on plain chairs, trash cans, vases, lakes and diving boards, x is moved so
            // the item's whole width fits between the surface's left and right limits at the
            // item's bottom height.
            if (targetSurface is SofaSurface || !(targetSurface is ChairSurface))
            {
                if (!(targetSurface is TrashCanSurface) &&
                    !(targetSurface is VaseContainerSurface) &&
                    !(targetSurface is LakeSurface) &&
                    !(targetSurface is DivingBoardSurface))
                {
                    float draggedBottom = dropYPos - itemBoundsOnSurface.extents.y + Center().y;
                    if (this.transform.position.x - itemBoundsOnSurface.extents.x < targetSurface.LeftmostPointAtYPos(draggedBottom))
                    {
                        dropXPos = targetSurface.LeftmostPointAtYPos(draggedBottom) + itemBoundsOnSurface.extents.x;
                    }
                    else if (this.transform.position.x + itemBoundsOnSurface.extents.x > targetSurface.RightmostPointAtYPos(draggedBottom))
                    {
                        dropXPos = targetSurface.RightmostPointAtYPos(draggedBottom) - itemBoundsOnSurface.extents.x;
                    }
                }
            }
        }
        else
        {
            // With no surface, the item keeps its place: it is neither lifted nor added anywhere.
            Debug.Log("Couldn't find surface");
            dropYPos = this.transform.position.y;
        }

        // For ordinary surfaces and non-character items, a character standing at the drop point
        // lifts the item onto that character's bottom line. A container there lifts it to the
        // container's bottom. Each lift is then held within the surface's edges.
        if (targetSurface != null &&
            !(this is DraggableCharacter) &&
            !(targetSurface is ContainerSurface) &&
            !(targetSurface is LakeSurface) &&
            !(targetSurface is ChairSurface) &&
            !(targetSurface is StackableSurface))
        {
            BaseCharacter outlineCharacter = SurfaceManager.Instance.LowestCharacterAtPosition(new Vector3(this.transform.position.x, dropYPos, this.transform.position.z));

            if (outlineCharacter != null && outlineCharacter != this.gameObject.GetComponent<BaseCharacter>())
            {
                // itemBottomOffset is the distance from the item's position to its bottom edge,
                // minus a small inset, so the item overlaps the character slightly.
                float itemBottomOffset = (itemBoundsOnSurface.extents.y - this.Center().y) - 0.05f;	// 0.05 = inset distance for object

                dropYPos = outlineCharacter.gameObject.GetComponent<DraggableItem>().GetBottomPos() + itemBottomOffset;

                if (dropYPos - itemBottomOffset < targetSurface.BottomEdge())
                {
                    dropYPos = targetSurface.BottomEdge() + itemBottomOffset;
                }
                if (dropYPos - itemBottomOffset > targetSurface.TopEdge())
                {
                    dropYPos = targetSurface.TopEdge() + itemBottomOffset;
                }
            }

            ContainerSurface containerSurface = SurfaceManager.Instance.LowestContainerAtPosition(new Vector3(this.transform.position.x, dropYPos - itemBoundsOnSurface.extents.y + this.Center().y, this.transform.position.z));

            if (!(targetSurface is ContainerSurface) && containerSurface != null && this.GetComponent<Surface>() != containerSurface)
            {
                float containerOffset = (itemBoundsOnSurface.extents.y - this.Center().y) - 0.05f;	// 0.05 = inset distance for object

                dropYPos = containerSurface.BottomEdge() + containerOffset;

                if (dropYPos - containerOffset < targetSurface.BottomEdge())
                {
                    dropYPos = targetSurface.BottomEdge() + containerOffset;
                }
            }
        }

        // Last guard: the item's bottom edge is never placed at or below MinYPosition.
        float pos = dropYPos - itemBoundsOnSurface.extents.y + Center().y;

        if (pos <= MinYPosition())
        {
            dropYPos = MinYPosition() + itemBoundsOnSurface.extents.y - Center().y;
        }

        // Containers get their own add animation with the computed x and y. Beds add the item,
        // then play lying down. Sidewalks only add it, with no animation. Hooks hang it below the
        // hook point. Any other surface adds it and plays the fall, with or without bounce. A null
        // surface leaves the item where it is.
        if (targetSurface is ContainerSurface)
        {   
            animationController.RunAddToContainerAnimation(this, dropYPos, dropXPos, (ContainerSurface)targetSurface);
        }
        else if (targetSurface is BedSurface)
        {
            targetSurface.AddToSurface(this, dropYPos);
            animationController.RunLieDownAnimation(this, (BedSurface)targetSurface);
        }
        else if (targetSurface is SidewalkSurface)
        {
            targetSurface.AddToSurface(this, dropYPos);
        }
        else if (targetSurface is HookSurface)
        {
            Vector3 posBeforeFall = ((HookSurface)targetSurface).hookPosition;
            // The item is placed so its center is half its height below the hook point, which
            // leaves it hanging from the hook.
            posBeforeFall = new Vector3(posBeforeFall.x, posBeforeFall.y - itemBoundsOnSurface.extents.y, posBeforeFall.z);

            targetSurface.AddToSurface(this, posBeforeFall.y);
            
            animationController.RunMoveToPositionAnimation(this, posBeforeFall);
        }
        else if (targetSurface != null)
        {
            targetSurface.AddToSurface(this, dropYPos);
            animationController.RunFallDownAnimation(this, dropYPos, dropXPos, withBounce, targetSurface);
        }
    }
    
    /// <summary>
    /// Detaches the item from the surface it is parented to. It records that surface, tells the
    /// sidewalk, stops an instrument's sound, and takes a worn hat off its character before the
    /// surface itself removes the item. Nothing happens when the parent is missing or is not a
    /// Surface.
    /// </summary>
    public virtual void RemoveItemFromSurface()
    {
        if (this.transform.parent == null || this.transform.parent.GetComponent<Surface>() == null)
            return;

        previousSurface = this.transform.parent.GetComponent<Surface>();

        if (Utilities.Instance.GetSidewalkSurface() != null &&
            this.transform.IsChildOf(Utilities.Instance.GetSidewalkSurface().transform))
        {
            Utilities.Instance.RemovedFromSidewalk(this);
        }

        if (GetComponent<Instrument>())
            GetComponent<Instrument>().stopSound();

        if (this is DraggableHat &&
            gameObject.GetComponent<HatSurface>() != null &&
            gameObject.GetComponent<HatSurface>().AttachedToCharacter() != null)
        {
            gameObject.GetComponent<HatSurface>().AttachedToCharacter().RemoveHat(gameObject);
        }

        if (previousSurface != null)
            previousSurface.RemoveItemFromSurface(this);
    }

    /// <summary>
    /// Finds a character hand below the item. Hands that already hold something and hands of
    /// sleeping characters are ignored. The owning character is told which hand the item is over,
    /// and only changes are reported, so repeated calls over the same hand send nothing.
    /// </summary>
    private void HoverAboveHand()
    {
        CharacterHandSurface handSurface = null;

        Surface surface = SurfaceManager.Instance.SurfaceBelowItem(this, true);

        if (surface != null && surface is CharacterHandSurface)
        {
            handSurface = (CharacterHandSurface)surface;
        }

        if (handSurface != null &&
            handSurface.leftHand == true &&
            handSurface.character.ItemInLeftHand != null)
        {
            handSurface = null;
        }
        else if (handSurface != null &&
            handSurface.leftHand == false &&
            handSurface.character.ItemInRightHand != null)
        {
            handSurface = null;
        }
        else if (handSurface != null && handSurface.character.isSleeping)
        {
            handSurface = null;
        }

        if (handSurface != null)
        {
            // A hover over another character is ended first, so a character never keeps a stale
            // hover from this item.
            if (hoveringAboveCharacter != null && hoveringAboveCharacter != handSurface.character)
            {
                this.StopHovering();
            }

            if (handSurface.leftHand == true && hoveringAboveLeftHand == false)
            {
                handSurface.character.ItemIsHoveringAboveLeftHand(this.gameObject);
                hoveringAboveCharacter = handSurface.character;
                hoveringAboveLeftHand = true;

                // Moving from one hand to the other of the same character clears the other hand's
                // flag.
                if (hoveringAboveRightHand == true)
                {
                    hoveringAboveCharacter.ItemStoppedHoveringAboveRightHand();
                    hoveringAboveRightHand = false;
                }
            }
            else if (handSurface.leftHand == false && hoveringAboveRightHand == false)
            {
                handSurface.character.ItemIsHoveringAboveRightHand(this.gameObject);
                hoveringAboveCharacter = handSurface.character;
                hoveringAboveRightHand = true;

                if (hoveringAboveLeftHand == true)
                {
                    hoveringAboveCharacter.ItemStoppedHoveringAboveLeftHand();
                    hoveringAboveLeftHand = false;
                }
            }
        }
        else
        {
            this.StopHovering();
        }
    }

    /// <summary>
    /// The hand flags are cleared even when no character is recorded. Both hands of the recorded
    /// character are then told to stop, whichever one was active.
    /// </summary>
    private void StopHovering()
    {
        hoveringAboveLeftHand = false;
        hoveringAboveRightHand = false;

        if (hoveringAboveCharacter == null)
            return;

        hoveringAboveCharacter.ItemStoppedHoveringAboveLeftHand();
        hoveringAboveCharacter.ItemStoppedHoveringAboveRightHand();

        hoveringAboveCharacter = null;
    }

    public void UpdateLightingAfterDrag()
    {
        this.StartCoroutine("UpdateLightingAfterRelease");
    }

    /// <summary>
    /// For about one second after release the item re-tints itself every frame, so its lighting
    /// catches up with its new position.
    /// </summary>
    public IEnumerator UpdateLightingAfterRelease()
    {
        float time = 1.0f;
        while (time > 0.0f)
        {
            time -= Time.deltaTime;
            OnLightingChanged(new LightingEvent());
            yield return null;
        }
    }

    private void StartMovie(TVSurface targetSurface)
    {
        targetSurface.insertDisc((DraggableMovieDisc)this);
    }

    /// <summary>
    /// The lowest allowed game y is the game point of a spot 5 pixels above the screen bottom, or
    /// 10 pixels when the sidewalk is visible.
    /// </summary>
    public float MinYPosition()
    {
        float minYPosition = ScreenToGamePoint((Vector2)new Vector3(0.0f, 5.0f, 0.0f)).y;
        if (Utilities.Instance.SidewalkIsVisible())
            minYPosition = ScreenToGamePoint((Vector2)new Vector3(0.0f, 10f, 0.0f)).y;

        return minYPosition;
    }

    public void RotateToAngle(float zAngle)
    {
        // 360 is mapped to 0 so that a full turn and no turn give the same target angle.
        if (zAngle == 360.0f)
            zAngle = 0.0f;
        rotateTo = Quaternion.identity;               //Init Rotation
        rotateTo.eulerAngles = new Vector3(0.0f, 0.0f, zAngle);
    }

    public void FreezeRotation(bool freeze)
    {
        // GetComponentsInChildren includes this object itself, so the item and every draggable
        // item nested under it are frozen or released together.
        foreach (DraggableItem childDraggableItem in GetComponentsInChildren<DraggableItem>())
            childDraggableItem.rotationFrozen = freeze;
    }

    public LightSource GetLightSource()
    {
        return this.lightSource;
    }

    public void SetPreviousSurface(Surface s)
    {
        this.previousSurface = s;
    }

    public override bool CanBeDragged()
    {
        return true;
    }

    public override Bounds BoundsOnSurface(Surface surface)
    {
        float rotation = 0.0f;
        if (surface is ContainerSurface || surface is BreadBasketSurface)
        {
            rotation = this.rotationInContainer;
        }
        else if (surface is FloorSurface || surface is ShelfSurface || surface is TabletopSurface || surface is StackableSurface)
        {
            rotation = this.rotationOnShelf;
        }

        return this.BoundsForRotation(rotation);
    }

    /// <summary>
    /// A floating item is put back at its recorded resting point after its animations are
    /// cancelled, so the float animation's bobbing offset is not kept. Other items keep their
    /// current position.
    /// </summary>
    public void CancelAllAnimations()
    {
        Vector3 lastPositionInWater = transform.position;
        if (isInTheWater && !ItemShouldSink() &&
            animationController.GetPositionBeforeFloating() != Vector3.zero)
        {
            lastPositionInWater = animationController.GetPositionBeforeFloating();
        }
        if (animationController != null)
            animationController.CancelAllAnimations(this);
        transform.position = lastPositionInWater;
    }

    public void CancelFallDownAnimation()
    {
        if (animationController != null)
            animationController.CancelFallDownAnim();
    }

    public void CancelAnimateDragStart()
    {
        if (animationController != null)
            animationController.CancelAnimateDragStart();
    }

    /// <summary>
    /// Undoes a drag: animations are cancelled, the item returns under its previous surface, or
    /// under the default parent when none is known, and it goes back to where the drag began.
    /// </summary>
    public void CancelDrag()
    {
        Debug.Log("Cancel drag for " + gameObject.name + ", setting parent to " + previousSurface);

        this.CancelAllAnimations();

        if (previousSurface != null)
            transform.parent = previousSurface.gameObject.transform;
        else
            transform.parent = defaultParentTransform;

        transform.position = positionBeforeDrag;
    }

    public GameObject ReplaceWithCombo()
    {
        // Characters never combine.
        if (this is DraggableCharacter)
            return null;


        // A raycast with a zero direction returns the colliders that overlap the item's position.
        // Among them, the first edible item not behind a door that forms a recipe with this item
        // decides the result. It stays null when none does.
        RaycastHit2D[] hits = Physics2D.RaycastAll(transform.position, new Vector2(0.0f, 0.0f), 300.0f);

        GameObject recipeItem = null;

        foreach (RaycastHit2D hit in hits)
        {
            GameObject itemGo = hit.collider.gameObject;

            // Exclude Items parented on surfaces/containers instances that are behind a door
            DraggableItem itemDraggable = itemGo.GetComponent<DraggableItem>();
            if (itemDraggable is DraggableItem)
            {
                if (itemDraggable.transform.parent != null &&
                    SurfaceManager.Instance.DoorIsInFrontOfSurface(itemDraggable.transform.parent.GetComponent<Surface>()))
                {
                    continue;
                }

                if (itemDraggable.isEdible)
                {
                    recipeItem = RecipeBank.getCombineToRecipe(this.transform.gameObject, itemDraggable.gameObject);
                    if (recipeItem is GameObject)
                        return recipeItem;
                }
            }
        }
        return recipeItem;
    }

    public bool TryToSetAlteredState()
    {
        // Uses the same zero-direction overlap test as ReplaceWithCombo.
        RaycastHit2D[] hits = Physics2D.RaycastAll(transform.position, new Vector2(0.0f, 0.0f), 300.0f);

        foreach (RaycastHit2D hit in hits)
        {
            DraggableItem item = hit.collider.gameObject.GetComponent<DraggableItem>();
            // Each draggable hit is tested, this item included; the first that changes the state wins.
            if (item is DraggableItem && StateChangeRecipeBank.testSetNewState(this.transform.gameObject, item.gameObject, false))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the water level relative to the camera: the world level minus camera y, divided by
    /// orthographic size. With camera y 0, size 5 and level 1.3 this gives 0.26. While dragging,
    /// the level is first recomputed from the item's y. A sinking item uses y 100 instead, which
    /// puts the level far above it.
    /// </summary>
    public float WaterLevelPosition()
    {
        float posToUse = currentWaterLevel;

        if (isBeingDragged)
        {
            float posY = transform.position.y;
            
            if (ItemShouldSink())
                posY = 100f;

            SetCurrentWaterLevelBasedOnPos(posY);
            posToUse = currentWaterLevel;
        }
        posToUse -= Camera.main.transform.position.y;
        posToUse /= Camera.main.orthographicSize;

        return posToUse;
    }

    /// <summary>
    /// Pushes the level into each child renderer's shared material. The work is skipped when the
    /// value has not changed, unless force is set.
    /// </summary>
    public virtual void UpdateWaterLevel(bool force)
    {
        if (isInTheWater)
        {
            float waterLevelPos = WaterLevelPosition();

            if (waterLevelPos == previousWaterLevelPos && !force)
                return;

            previousWaterLevelPos = waterLevelPos;

            SpriteRenderer[] renderers = gameObject.transform.GetComponentsInChildren<SpriteRenderer>();

            foreach (SpriteRenderer renderer in renderers)
            {                
                renderer.sharedMaterial.SetFloat("_WaterLevel", waterLevelPos);
            }
        }
    }

    /// <summary>
    /// Gives each child renderer not already on the lake shader a new material with that shader.
    /// The new material gets the renderer's texture, its alpha texture, its previous color, and a
    /// background tint taken from the light manager at the renderer's position.
    /// </summary>
    public virtual void AddWaterMaterial()
    {
        if (this.gameObject.GetComponent<SpriteRenderer>() != null && this.gameObject.GetComponent<SpriteRenderer>().sharedMaterial.name != "Sprites/Sprites-In-Lake")
        {
            originalMaterial = this.gameObject.GetComponent<SpriteRenderer>().sharedMaterial;
        }

        SpriteRenderer[] renderers = gameObject.transform.GetComponentsInChildren<SpriteRenderer>();

        foreach (SpriteRenderer renderer in renderers)
        {
            if (renderer.sharedMaterial.name != "Sprites/Sprites-In-Lake")
            {
                Color prevColor = renderer.sharedMaterial.color;
                Material newMaterial = new Material(Resources.Load<Shader>("Shaders/Sprites-In-Lake"));
                newMaterial.SetTexture("_MainTex", (Texture2D)renderer.sprite.texture);
                newMaterial.SetTexture("_AlphaTex", renderer.sharedMaterial.GetTexture("_AlphaTex"));
                renderer.sharedMaterial = newMaterial;
                renderer.sharedMaterial.color = prevColor;

                // Update Background Color according to the Lighting
                Color bgColor = LightManager.Instance.getTintForSprite(renderer.transform.position, true);
                renderer.sharedMaterial.SetColor("_BgColor", bgColor);
            }
        }
    }

    /// <summary>
    /// Puts every child renderer back on the saved material, except the waterline and the one named
    /// "Snott". Nothing is done when no material was ever saved.
    /// </summary>
    protected virtual void ResetMaterial()
    {
        if (originalMaterial == null)
            return;

        SpriteRenderer[] renderers = gameObject.transform.GetComponentsInChildren<SpriteRenderer>();

        foreach (SpriteRenderer renderer in renderers)
        {
            // Skip items that are not suppose to be hidden under the water
            if (renderer.gameObject.name == "WaterLine" ||
                renderer.gameObject.name == "Snott")
            {
                continue;
            }

            // The lake material made for this renderer in AddWaterMaterial is not used again.
            if (renderer.sharedMaterial != originalMaterial && renderer.sharedMaterial.name == "Sprites/Sprites-In-Lake")
                Destroy(renderer.sharedMaterial);
            renderer.sharedMaterial = originalMaterial;
        }
    }

    /// <summary>
    /// After a lake drop the item is sorted on the lake and the waterline is reparented to it, so
    /// the two move together. A first placement starts the float after a random delay, so items
    /// placed together do not start floating at the same moment; other drops start it at once.
    /// </summary>
    public void FinishedFallDownToSurface(Surface surface, bool initialSorting)
    {
        if (surface is LakeSurface && this.waterLine != null)
        {
            UpdateYPositionForSortingInLake();
            this.SortItemsOnLake();

            this.waterLine.transform.parent = this.transform;

            if (initialSorting)
            {
                this.StartCoroutine("StartFloatingAnimationAfterDelay");
            }
            else
            {
                this.StartFloatingAnimation();
            }
        }
    }

    /// <summary>
    /// Creates the waterline object once and reuses it afterwards. A sinking item's waterline has
    /// no sprite. Otherwise it is drawn one order above the item, loops, uses the lake effect
    /// material and is made to play. It is always named "WaterLine", which is the name
    /// ResetMaterial skips.
    /// </summary>
    private void SetupWaterLineWithSpriteName(string spriteName)
    {
        string animationAtlasPath = "Graphics/Park/Animations_SUFFIX/Animations_3";
        GameObject waterLineGO = null;

        if (waterLine == null)
        {
            waterLineGO = Utilities.Instance.CreateGameObjectWithSprite(animationAtlasPath, spriteName);
        }
        else
        {
            waterLineGO = waterLine.gameObject;
        }

        if (ItemShouldSink())
        {
            waterLineGO.GetComponent<SpriteRenderer>().sprite = null;
        }
        else
        {
            waterLineGO.GetComponent<SpriteRenderer>().sortingOrder = GetSortingOrder() + 1;

            AnimatedSprite waterLineAnimatedSprite = waterLineGO.GetComponent<AnimatedSprite>();
            if (waterLineAnimatedSprite == null)
            {
                waterLineAnimatedSprite = waterLineGO.AddComponent<AnimatedSprite>();
            }

            // The atlas path placeholder "_SUFFIX" is replaced once for each texture set the
            // animated sprite can load.
            waterLineAnimatedSprite.sdAnimAtlasPath = animationAtlasPath.Replace("_SUFFIX", "_sd");
            waterLineAnimatedSprite.hdAnimAtlasPath = animationAtlasPath.Replace("_SUFFIX", "_hd");
            waterLineAnimatedSprite.iPadhdAnimAtlasPath = animationAtlasPath.Replace("_SUFFIX", "_iPadhd");
            waterLineAnimatedSprite.loop = true;

            Material lakeEffectMaterial = Resources.Load<Material>("Materials/LakeEffectMaterial");

            SpriteTextureLoader spriteLoader = waterLineGO.GetComponent<SpriteTextureLoader>();
            // The sprite is reloaded and its animation rewound only when the name changes.
            // Per-frame calls with the same name therefore cost no reload.
            if (spriteLoader.spriteName != spriteName)
            {
                spriteLoader.spriteName = spriteName;
                spriteLoader.spritePath = animationAtlasPath;
                spriteLoader.LoadSprite();

                waterLineAnimatedSprite.LoadSprites();
                waterLineAnimatedSprite.RewindToBeginning();
                waterLineAnimatedSprite.ToggleState();
            }

            spriteLoader.SetCustomMaterial(lakeEffectMaterial);

            if (!waterLineAnimatedSprite.IsPlaying())
            {
                waterLineAnimatedSprite.ToggleState();
            }
        }

        waterLineGO.name = "WaterLine";
        this.waterLine = waterLineGO;

        if (waterLine.GetComponent<LightReceiver>() == null)
        {
            waterLine.AddComponent<LightReceiver>();
        }
        waterLine.GetComponent<LightReceiver>().OnLightingChanged(new LightingEvent());
    }

    public void RunExitSplash()
    {
        // The exit splash happens only while the item's parent has a LakeSurface.
        if (transform.parent == null)
            return;
        LakeSurface lakeSurface = transform.parent.gameObject.GetComponent<LakeSurface>();
        if (lakeSurface == null)
            return;

        float yPos = lakeSurface.ClosestYPositionWithinSurface(transform.position.x, 
            transform.position.y + Center().y, transform.position.y, ItemSize().x);
        // The splash point is 0.3 below the closest y inside the lake at the item's x.
        yPos -= 0.3f;
        Vector3 splashPos = new Vector3(transform.position.x, yPos, 0f);

        waterLine.transform.position = splashPos;
        
        SetupSplashAnimations(splashPos);
        SetupWaterLineWithSpriteName("Character_WaterLineSplash_00");
        // The waterline becomes a one-shot splash owned by the lake. The field is cleared so the
        // item no longer uses it, and the object is destroyed after 2 seconds.
        waterLine.transform.parent = transform.parent;
        waterLine.transform.eulerAngles = Vector3.zero;

        if (waterLine.GetComponent<AnimatedSprite>() != null)
            waterLine.GetComponent<AnimatedSprite>().loop = false;

        StartCoroutine(RemoveGameObjectAfterDelay(waterLine, 2f));
        waterLine = null;
    }
    
    public void RemoveWaterLine()
    {
        StartCoroutine(RemoveGameObjectAfterDelay(waterLine, 0f));
        waterLine = null;
    }

    IEnumerator RemoveGameObjectAfterDelay(GameObject go, float delay)
    {
        yield return new WaitForSeconds(delay);
        Destroy(go);
    }

    /// <summary>
    /// Ensures a waterline exists, then spawns two ring animations at the given point, drawn one
    /// order above the item. Both are destroyed after 3 seconds. lastSplash is updated, which also
    /// holds back drag ripples for 0.07 seconds.
    /// </summary>
    void SetupSplashAnimations(Vector3 positionForSplashes)
    {
        if (waterLine == null)
        {
            this.SetupWaterLineWithSpriteName("Character_WaterLine_00");
            this.UpdateWaterLineScaleAndPosition();
        }

        string animationAtlasPath = "Graphics/Park/Animations_SUFFIX/Animations_4";
        string animationSpriteName = "Circles1_00";

        GameObject circle1 = Utilities.Instance.CreateGameObjectWithSprite(animationAtlasPath, animationSpriteName);
        circle1.GetComponent<SpriteRenderer>().sortingOrder = GetSortingOrder() + 1;

        Material lakeEffectMaterial = Resources.Load<Material>("Materials/LakeEffectMaterial");
        circle1.GetComponent<SpriteTextureLoader>().SetCustomMaterial(lakeEffectMaterial);

        AnimatedSprite circle1AnimSprite = circle1.AddComponent<AnimatedSprite>();
        
        circle1AnimSprite.sdAnimAtlasPath = animationAtlasPath.Replace("_SUFFIX", "_sd");
        circle1AnimSprite.hdAnimAtlasPath = animationAtlasPath.Replace("_SUFFIX", "_hd");
        circle1AnimSprite.iPadhdAnimAtlasPath = animationAtlasPath.Replace("_SUFFIX", "_iPadhd");
        circle1AnimSprite.animAtlasPath = animationAtlasPath.Replace("SUFFIX", Utilities.Instance.TextureSuffix());
        circle1AnimSprite.ToggleState();

        circle1.name = "Circles1";

        animationAtlasPath = "Graphics/Park/Animations_SUFFIX/Animations_4";
        animationSpriteName = "Circles2_00";

        GameObject circle2 = Utilities.Instance.CreateGameObjectWithSprite(animationAtlasPath, animationSpriteName);
        circle2.GetComponent<SpriteRenderer>().sortingOrder = GetSortingOrder() + 1;

        circle2.GetComponent<SpriteTextureLoader>().SetCustomMaterial(lakeEffectMaterial);

        AnimatedSprite circle2AnimSprite = circle2.AddComponent<AnimatedSprite>();

        circle2AnimSprite.sdAnimAtlasPath = animationAtlasPath.Replace("_SUFFIX", "_sd");
        circle2AnimSprite.hdAnimAtlasPath = animationAtlasPath.Replace("_SUFFIX", "_hd");
        circle2AnimSprite.iPadhdAnimAtlasPath = animationAtlasPath.Replace("_SUFFIX", "_iPadhd");
        circle2AnimSprite.animAtlasPath = animationAtlasPath.Replace("SUFFIX", Utilities.Instance.TextureSuffix());
        circle2AnimSprite.ToggleState();

        circle2.name = "Circles2";

        circle1.transform.position = positionForSplashes;
        circle2.transform.position = positionForSplashes;

        if (circle1.gameObject.GetComponent<LightReceiver>() == null)
        {
            circle1.gameObject.AddComponent<LightReceiver>();
        }
        if (circle2.gameObject.GetComponent<LightReceiver>() == null)
        {
            circle2.gameObject.AddComponent<LightReceiver>();
        }
        circle1.gameObject.GetComponent<LightReceiver>().OnLightingChanged(new LightingEvent());
        circle2.gameObject.GetComponent<LightReceiver>().OnLightingChanged(new LightingEvent());

        this.StartCoroutine(RemoveGameObjectAfterDelay(circle1, 3.0f));
        this.StartCoroutine(RemoveGameObjectAfterDelay(circle2, 3.0f));

        lastSplash = Time.time;
    }
    
    /// <summary>
    /// Skipped on low-end devices. The ripple is drawn one order below the item, at the waterline.
    /// It is mirrored when the item moves right, and removed after 3 seconds.
    /// </summary>
    void RunDragRippleAnimations(float dir)
    {
        if (!ShouldRunAnimations())
            return;
        string animationAtlasPath = "Graphics/Park/Animations_SUFFIX/Animations_3";
        string animationSpriteName = "DragRipples1_00";
        
        GameObject ripple1 = Utilities.Instance.CreateGameObjectWithSprite(animationAtlasPath, animationSpriteName);
        ripple1.GetComponent<SpriteRenderer>().sortingOrder = GetSortingOrder() - 1;
        
        AnimatedSprite ripple1AnimSprite = ripple1.AddComponent<AnimatedSprite>();
        
        ripple1AnimSprite.sdAnimAtlasPath = animationAtlasPath.Replace("_SUFFIX", "_sd");
        ripple1AnimSprite.hdAnimAtlasPath = animationAtlasPath.Replace("_SUFFIX", "_hd");
        ripple1AnimSprite.iPadhdAnimAtlasPath = animationAtlasPath.Replace("_SUFFIX", "_iPadhd");
        ripple1AnimSprite.animAtlasPath = animationAtlasPath.Replace("SUFFIX", Utilities.Instance.TextureSuffix());
        ripple1AnimSprite.ToggleState();
        
        Material lakeEffectMaterial = Resources.Load<Material>("Materials/LakeEffectMaterial");
        ripple1.GetComponent<SpriteTextureLoader>().SetCustomMaterial(lakeEffectMaterial);
        
        ripple1.name = "Ripple1";
        
        ripple1.transform.position = this.GetWaterLine().transform.position;
        
        if (dir > 0.0f)
        {
            ripple1.transform.localScale = new Vector3(-1, 1, 1);
        }

        if (ripple1.GetComponent<LightReceiver>() == null)
        {
            ripple1.AddComponent<LightReceiver>();
        }
        ripple1.GetComponent<LightReceiver>().OnLightingChanged(new LightingEvent());

        this.StartCoroutine(RemoveGameObjectAfterDelay(ripple1, 3.0f));
    }

    public void AddToWater(bool shouldAdd, float startPositionY, float positionY)
    {
        AddToWater(shouldAdd, startPositionY, positionY, false);
    }

    public void AddToWater(bool shouldAdd, float startPositionY, float positionY, bool enteringScene)
    {
        // Only this method writes isInTheWater. Passing false takes the item out of the water in
        // the else branch.
        isInTheWater = shouldAdd;

        if (isInTheWater)
        {
            this.yPositionForSortingInLake = positionY;

            float intensity = startPositionY - positionY;	// the further up the intensity, the faster the water flows
            Vector3 positionForSplashes = GetPositionForSplashes();
            // A normal entry splashes. An entry with the scene only creates a quiet waterline.
            if (!enteringScene)
                SetupSplashAnimations(positionForSplashes);
            else
                SetupWaterLineWithSpriteName("Character_WaterLine_00");
            // The waterline is detached before sizing, so its width and position are computed in
            // world space.
            if (waterLine != null)
                waterLine.transform.parent = null;
            UpdateWaterLineScaleAndPosition();

            if (waterLine != null && !enteringScene)
            {
                String backgroundEffectName = "LakeSplashParticles";
                // A fall of more than 4 units picks the big splash; a drop from y 6 to y 1 has an
                // intensity of 5. Sinking items and characters get the heavy drop sound.
                if (intensity > 4.0f)
                    backgroundEffectName = "LakeSplashBigParticles";

                String dropSound = "HeavyObjectDropSplash";
                if (!ItemShouldSink() && !(this is DraggableCharacter))
                {
                    dropSound = "LightObjectDropSplash";
                }
                
                AudioManager.Play(AudioParams.Create(dropSound,null,1f,false,0f,1f,60f,
                    3f,0,0,113));

                ParticleSystem ps = ParticleManager.addEffect(waterLine.gameObject, backgroundEffectName, new Vector2(0, -0.15f), 0);
                StartCoroutine(CleanupParticlesAfterDelay(ps, 2));
            }

            if (GetComponent<ToggleRadio>())
                GetComponent<ToggleRadio>().AddUnderWaterEffect();

            // A sinking drink container that has no servings left is refilled.
            if (ItemShouldSink() && 
                GetComponent<DrinkContainerSurface>() != null && 
                GetComponent<DrinkContainerSurface>().numberOfDrinkServings == 0)
            {
                GetComponent<DrinkContainerSurface>().RefillDrinkItem(new Color(0.4f, 0.84f, 0.8f, 0.8f));
            }

            // The lake materials must exist before the forced level update, because that update
            // writes "_WaterLevel" into them.
            AddWaterMaterial();
            UpdateWaterLevel(true);

            SwitchToDraggingState(new DraggingStateInWater());

            if(waterLine != null && waterLine.GetComponent<LightReceiver>() != null)
            {
                waterLine.GetComponent<LightReceiver>().OnLightingChanged(new LightingEvent());
            }

            if (ItemShouldSink())
            {
                isOnBottomOfLake = true;
            }
        }
        else
        {
            isOnBottomOfLake = false;

            ResetMaterial();

            if (itemTransform.GetComponent<ToggleRadio>())
                itemTransform.GetComponent<ToggleRadio>().RemoveUnderWaterEffect();
        }
    }

    public override void SetOrderInLayer(int order)
    {
        base.SetOrderInLayer(order);

        if (waterLine != null)
        {
            waterLine.GetComponent<SpriteRenderer>().sortingOrder = order + 1;
        }
    }

    public GameObject GetWaterLine()
    {
        return waterLine;
    }
    
    /// <summary>
    /// Floating items stay in the in-water state only while both waterline ends and both bottom
    /// corners overlap a LakeSurface. Sinking items test one point 0.2 below their bottom against
    /// the "BottomArea" collider. Any miss switches back to the general state.
    /// </summary>
    public void CheckIfStillInWater()
    {
        // do we even have a waterline?
        if (this.GetWaterLine() == null)
            return;

        bool pointsAllInWater = true;
        UnityEngine.Vector2 itemSize = this.gameObject.GetComponent<BoxCollider2D>().size;
        float width = itemSize.x;
        float height = itemSize.y;
        UnityEngine.Vector2 lineTransform = this.GetWaterLine().transform.position;
        Vector3 leftPos = new Vector3(lineTransform.x - (width * 0.5f), lineTransform.y, 0f);
        Vector3 rightPos = new Vector3(lineTransform.x + (width * 0.5f), lineTransform.y, 0f);
        Vector3 footPos = new Vector3(transform.position.x - width * 0.5f, transform.position.y + Center().y
            - ItemSize().y * 0.5f, 0f);
        Vector3 headPos = new Vector3(transform.position.x + width * 0.5f, transform.position.y + Center().y
            - ItemSize().y * 0.5f, 0f);
        if (ItemShouldSink())
        {
            lineTransform = transform.position;
            Vector3 centerPos = new Vector3(lineTransform.x, lineTransform.y - height * 0.5f - 0.2f, 0f);
            if (!PointIsInWater(centerPos, ItemShouldSink()))
                pointsAllInWater = false;
        }
        else
        {
            if (!PointIsInWater(leftPos, ItemShouldSink()))
                pointsAllInWater = false;
            if (!PointIsInWater(rightPos, ItemShouldSink()))
                pointsAllInWater = false;
            if (!PointIsInWater(footPos, ItemShouldSink()))
                pointsAllInWater = false;
            if (!PointIsInWater(headPos, ItemShouldSink()))
                pointsAllInWater = false;
        }
        if (!pointsAllInWater)
        {
            SwitchToDraggingState(new DraggingStateGeneral());
        }
    }

    private bool PointIsInWater(Vector3 pos, bool underWater)
    {
        // The zero-direction raycast returns the colliders overlapping the point. The name test is
        // used only for sinking items.
        RaycastHit2D[] hits = Physics2D.RaycastAll(pos, new Vector2(0.0f, 0.0f));
        bool foundLake = false;
        foreach (RaycastHit2D hit in hits)
        {
            if (((!underWater) && (hit.collider.gameObject.GetComponent<LakeSurface>() != null)) ||
                ((underWater) && (hit.collider.gameObject.name.Equals("BottomArea"))))
            {
                foundLake = true;
                break;
            }

        }
        return foundLake;
    }

    public void SortItemsOnLake()
    {
        if (transform.parent != null && transform.parent.gameObject.GetComponent<LakeSurface>() != null)
            transform.parent.gameObject.GetComponent<LakeSurface>().SortItems();
    }

    public void StartFloatingAnimation()
    {
        // Skipped on low-end devices. Sinking items never float.
        if (!ShouldRunAnimations())
            return;
        if (!ItemShouldSink())
        {
            animationController.RunFloatAnimation(this);
        }
    }
    public IEnumerator StartFloatingAnimationAfterDelay()
    {
        // A random delay between 0.1 and 0.6 seconds staggers the start of floating.
        float secondsDelay = UnityEngine.Random.Range(0.1f, 0.6f);

        yield return new WaitForSeconds(secondsDelay);

        this.StartFloatingAnimation();
    }

    /// <summary>
    /// While the item is dragged in water, this sets the drag sound's volume, tilts the item
    /// against its direction of motion, spawns ripples, and keeps the waterline level, at the water
    /// height and facing the direction of motion.
    /// </summary>
    public void RotateWhileDraggedInWater(Vector3 delta)
    {
        if (waterDrag && waterDrag.source)
        {
            // The volume is the absolute speed divided by 10, capped at 1, so a speed of 3 gives
            // 0.3.
            waterDrag.source.volume = Mathf.Min(Mathf.Abs(draggingSpeed) / 10, 1);
        }
        
        float maxRotation = 15f;
        // Moving left tilts to 15 degrees. Moving right tilts to 345, which is 15 degrees the
        // other way. No horizontal movement resets the tilt.
        if (delta.x < 0)
        {
            this.RotateToAngle(maxRotation);
        }
        else if (delta.x > 0)
        {
            this.RotateToAngle(360.0f - maxRotation);
        }
        else
        {
            ResetRotation(false);
        }

        if (!ItemShouldSink())
        {
            // Ripples and drag particles need a move of more than 0.3 on either axis, and more
            // than 0.07 seconds since the last splash.
            if (Mathf.Abs(delta.x) > 0.3f || Mathf.Abs(delta.y) > 0.3f)
            {
                if (Time.time - lastSplash > 0.07f)
                {
                    RunDragRippleAnimations(delta.x);

                    String backgroundEffectName = "LakeSplashParticles_Drag_toRight";
                    if (delta.x < 0)
                        backgroundEffectName = "LakeSplashParticles_Drag_toLeft";

                    ParticleSystem ps = ParticleManager.addEffect(this.GetWaterLine().gameObject, backgroundEffectName, new Vector2(0, -0.15f), 0);
                    StartCoroutine(CleanupParticlesAfterDelay(ps, 2f));
                    lastSplash = Time.time;
                }
            }
        }

        if (waterLine != null)
        {
            waterLine.transform.localScale = new Vector3(
            Mathf.Abs(this.waterLine.transform.localScale.x),
            this.waterLine.transform.localScale.y, 1);
        }
        
        // Above a speed of 0.1, the drag waterline is used and mirrored to face the motion; at
        // lower speeds the still waterline is used. Low-end devices always get the still one.
        if (Mathf.Abs(draggingSpeed) > 0.1f && ShouldRunAnimations())   // Show new sprite when item starts moving
        {
            SetupWaterLineWithSpriteName("Character_WaterLine_Drag_00");
            
            if (draggingSpeed > 0)
            {
                if (waterLine != null)
                {
                    waterLine.transform.localScale = new Vector3(
                                                                Mathf.Abs(this.waterLine.transform.localScale.x) * -1,
                                                                waterLine.transform.localScale.y, 1);
                }
            }
            else
            {
                if (waterLine != null)
                {
                    waterLine.transform.localScale = new Vector3(
                                                                Mathf.Abs(this.waterLine.transform.localScale.x),
                                                                waterLine.transform.localScale.y, 1);
                }
            }
        }
        else
        {
            SetupWaterLineWithSpriteName("Character_WaterLine_00"); // Delete splash after a move interval
        }

        if (waterLine != null)
        {
            waterLine.transform.eulerAngles = Vector3.zero;

            Vector3 waterPosition = new Vector3(waterLine.transform.position.x, GetYPositionForWaterLine(), 0.0f);
            waterLine.transform.position = waterPosition;
        }
    }

    /// <summary>
    /// Targets angle 0 for Update to ease toward. With force the item is set to 0 at once. The
    /// waterline returns to its still sprite in either case.
    /// </summary>
    public void ResetRotation(bool force)
    {
        this.RotateToAngle(0);

        if (force)
            transform.localEulerAngles = Vector3.zero;

        this.SetupWaterLineWithSpriteName("Character_WaterLine_00");
    }

    /// <summary>
    /// Moves the water level to match y and resizes the waterline only when the level actually
    /// changed.
    /// </summary>
    public void SetCurrentWaterLevelBasedOnPos(float posY)
    {
        float oldWaterLevel = currentWaterLevel;
        currentWaterLevel = WaterLevelPosBasedOnPos(posY);

        if (oldWaterLevel != currentWaterLevel)
        {
            UpdateWaterLineScaleAndPosition();
        }
    }

    /// <summary>
    /// The level sits 30% of the item's height below posY, shifted by the center offset. With posY
    /// 2, height 4 and center y 0.5 this gives 2 - 1.2 + 0.5 = 1.3.
    /// </summary>
    public virtual float WaterLevelPosBasedOnPos(float posY)
    {
        float waterLevel = posY;
        waterLevel -= ItemSize().y * 0.3f;
        waterLevel += Center().y;

        return waterLevel;
    }
    /// <summary>
    /// Sets the level directly, skipping the derivation from the item's position, and resizes the
    /// waterline when it changed.
    /// </summary>
    public void ForceCurrentWaterLevel(float posY)
    {
        float oldWaterLevel = currentWaterLevel;
        currentWaterLevel = posY;

        if (oldWaterLevel != currentWaterLevel)
        {
            UpdateWaterLineScaleAndPosition();
        }
    }

    public void UpdateWaterLineScaleAndPosition()
    {
        this.UpdateWaterLineScaleAndPosition(null, null, Vector3.zero);
    }
    /// <summary>
    /// Sizes and places the waterline for the item and its draggable children. ignoreItem is left
    /// out of the measurement, and futureItem is measured at positionForFutureItem.
    /// </summary>
    public void UpdateWaterLineScaleAndPosition(DraggableItem ignoreItem, 
                                                DraggableItem futureItem, 
                                                Vector3 positionForFutureItem)
    {
        if (waterLine == null)
            return;
        bool wasPaused = false;
        
        Vector3 positionBeforeFloating = Vector3.zero;
        
        // Any float animation is stopped and the item is put back at its resting point before
        // measuring, so the bobbing offset does not shift the result. The float is restarted
        // afterwards if it was running.
        if (animationController != null)
        {
            positionBeforeFloating = transform.position;
            wasPaused = animationController.IsRunningFloatAnim();
            if (wasPaused)
            {
                positionBeforeFloating = animationController.GetPositionBeforeFloating();
            }
            animationController.CancelFloatAnim();
            transform.position = positionBeforeFloating;
        }
        
        Vector2 scaleNXPos = GetWaterLineScaleAndXPos(ignoreItem, futureItem, positionForFutureItem);
        // Only the x scale changes. y and z are set to 1.
        waterLine.transform.localScale = new Vector3(scaleNXPos.x, 1, 1);
        float xPos = scaleNXPos.y;
        
        Debug.DrawLine(new Vector3(xPos, currentWaterLevel + 1, 0), new Vector3(xPos, currentWaterLevel - 1, 0), Color.red);
        Debug.DrawLine(new Vector3(xPos - 0.5f, currentWaterLevel, 0), new Vector3(xPos + 0.5f, currentWaterLevel, 0), Color.green);
        
        Vector3 newPos = new Vector3(xPos, this.GetYPositionForWaterLine(), 0f);
        waterLine.transform.position = newPos;
        
        if (wasPaused && animationController != null && ShouldRunAnimations())
        {
            animationController.RunFloatAnimation(this);
        }
    }

    float GetYPositionForWaterLine()
    {
        return currentWaterLevel + 0.18f;
    }

    // x: new scale value, y: new position value
    Vector2 GetWaterLineScaleAndXPos(DraggableItem ignoreItem, 
                                     DraggableItem futureItem, 
                                     Vector3 positionForFutureItem)
    {
        // Starts from this item's collider width, then widens the span for every draggable child,
        // including this item itself as GetComponentsInChildren returns it, using each one's
        // ItemSize.
        float widthLeft = this.transform.position.x - this.GetComponent<BoxCollider2D>().size.x * 0.5f;
        float widthRight = this.transform.position.x + this.GetComponent<BoxCollider2D>().size.x * 0.5f;
        foreach (DraggableItem item in GetComponentsInChildren<DraggableItem>())
        {
            if (item == ignoreItem)
                continue;
            Vector3 itemPos = item.transform.position;
            if (item == futureItem)
                itemPos = positionForFutureItem; // item has not been moved yet
            float itemLeft = itemPos.x - item.ItemSize().x * 0.5f;
            float itemRight = itemPos.x + item.ItemSize().x * 0.5f;
            if (itemLeft < widthLeft)
                widthLeft = itemLeft;
            if (itemRight > widthRight)
                widthRight = itemRight;
        }

        float itemDeltaLeft = this.transform.position.x - widthLeft;
        float itemDeltaRight = widthRight - this.transform.position.x;

        // in case object to the side is out of bounds for x pos, set out of item bounds
        float totalWidth = itemDeltaLeft + itemDeltaRight;
        // The span is trimmed or padded evenly on both sides to between 0.8 and 3 waterline
        // widths, that is, between 2.112 and 7.92. An item at x 0 with width 1 is padded to 2.112,
        // which gives scale 0.8 and center 0. A span from -0.5 to 9 is trimmed by 0.79 per side,
        // which gives scale 3 and center 4.25.
        float maxWidth = waterLineWidth * 3;
        float minWidth = waterLineWidth * 0.8f;
        if (totalWidth > maxWidth) 
        {
            itemDeltaLeft -= (totalWidth - maxWidth) * 0.5f;
            itemDeltaRight -=(totalWidth - maxWidth) * 0.5f;
            totalWidth = itemDeltaLeft + itemDeltaRight;
        } 
        else if (totalWidth < minWidth) 
        {
            itemDeltaLeft += (minWidth - totalWidth) * 0.5f;
            itemDeltaRight +=(minWidth - totalWidth) * 0.5f;
            totalWidth = itemDeltaLeft + itemDeltaRight;
        }
        float newScale = totalWidth / waterLineWidth;
        float newXPos = this.transform.position.x - itemDeltaLeft + totalWidth * 0.5f;
        return new Vector2(newScale, newXPos);
    }

    /// <summary>
    /// The splash point is the center of the current waterline span, at the waterline's height.
    /// </summary>
    Vector3 GetPositionForSplashes()
    {
        Vector2 scaleNXPos = GetWaterLineScaleAndXPos(null, null, Vector3.zero);
        float xPos = scaleNXPos.y;
        
        Debug.DrawLine(new Vector3(xPos, currentWaterLevel + 1, 0), new Vector3(xPos, currentWaterLevel - 1, 0), Color.red);
        
        Vector3 splashPos = new Vector3(xPos, this.GetYPositionForWaterLine(), 0f);

        return splashPos;
    }

    IEnumerator CleanupParticlesAfterDelay(ParticleSystem system, float delay)
    {
        yield return new WaitForSeconds(delay);

        // Unity's null check also matches a particle system that has already been destroyed, so a
        // system removed during the delay is skipped.
        if (system == null)
            yield break;

        system.Stop();
        Destroy(system.gameObject);
    }

    public void StopDraggingInWaterSound()
    {        
        if (waterDrag && waterDrag.source)
        {
            AudioManager.FadeClipToVolume(waterDrag, 0, 0.8f, true);
        }
    }

    public void playRemovedFromWaterSound(){
        AudioManager.Play(AudioParams.Create("ObjectRemovedFromPond_2", null, 1, false, 0f, 1f, 60, 3, 0, 0, 113));
    }

    public bool IsInTheWater()
    {
        return isInTheWater;
    }

    public void UpdateWaterLineRotation()
    {
        if (waterLine != null)
            waterLine.transform.eulerAngles = Vector3.zero;
    }

    /// <summary>
    /// Without shouldSink the item floats. A sinking item that is neither a container nor a
    /// stackable sinks outright. A container or stackable sinks only when nothing on it is another
    /// container, another stackable or an animal.
    /// </summary>
    public virtual bool ItemShouldSink()
    {
        if (!shouldSink)
            return false;

        // Check items that are parented to a container
        if (gameObject.GetComponent<ContainerSurface>() == null &&
           gameObject.GetComponent<StackableSurface>() == null)
        {
            return shouldSink;
        }

        bool hasItemsStickingToTheWaterSurface = false;
        foreach (GeneralItem item in gameObject.GetComponent<Surface>().ItemsOnSurface)
        {
            if (item.gameObject.GetComponent<StackableSurface>() != null ||
                item.gameObject.GetComponent<ContainerSurface>() != null ||
                item.gameObject.GetComponent<DraggableAnimal>() != null)
            {
                hasItemsStickingToTheWaterSurface = true;
            }
        }

        return !hasItemsStickingToTheWaterSurface;
    }

    public float GetYPositionForSortingInLake()
    {
        return this.yPositionForSortingInLake;
    }

    public void UpdateYPositionForSortingInLake()
    {
        this.yPositionForSortingInLake = this.transform.position.y;
    }

    public override void UpdateSortingLayer(float itemPosition)
    {
        // Sorting is based on the item's bottom edge at its current rotation. A floating item with
        // a visible waterline sorts by the water level instead.
        Bounds b = this.BoundsForRotation(this.transform.eulerAngles.z);
        float pos = itemPosition - b.extents.y + this.Center().y;      // calc the pos based on container Y position

        // check items that are parented to a container
        if (this.isInTheWater && !ItemShouldSink() && this.GetWaterLine() != null && this.GetWaterLine().GetComponent<SpriteRenderer>() != null)
        {
            pos = this.currentWaterLevel;
        }

        Vector3 itemPos = new Vector3(transform.position.x, pos, (this.transform.position.z));
        int itemOrder = Utilities.Instance.LayerOrderForPosition(itemPos);

        this.SetOrderInLayer(itemOrder);

    }

    public bool ItemIsOnBottomOfLake()
    {
        return isOnBottomOfLake;
    }
    /// <summary>
    /// Low-end devices skip the optional float, ripple and drag-waterline effects.
    /// </summary>
    private bool ShouldRunAnimations()
    {
        return !Utilities.Instance.IsLowEndDevice();
    }
}
