/*
 * Checks character behaviour in a fresh room built by DragTests.BuildRoom with
 * CharacterScene.Build: holding items in hands, stacking hats on the head, eating, sitting on
 * chairs, sofas and beds, and swinging limbs. The tests act either through touches replayed frame
 * by frame (DragTests.Drag, DragCharacter) or by placing an item directly and asking
 * SurfaceManager which surface lies below it. Each test ends by checking Host.LastException, so an
 * exception thrown inside any frame fails the test even when every other assertion holds.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class CharacterTests {
    /// <summary>The room with the characters' part, seen from its left end where that part stands.</summary>
    static Character BuildRoom() {
        DragTests.BuildRoom(CharacterScene.Build);
        // Every touch position below comes from WorldToScreenPoint, so this camera position must
        // be set before any drag and kept as it is.
        Camera.main.transform.position = new Vector3(-10.24f, 0, -10f);
        return DragTests.Find<Character>("Bo");
    }

    static Transform Part(string name) {
        return GameObject.Find(name).transform;
    }

    /// <summary>
    /// As DragTests.Drag (the item's pivot ends at target), with the finger put on the character's
    /// body, a unit above its feet.
    /// </summary>
    internal static void DragCharacter(DraggableCharacter character, Vector3 target) {
        Vector2 start = Camera.main.WorldToScreenPoint(character.transform.TransformPoint(Vector3.up));
        // The end point is the target's screen point moved 1 px right and dragOffset down, the
        // same shift DragTests.Drag uses, so the pivot rather than the finger ends at target.
        Vector2 end = (Vector2)Camera.main.WorldToScreenPoint(target) - new Vector2(-1, character.dragOffset);
        // Four samples: Began at start, a one-pixel nudge, the midpoint, then Ended at end.
        Vector2[] points = { start, start + Vector2.right, (start + end) * 0.5f, end };
        for (int i = 0; i < points.Length; i++) {
            // The phase depends on the index: 0 gives Began, the last (3) gives Ended, and 1 and 2
            // give Moved.
            TouchPhase phase = i == 0 ? TouchPhase.Began : i == points.Length - 1 ? TouchPhase.Ended : TouchPhase.Moved;
            Host.SetTouches(new Touch { fingerId = 0, phase = phase, position = points[i] });
            Host.RunFrame();
        }
        // Clears the touch list and runs one second before the caller's assertions read the result
        // of the drop.
        Host.SetTouches();
        Host.RunFor(1f);
    }

    static Surface SurfaceBelow(DraggableItem item, Vector3 position) {
        // The item is moved directly with no drag, and one frame is run so the query sees it at
        // its new position.
        item.transform.position = position;
        Host.RunFrame();
        return SurfaceManager.Instance.SurfaceBelowItem(item);
    }

    [Fact]
    public void ItemLetGoOverAFreeHandIsHeldInIt() {
        Character bo = BuildRoom();
        DraggableItem banana = DragTests.Find<DraggableItem>("Banana");
        Transform hand = Part("Character_Bo_RightHand");

        DragTests.Drag(banana, hand.position);

        Assert.Equal(banana.gameObject, bo.ItemInRightHand);
        Assert.Equal(hand, banana.transform.parent);
        // A held item must draw in front of the character's head sprite.
        Assert.True(banana.GetSortingOrder() > Part("Character_Bo_Head").GetComponent<SpriteRenderer>().sortingOrder);
        Assert.Null(Host.LastException);
    }

    [Fact]
    public void HandsRefuseFullHandsSleepersThemselvesAndABabyForABaby() {
        Character bo = BuildRoom();
        DraggableItem banana = DragTests.Find<DraggableItem>("Banana");
        DraggableItem hat = DragTests.Find<DraggableItem>("Chef_Hat");
        CharacterHandSurface left = Part("Character_Bo_LeftHand").GetComponent<CharacterHandSurface>();
        CharacterHandSurface right = Part("Character_Bo_RightHand").GetComponent<CharacterHandSurface>();
        // A free hand of an awake character accepts an item held over it.
        Assert.Equal(right, SurfaceBelow(banana, right.transform.position));

        // Fills the right hand directly, with no drag, so the next query meets a full hand.
        right.AddToSurface(banana, right.transform.position.y);
        Assert.NotEqual<Surface>(right, SurfaceBelow(hat, right.transform.position));
        Assert.Equal(left, SurfaceBelow(hat, left.transform.position));
        // The left hand is still free, but a sleeping character's hands refuse items.
        bo.isSleeping = true;
        Assert.NotEqual<Surface>(left, SurfaceBelow(hat, left.transform.position));
        // Wakes Bo again so the baby checks below depend only on the baby rules.
        bo.isSleeping = false;

        DraggableBaby baby = DragTests.Find<DraggableBaby>("Baby");
        Assert.Equal(left, SurfaceBelow(baby, left.transform.position));
        Assert.False(SurfaceBelow(baby, new Vector3(-8f, -5f, 0)) is CharacterHandSurface);
        // A second baby, Bebis, is made so the same baby can be tested over another baby's hand,
        // which must refuse it.
        DraggableBaby bebis = CharacterScene.MakeCharacter<DraggableBaby>("Bebis", ParkScene.Floor, -15f, -6f, 0.55f);
        Assert.NotEqual<Surface>(Part("Character_Bebis_LeftHand").GetComponent<Surface>(),
            SurfaceBelow(baby, Part("Character_Bebis_LeftHand").position));
        Assert.Null(Host.LastException);
    }

    [Fact]
    public void HatsGoOnTheTopHatAndNotOnASleepingHead() {
        Character bo = BuildRoom();
        DraggableItem chef = DragTests.Find<DraggableItem>("Chef_Hat");
        DraggableItem party = DragTests.Find<DraggableItem>("Party_Hat_1");
        // The drop point is 0.3 above the head's pivot.
        Vector3 onHead = Part("Character_Bo_Head").position + new Vector3(0, 0.3f, 0);

        DragTests.Drag(chef, onHead);
        Assert.Equal(Part("Character_Bo_Head"), chef.transform.parent);
        Assert.Equal(bo, chef.GetComponent<HatSurface>().AttachedToCharacter());
        // Once the chef hat is on, the party hat held at the same point targets the chef hat's
        // HatSurface instead of the head.
        Assert.Equal(chef.GetComponent<HatSurface>(), SurfaceBelow(party, onHead));

        DragTests.Drag(party, onHead);
        Assert.Equal(chef.transform, party.transform.parent);
        Assert.Equal(bo, party.GetComponent<HatSurface>().AttachedToCharacter());
        // The party hat, stacked last, becomes the character's top hat surface.
        Assert.Equal(party.GetComponent<HatSurface>(), bo.TopHatSurface());

        // Dragging the party hat off to the floor detaches it from Bo.
        DragTests.Drag(party, new Vector3(-15f, -6f, 0));
        Assert.Null(party.GetComponent<HatSurface>().AttachedToCharacter());
        bo.isSleeping = true;
        // With Bo asleep, a point even 0.6 higher still finds neither a hat nor the head.
        Surface below = SurfaceBelow(party, onHead + new Vector3(0, 0.6f, 0));
        Assert.False(below is HatSurface || below is CharacterHeadSurface);
        Assert.Null(Host.LastException);
    }

    [Fact]
    public void OnlyEdibleItemsAreEatenAndTheEatenAreNoLongerInTheScene() {
        // LoadPark is used instead of BuildRoom because the assertion on TravelObjectsHandler
        // looks up the park's unique ids such as "Park_Banana".
        TravelTests.LoadPark(CharacterScene.Build);
        Camera.main.transform.position = new Vector3(-10.24f, 0, -10f);
        DraggableItem banana = DragTests.Find<DraggableItem>("Banana");
        DraggableItem ball = ParkScene.MakeItem<DraggableItem>("Ball", ParkScene.Floor, -18f, -6f, 0.5f, 0.5f);
        Vector3 mouth = Part("Character_Bo_Head").position;

        // The ball goes first; being inedible, it must end back on the floor while the banana is
        // eaten.
        DragTests.Drag(ball, mouth);
        DragTests.Drag(banana, mouth);

        // Unity's overloaded == reports a destroyed object as null, which Assert.Null on the plain
        // reference would not.
        Assert.True(banana == null);
        Assert.Equal(ParkScene.Floor, ball.transform.parent);
        Assert.DoesNotContain(TravelObjectsHandler.Instance.AllDraggableObjectsInScene, data => data.uniqueID == "Park_Banana");
        Assert.Null(Host.LastException);
    }

    [Fact]
    public void ChairsTakeOneSofasManyAndBedsOneSleeper() {
        Character bo = BuildRoom();
        DraggableBaby baby = DragTests.Find<DraggableBaby>("Baby");
        ChairSurface chair = DragTests.Find<ChairSurface>("Chair");
        SofaSurface sofa = DragTests.Find<SofaSurface>("Sofa");
        BedSurface bed = DragTests.Find<BedSurface>("Bed");
        // A point over the chair, used for Bo and then for the baby.
        Vector3 onChair = new Vector3(-19.3f, -6f, 0);

        DragCharacter(bo.draggableCharacter, onChair);
        Assert.Equal(chair.transform, bo.transform.parent);
        Assert.True(chair.taken && bo.isSittingDown);
        // Bo's body sprite bottom must sit at the chair's bottom edge plus CharacterOffsetY, to 2
        // decimals.
        Assert.Equal(chair.BottomEdge() + chair.CharacterOffsetY, Part("Character_Bo_Body").GetComponent<SpriteRenderer>().bounds.min.y, 2);
        // A taken chair refuses a second sitter.
        Assert.NotEqual<Surface>(chair, SurfaceBelow(baby, onChair));

        // Moving Bo to the sofa frees the chair; the baby then joins him, and the sofa lists both
        // in drop order.
        DragCharacter(bo.draggableCharacter, new Vector3(-17f, -6.2f, 0));
        DragCharacter(baby, new Vector3(-15.5f, -6.2f, 0));
        Assert.False(chair.taken);
        Assert.Equal(new GeneralItem[] { bo.draggableCharacter, baby }, sofa.ItemsOnSurface.Cast<GeneralItem>());
        // A sofa keeps the sitter at the x where it was let go.
        Assert.Equal(-17f, bo.transform.position.x, 2);

        // On the bed Bo lies down rotated 90 degrees, sleeps and no longer counts as sitting.
        DragCharacter(bo.draggableCharacter, new Vector3(-11f, -6.3f, 0));
        Assert.True(bed.taken && bo.isSleeping && !bo.isSittingDown);
        Assert.Equal(90f, bo.transform.eulerAngles.z, 1);
        Assert.NotEqual<Surface>(bed, SurfaceBelow(baby, new Vector3(-12f, -6.3f, 0)));

        // Dragging Bo off the bed frees it and wakes him.
        DragCharacter(bo.draggableCharacter, new Vector3(-8f, -5f, 0));
        Assert.False(bed.taken || bo.isSleeping);
        Assert.Null(Host.LastException);
    }

    [Fact]
    public void LimbsSwingWithinTheirLimitsAndArmsReachForHoveringItems() {
        Character bo = BuildRoom();
        Transform arm = Part("Character_Bo_RightArm");
        // The target hovers 10 units above the arm and 1 unit to its right.
        GameObject above = ParkScene.Make("Above", null, arm.position.x + 1f, arm.position.y + 10f);

        bo.ItemIsHoveringAboveRightHand(above);
        Host.RunFor(2f);
        // After reaching for two seconds the arm stops at 60 degrees, compared to 0 decimals.
        Assert.Equal(60f, arm.localEulerAngles.z, 0);

        bo.ItemStoppedHoveringAboveRightHand();
        // Moving Bo 1 unit right on each of 60 frames swings the arm the other way;
        // localEulerAngles reports -60 as 300.
        for (int i = 0; i < 60; i++) {
            bo.transform.position += new Vector3(1f, 0, 0);
            Host.RunFrame();
        }
        Assert.Equal(300f, arm.localEulerAngles.z, 0);
        Host.RunFor(2f);
        // DeltaAngle maps the angle into -180 to 180, so an arm back at rest reads 0 whether Unity
        // reports 0 or 360.
        Assert.Equal(0f, Mathf.DeltaAngle(0, arm.localEulerAngles.z), 0);
        Assert.Null(Host.LastException);
    }
}
