/*
 * Holds helpers that the other test classes also use, and tests of dropping and placing items.
 * BuildRoom resets the host, builds a park room with one part added and runs half a second; Find
 * looks a component up by object name; Drag replays a one-finger touch drag, one frame per touch
 * sample. The tests cover dropping onto a shelf, the trash can or empty space, how SurfaceManager
 * chooses or refuses the surface below an item, and how surfaces order and sort their items. Since
 * other classes reuse BuildRoom, Find and Drag, any change to their steps or timings affects those
 * tests too.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class DragTests {
    /// <summary>The room with the drag part, sorted (surfaces sort 0.2 s after Start).</summary>
    internal static void BuildRoom(System.Action<Transform> part) {
        // Resets the host first so no objects or state carry over from an earlier test.
        Host.Reset();
        Transform room = ParkScene.BuildRoom();
        // The part adds its objects between BuildRoom and FinishRoom, so they exist before the
        // room is finished.
        part(room);
        ParkScene.FinishRoom();
        // Half a second is longer than the 0.2 s sorting delay, so every surface has sorted before
        // a test starts.
        Host.RunFor(0.5f);
    }

    internal static T Find<T>(string name) where T : Component {
        // GameObject.Find returns null when no active object has that name, and calling
        // GetComponent on that null throws, so names used here must exist and be unique.
        return GameObject.Find(name).GetComponent<T>();
    }

    static void Touch(TouchPhase phase, Vector2 screen) {
        // Always finger 0, followed by exactly one frame so the game handles each phase
        // separately.
        Host.SetTouches(new Touch { fingerId = 0, phase = phase, position = screen });
        Host.RunFrame();
    }

    /// <summary>
    /// Touches the item, nudges the finger (the first move only ends the lift above the finger),
    /// moves so that the item's pivot is at target, and lets go.
    /// </summary>
    internal static void Drag(DraggableItem item, Vector3 target) {
        Vector2 start = Camera.main.WorldToScreenPoint(item.transform.position);
        Touch(TouchPhase.Began, start);
        Touch(TouchPhase.Moved, start + new Vector2(1, 0));
        // The end point is the target's screen point moved 1 px right and dragOffset down, so the
        // pivot ends at target.
        Vector2 end = (Vector2)Camera.main.WorldToScreenPoint(target) - new Vector2(-1, item.dragOffset);
        // Four moves from the nudged point at fractions 0.25, 0.5, 0.75 and 1, so the last move
        // already reaches end and the release does not jump.
        for (int i = 1; i <= 4; i++) {
            Touch(TouchPhase.Moved, Vector2.Lerp(start + new Vector2(1, 0), end, i / 4f));
        }
        Touch(TouchPhase.Ended, end);
        // Clears the touch list, then runs one second before the caller asserts.
        Host.SetTouches();
        Host.RunFor(1f);
    }

    [Fact]
    public void ItemDraggedFromTheFloorOverTheShelfRestsOnIt() {
        BuildRoom(DragScene.Build);
        DraggableItem cup = Find<DraggableItem>("Cup");
        ShelfSurface shelf = Find<ShelfSurface>("Shelf");

        Drag(cup, new Vector3(-7.3f, -4.4f, 0));

        Assert.Equal(shelf.transform, cup.transform.parent);
        // The cup's bottom must rest on the shelf's bottom edge, to 3 decimals.
        Assert.Equal(shelf.BottomEdge(), cup.GetBottomPos(), 3);
        // The cup must draw in front of every item lying on the floor.
        foreach (GeneralItem onFloor in ParkScene.Floor.GetComponent<Surface>().ItemsOnSurface) {
            Assert.True(cup.GetSortingOrder() > onFloor.GetSortingOrder());
        }
        Assert.Null(Host.LastException);
    }

    [Fact]
    public void ItemLetGoWithNoSurfaceBelowStaysWhereItWasLetGo() {
        BuildRoom(room => {
            DragScene.Build(room);
            // Renaming the floor and destroying its collider leaves nothing below the drop point
            // to catch the cup.
            ParkScene.Floor.name = "Floor";
            Object.Destroy(ParkScene.Floor.GetComponent<BoxCollider2D>());
        });
        DraggableItem cup = Find<DraggableItem>("Cup");

        Drag(cup, new Vector3(5f, 3f, 0));

        Assert.Null(Host.LastException);
        // With no surface found, the cup stays at the drop point, to 1 decimal.
        Assert.Equal(5f, cup.transform.position.x, 1);
        Assert.Equal(3f, cup.transform.position.y, 1);
    }

    static Surface SurfaceBelow(DraggableItem item, float x, float y) {
        item.transform.position = new Vector3(x, y, 0);
        Host.RunFrame();
        return SurfaceManager.Instance.SurfaceBelowItem(item);
    }

    [Fact]
    public void SurfaceBelowItemPicksTheFrontSurfaceAndRefusesInvalidOnes() {
        BuildRoom(DragScene.Build);
        DraggableItem cup = Find<DraggableItem>("Cup");
        Surface floor = ParkScene.Floor.GetComponent<Surface>();
        // At the same x, a point at -4.5 finds the shelf and a lower one at -5.3 finds the floor.
        Assert.Equal("Shelf", SurfaceBelow(cup, -7.3f, -4.5f).name);
        Assert.Equal(floor, SurfaceBelow(cup, -7.3f, -5.3f));
        Assert.Equal("Box", SurfaceBelow(cup, -0.8f, -4.6f).name);

        ContainerSurface box = Find<ContainerSurface>("Box");
        // After ten fillers are added, the box no longer accepts the cup at the same point.
        for (int i = 0; i < 10; i++) {
            box.AddToSurface(ParkScene.MakeItem<DraggableItem>("Filler" + i, box.transform, -0.8f, -5.5f, 0.2f, 0.2f), -5.5f);
        }
        Assert.NotEqual<Surface>(box, SurfaceBelow(cup, -0.8f, -4.6f));

        StackableSurface plate = Find<StackableSurface>("Plate");
        Assert.Equal(plate, SurfaceBelow(cup, -3.3f, -1.5f));
        // Once a tray is stacked on the plate, the plate refuses the cup, since it already carries
        // a stackable item.
        DraggableItem tray = ParkScene.MakeItem<DraggableItem>("Tray", plate.transform, -3.3f, -1.8f, 1f, 0.2f);
        tray.gameObject.AddComponent<StackableSurface>();
        plate.AddToSurface(tray, -1.8f);
        Assert.NotEqual<Surface>(plate, SurfaceBelow(cup, -3.3f, -1.5f));

        DraggableGift gift = Find<DraggableGift>("Gift");
        // The trash can refuses a wrapped gift and accepts it only after a tap unwraps it.
        Assert.NotEqual("TrashCan", SurfaceBelow(gift, -4.8f, -4.7f).name);
        ToggleTests.Tap("Gift");
        Assert.True(gift.hasBeenUnwrapped);
        Assert.Equal("TrashCan", SurfaceBelow(gift, -4.8f, -4.7f).name);

        // With a tappable door over the shelf point, the query no longer returns the shelf and
        // gives the floor instead.
        GameObject door = ParkScene.MakeSprite("Door", null, -7.3f, -4.6f, 3f, 2f, 3000);
        door.AddComponent<TappableDoorItem>();
        Assert.Equal(floor, SurfaceBelow(cup, -7.3f, -4.5f));
    }

    [Fact]
    public void SurfaceListsItemsByDescendingBottomAndSortsChildrenOnce() {
        BuildRoom(room => {
            ParkScene.MakeItem<DraggableItem>("Low", ParkScene.Floor, 0, -6f, 1f, 1f);
            ParkScene.MakeItem<DraggableItem>("High", ParkScene.Floor, 2, -2f, 1f, 1f);
            // An object with no item component sits on the floor but must not be listed.
            ParkScene.Make("NoItem", ParkScene.Floor, 1, -3f);
        });
        Surface floor = ParkScene.Floor.GetComponent<Surface>();
        DraggableItem low = Find<DraggableItem>("Low"), high = Find<DraggableItem>("High");
        // Items are listed from the highest bottom down: High (-2) before Low (-6).
        Assert.Equal(new GeneralItem[] { high, low }, floor.ItemsOnSurface.Cast<GeneralItem>());
        // The lower item also gets the smaller z.
        Assert.True(low.transform.position.z < high.transform.position.z);

        DraggableItem middle = ParkScene.MakeItem<DraggableItem>("Middle", ParkScene.Floor, 4, -4f, 1f, 1f);
        // Middle at -4 is inserted between High and Low.
        floor.AddToSurface(middle, -4f);
        Assert.Equal(new GeneralItem[] { high, middle, low }, floor.ItemsOnSurface.Cast<GeneralItem>());
        // Sorting order grows as the bottom gets lower, so Low draws in front of Middle and Middle
        // in front of High.
        Assert.True(low.GetSortingOrder() > middle.GetSortingOrder() && middle.GetSortingOrder() > high.GetSortingOrder());

        // Sorting again must not add duplicates: the count stays 3.
        floor.DoInitialSorting();
        Assert.Equal(3, floor.NumberOfItems());
    }

    [Fact]
    public void ShelfPlacesItemsOnItsEdgeInDropOrderAndStackDrawsItemsAtItsOrder() {
        BuildRoom(room => {
            DragScene.MakeSurface<ShelfSurface>("Shelf", 0, 0, 4f, 2f);
            ParkScene.MakeItem<DraggableItem>("Vase", GameObject.Find("Shelf").transform, 0, 1.5f, 0.5f, 1f).rotationOnShelf = 90;
        });
        ShelfSurface shelf = Find<ShelfSurface>("Shelf");
        DraggableItem vase = Find<DraggableItem>("Vase");
        // The vase, placed at 1.5, is moved down to the shelf edge at y 0.25 and turned by its
        // rotationOnShelf of 90.
        Assert.Equal(0.25f, vase.transform.position.y, 3);
        Assert.Equal(90f, vase.transform.eulerAngles.z, 1);
        DraggableItem book = ParkScene.MakeItem<DraggableItem>("Book", shelf.transform, 1, 0.5f, 0.5f, 1f);
        // The book is added with a lower bottom, 0.1, yet is listed second, so the shelf keeps
        // drop order.
        shelf.AddToSurface(book, 0.1f);
        Assert.Same(book, shelf.ItemsOnSurface[1]);

        StackableSurface stack = book.gameObject.AddComponent<StackableSurface>();
        DraggableItem wide = ParkScene.MakeItem<DraggableItem>("Wide", stack.transform, 1, 1.2f, 1.2f, 0.4f);
        // An item 1.1 wide fits on the book's stack but one 1.2 wide does not.
        Assert.True(stack.ItemFitsOnSurface(new Bounds(new Vector3(1, 1.2f, 0), new Vector3(1.1f, 0.4f, 0))));
        Assert.False(stack.ItemFitsOnSurface(new Bounds(new Vector3(1, 1.2f, 0), new Vector3(1.2f, 0.4f, 0))));
        stack.AddToSurface(wide, 1.2f);
        // An item on a stack takes the stack's own sorting order.
        Assert.Equal(book.GetSortingOrder(), wide.GetSortingOrder());
    }

    [Fact]
    public void ItemLetGoOverTheTrashCanIsThrownAway() {
        BuildRoom(DragScene.Build);
        DraggableItem apple = Find<DraggableItem>("Apple");

        Drag(apple, new Vector3(-4.8f, -4.5f, 0));

        Assert.True(apple == null);
        // The thrown-away apple is destroyed and the trash can keeps no items.
        Assert.Equal(0, Find<TrashCanSurface>("TrashCan").NumberOfItems());
    }
}
