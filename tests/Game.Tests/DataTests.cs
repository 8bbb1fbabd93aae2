/*
 * Checks food, drink and item data in rooms built with DataScene.Build: pouring from a full
 * container into an empty one, merging two recipe items into a new one, cooking on the frying pan,
 * barcode scanning, finding drink containers above or below a point, and growing small colliders
 * to a minimum touch size. Tests whose assertions read TravelObjectsHandler ids load the park
 * through TravelTests.LoadPark; the others use DragTests.BuildRoom or an empty room with objects
 * made by hand.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class DataTests {
    /// <summary>The room with the data part, seen from its left end where that part stands.</summary>
    static void BuildRoom() {
        DragTests.BuildRoom(DataScene.Build);
        // Places the camera over the data part so screen-space drags land on its items.
        Camera.main.transform.position = new Vector3(-10f, 0, -10f);
    }

    static string SpriteName(Component c) {
        return c.GetComponent<SpriteRenderer>().sprite.name;
    }

    [Fact]
    public void FullContainerHeldOverAnEmptyOnePoursIntoIt() {
        BuildRoom();
        DrinkContainerSurface jug = DragTests.Find<DrinkContainerSurface>("Jug");
        PopDrinkContainerSurface cola = DragTests.Find<PopDrinkContainerSurface>("Cola");
        // The cola starts empty, so pouring must switch it to its full sprite.
        Assert.Equal("Cola_Empty", SpriteName(cola));

        // The jug is held 0.7 above the cola's top edge, which counts as over it.
        DragTests.Drag(jug.GetComponent<DraggableItem>(), new Vector3(-18f, cola.TopEdge() + 0.7f, 0));

        // After pouring, the jug has 2 servings left and the cola has 3, and the cola takes the
        // jug's liquid colour.
        Assert.Equal(2, jug.numberOfDrinkServings);
        Assert.Equal(3, cola.numberOfDrinkServings);
        Assert.Equal(jug.liquidColor, cola.liquidColor);
        Assert.Equal("Cola", SpriteName(cola));
        Assert.Null(Host.LastException);
    }

    [Fact]
    public void TwoRecipeItemsLetGoOnEachOtherBecomeTheRecipeItem() {
        // LoadPark gives the items ids such as "Park_Bread" that combinedFrom and AddedObjects
        // record.
        TravelTests.LoadPark(DataScene.Build);
        Camera.main.transform.position = new Vector3(-10f, 0, -10f);
        DraggableItem bread = DragTests.Find<DraggableItem>("Bread");
        DraggableItem cheese = DragTests.Find<DraggableItem>("Cheese");

        DragTests.Drag(bread, cheese.transform.position);

        // Both sources are destroyed; Unity's == reports destroyed objects as null.
        Assert.True(bread == null && cheese == null);
        DraggableItemData sandwich = DragTests.Find<DraggableItemData>("Sandwich");
        Assert.Equal(ParkScene.Floor, sandwich.transform.parent);
        // combinedFrom holds one entry of unique id and scene name per source, the dragged bread
        // first and then the cheese.
        Assert.Equal(new List<string> { "Park_Bread", "Park" }, sandwich.combinedFrom[0]);
        Assert.Equal(new List<string> { "Park_Cheese", "Park" }, sandwich.combinedFrom[1]);
        Assert.Equal("Prefabs/Food/Sandwich", sandwich.prefabPath);
        // The new sandwich is recorded among the added objects.
        Assert.Contains(sandwich.uniqueID, TravelObjectsHandler.Instance.AddedObjects);
        Assert.Null(Host.LastException);
    }

    [Fact]
    public void CookableItemLetGoOnTheFryingPanIsCookedWithAnotherItemLyingThere() {
        // The ball is made first, so it is the first draggable hit on the pan.
        DragTests.BuildRoom(room => { ParkScene.MakeItem<DraggableItem>("Ball", ParkScene.Floor, -9f, -4f, 1f, 1f); DataScene.Build(room); });
        Camera.main.transform.position = new Vector3(-10f, 0, -10f);
        DraggableItem egg = DragTests.Find<DraggableItem>("Egg");
        Vector3 pan = DragTests.Find<Transform>("FryingPan").position;
        // The ball is left on the pan first, so the egg is dropped onto a pan that already holds
        // an item.
        DragTests.Drag(DragTests.Find<DraggableItem>("Ball"), pan);

        DragTests.Drag(egg, pan);

        Assert.True(egg.isCooked);
        Assert.Equal("Egg_Fried", SpriteName(egg));
        egg.GetComponent<SpriteRenderer>().sprite = null;
        // With the sprite cleared, ShowCookedState must restore the fried sprite from the egg's
        // cooked state alone.
        StateChangeRecipeBank.ShowCookedState(egg.gameObject);
        Assert.Equal("Egg_Fried", SpriteName(egg));
        Assert.Null(Host.LastException);
    }

    [Fact]
    public void ReaderScansAnItemDraggedOverIt() {
        BuildRoom();
        BarCodeReader reader = DragTests.Find<BarCodeReader>("BarCodeReader");
        DraggableItem cheese = DragTests.Find<DraggableItem>("Cheese");

        DragTests.Drag(cheese, reader.transform.position);

        AudioParams beep = reader.GetComponent<AudioParams>();
        Assert.Equal(cheese, reader.lastScannedItem);
        Assert.Equal("CashRegisterBeep", beep.source.clip.name);
        // A pass after a break beeps again; the frames of one pass do not.
        reader.Scan(cheese);
        Assert.True(beep.source.isPlaying);
        beep.source.Stop();
        // One frame between scans does not count as a break, so the second scan stays silent.
        Host.RunFrame();
        reader.Scan(cheese);
        Assert.False(beep.source.isPlaying);
    }

    static DrinkContainerSurface Glass(string name, float x, float y) {
        // Makes a 1.2 by 1 drink container among the loose items; its top is at y 0.5 when placed
        // at y 0.
        return ParkScene.MakeItem<DrinkContainerSurface>(name, ParkScene.LooseItems, x, y, 1.2f, 1f);
    }

    [Fact]
    public void DrinkContainersAboveAndBelowAreFoundWithinTheirDistances() {
        // The room is empty, so the two glasses are the only drink containers to search.
        DragTests.BuildRoom(room => { });
        DrinkContainerSurface glass = Glass("Glass", 0, 0);
        // The second glass sits 5 units away and serves as the container being held, which the
        // search skips.
        DrinkContainerSurface other = Glass("Other", 5, 0);
        Host.RunFrame();
        SurfaceManager manager = SurfaceManager.Instance;

        // Below: measured from the glass top (y 0.5), from -0.5 up to 0.5, and within 0.5 sideways.
        Assert.Equal(glass, manager.DrinkContainerBelowPosition(new Vector2(0, 0.95f), other));
        Assert.Equal(glass, manager.DrinkContainerBelowPosition(new Vector2(0.45f, 0.1f), other));
        Assert.Null(manager.DrinkContainerBelowPosition(new Vector2(0, 1.05f), other));
        Assert.Null(manager.DrinkContainerBelowPosition(new Vector2(0.55f, 0.9f), other));
        // Passing the glass itself as the held container gives null, so a container never finds
        // itself.
        Assert.Null(manager.DrinkContainerBelowPosition(new Vector2(0, 0.9f), glass));
        // Above: measured from the glass pivot, from 0 up to 0.3 below it, and within 0.3 sideways.
        Assert.Equal(glass, manager.DrinkContainerAbovePosition(new Vector2(0.25f, -0.25f), other));
        Assert.Null(manager.DrinkContainerAbovePosition(new Vector2(0, -0.35f), other));
        Assert.Null(manager.DrinkContainerAbovePosition(new Vector2(0.35f, -0.1f), other));
        Assert.Null(manager.DrinkContainerAbovePosition(new Vector2(0, 0.1f), other));
    }

    [Fact]
    public void PopBottleShowsItsEmptySpriteWhenEmptiedAndItsOwnWhenRefilled() {
        DragTests.BuildRoom(room => {
            // Both sprites are added before the bottle is made, so it can switch between them.
            DataScene.AddFoodSprite("Lemonade_Full", 0.6f, 1f);
            DataScene.AddFoodSprite("Lemonade_Empty", 0.6f, 1f);
            DataScene.MakeFood(ParkScene.Make("Lemonade", ParkScene.Floor, 0, -4), "Lemonade_Full", 0.6f, 1f)
                .gameObject.AddComponent<PopDrinkContainerSurface>();
        });
        PopDrinkContainerSurface pop = DragTests.Find<PopDrinkContainerSurface>("Lemonade");

        pop.EmptyDrinkItem(false);
        Assert.Equal("Lemonade_Empty", SpriteName(pop));
        Assert.Equal(0, pop.numberOfDrinkServings);
        // A refill sets the servings to maxDrinkServings and the liquid colour to the colour
        // passed in.
        pop.RefillDrinkItem(Color.red);
        Assert.Equal("Lemonade_Full", SpriteName(pop));
        Assert.Equal(pop.maxDrinkServings, pop.numberOfDrinkServings);
        Assert.Equal(Color.red, pop.liquidColor);
    }

    [Fact]
    public void SmallCollidersGrowEachAxisOnlyUpToTheTouchSize() {
        // Zeroing the size first shows that loading the park sets it again.
        ColliderTools.minTouchSizeInUnits = 0;
        TravelTests.LoadPark(DataScene.Build);
        // 132 dpi × 0.27 in = 35.6 px, at 50 px a unit (768 px over 15.36 units).
        float min = 132f * 0.26993865f / 50f;
        Assert.Equal(min, ColliderTools.minTouchSizeInUnits, 4);
        // Later size checks use the stored value itself, about 0.7126 by the formula above.
        min = ColliderTools.minTouchSizeInUnits;

        // The cheese ends at the minimum on both axes; the 1.4-wide pan keeps its width and grows
        // only in height.
        Assert.Equal(new Vector2(min, min), DragTests.Find<BoxCollider2D>("Cheese").size);
        Assert.Equal(new Vector2(1.4f, min), DragTests.Find<BoxCollider2D>("FryingPan").size);
        // The jug, 0.8 by 1.2, is already over the minimum on both axes, so it keeps its size and
        // SetMinSizeForCollider returns false.
        Assert.Equal(new Vector2(0.8f, 1.2f), DragTests.Find<BoxCollider2D>("Jug").size);
        Assert.False(ColliderTools.SetMinSizeForCollider(DragTests.Find<BoxCollider2D>("Jug")));
    }
}
