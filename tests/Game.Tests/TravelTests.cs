/*
 * Tests travel between scenes. Objects that are moved, added, thrown away or carried elsewhere
 * must be recorded in the save when a scene is left, and rebuilt from it on return or after a
 * restart. LoadPark starts a fresh host with the save folder set to a temporary or given folder,
 * registers the other scene, and builds Park around a room builder. Go leaves a scene the way play
 * does, and Saved reads the file written on the way. Calling LoadPark again with the same folder
 * stands for restarting the game.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class TravelTests {
    /// <summary>
    /// Loads "Park" (a room with part, the ids a scene file gives and a TravelObjectsHandler) with its
    /// save in folder, a new one when null; "Store" and the prefabs come from TravelScene.
    /// </summary>
    internal static string LoadPark(Action<Transform> part, string folder = null) {
        // Reset drops the objects and scenes of the previous run, so only what is in the folder's
        // save carries over.
        Host.Reset();
        folder = folder ?? Path.Combine(Path.GetTempPath(), "TravelTests_" + Path.GetRandomFileName());
        // persistentDataPath decides where the save is read and written.
        Application.persistentDataPath = folder;
        TravelScene.Register();
        Host.RegisterScene("Park", () => {
            Transform room = ParkScene.BuildRoom();
            part(room);
            TravelScene.AddHandler("Park");
            ParkScene.FinishRoom();
        });
        Application.LoadLevel("Park");
        // Half a second lets the handler place saved objects before the test looks.
        Host.RunFor(0.5f);
        return folder;
    }

    static void Go(string scene) {
        // OnLeaveScene runs before the load, as it does in play, so the scene's state is saved
        // before the scene is unloaded.
        TravelObjectsHandler.Instance.OnLeaveScene();
        Application.LoadLevel(scene);
        Host.RunFor(0.5f);
    }

    static PersistentData Saved(string folder) {
        PersistentData data = new PersistentData();
        // If the load fails the test fails here, so every caller also checks that the file is
        // readable.
        Assert.True(data.Load(Path.Combine(folder, "PersistentData_TelvelixTown.xml")));
        return data;
    }

    static bool Lists(System.Collections.Generic.List<TravelObjectData> list, string id) {
        return list.Exists(t => t.UniqueID == id);
    }

    static void Room(Transform room) {
        DragScene.MakeSurface<ShelfSurface>("Shelf", 3f, -1.8f, 3f, 0.3f);
        DragScene.MakeSurface<TrashCanSurface>("TrashCan", -4.8f, -6.6f, 1.2f, 1.6f);
        ParkScene.MakeItem<DraggableItem>("Ball", ParkScene.Floor, -2f, -4f, 1f, 1f);
        ParkScene.MakeItem<DraggableGift>("Gift", ParkScene.Floor, 0f, -4f, 1f, 1f);
    }

    static void AssertAt(string name, string parent, Vector3 position) {
        GameObject go = GameObject.Find(name);
        Assert.True(go != null, name + " is missing");
        Transform t = go.transform;
        Assert.Equal(parent, t.parent.name);
        // Only x and y are compared, within 0.01.
        Assert.True(((Vector2)(t.position - position)).magnitude < 0.01f, name + " at " + t.position);
    }

    [Fact]
    public void ItemMovedInASceneIsWhereItWasLeftAfterAVisitElsewhereAndARestart() {
        string folder = LoadPark(Room);
        DraggableItem ball = DragTests.Find<DraggableItem>("Ball");
        // Dropping the ball onto the shelf makes the shelf its parent.
        DragTests.Drag(ball, new Vector3(3f, -1.2f, 0));
        Vector3 left = ball.transform.position;
        AssertAt("Ball", "Shelf", left);

        Go(TravelScene.Store);
        // The ball belongs to Park, so it does not appear in the store.
        Assert.Null(GameObject.Find("Ball"));
        Go("Park");
        AssertAt("Ball", "Shelf", left);

        // Quit followed by LoadPark with the same folder rebuilds Park from the file.
        Host.Quit();
        LoadPark(Room, folder);
        AssertAt("Ball", "Shelf", left);
        Assert.Null(Host.LastException);
    }

    [Fact]
    public void CharacterTakenOffTheSidewalkInAnotherSceneIsAddedThereAndRemovedFromHome() {
        string folder = LoadPark(room => SidewalkScene.Build(room));
        Go(TravelScene.Store);
        DraggableItem fanna = DragTests.Find<DraggableItem>("Fanna");
        Assert.Equal("SidewalkSurface", fanna.transform.parent.name);
        // In the store Fanna waits on the sidewalk more than 18 units from the camera's x.
        Assert.True(Mathf.Abs(fanna.transform.position.x - Camera.main.transform.position.x) > 18f, "waits off screen");

        DragTests.Drag(fanna, new Vector3(0, -4f, 0));
        Assert.Equal(ParkScene.Floor, fanna.transform.parent);
        // Her hat comes with her as her top surface.
        Assert.Equal("Fanna_Hat", fanna.GetComponent<Character>().TopHatSurface().name);
        Vector3 placed = fanna.transform.position;
        Go("Park");

        PersistentData saved = Saved(folder);
        SceneData store = saved.SceneDatas.Find(s => s.SceneName == TravelScene.Store);
        SceneData park = saved.SceneDatas.Find(s => s.SceneName == "Park");
        // The save records Fanna and her hat as added to the store and Fanna as removed from Park.
        // Park no longer counts her among the characters holding its items.
        Assert.True(Lists(store.AddedTravelObjectDatas, "Character_Fanna"));
        Assert.True(Lists(store.AddedTravelObjectDatas, "Accessory_Fanna_Hat"));
        Assert.True(Lists(park.RemovedTravelObjectDatas, "Character_Fanna"));
        Assert.False(Lists(park.CharactersWithItemsInScene, "Character_Fanna"));
        // Back in Park she is on the sidewalk again, while in the store she stays where she was
        // put.
        Assert.Equal("SidewalkSurface", GameObject.Find("Fanna").transform.parent.name);
        Go(TravelScene.Store);
        AssertAt("Fanna", "FloorSurfaceBottom", placed);
    }

    [Fact]
    public void ThrownAwayItemsComeBackHomeButGiftsDoNotAndCombinedItemsGiveBackTheirParts() {
        LoadPark(room => { Room(room); DataScene.Build(room); });
        Surface trash = DragTests.Find<TrashCanSurface>("TrashCan");
        GameObject sandwich = RecipeBank.getCombineToRecipe(GameObject.Find("Bread"), GameObject.Find("Cheese"));
        ToggleTests.Tap("Gift");
        foreach (string name in new string[] { "Ball", "Gift" }) {
            // This point lies above the trash can that Room makes.
            DragTests.Drag(DragTests.Find<DraggableItem>(name), new Vector3(-4.8f, -4.7f, 0));
        }
        // The sandwich made from Bread and Cheese is dropped straight onto the trash can.
        sandwich.GetComponent<DraggableItem>().DropDownToNearestSurface(false, trash);
        Host.RunFor(1f);
        Assert.Null(GameObject.Find("Ball"));
        Assert.Null(GameObject.Find("Sandwich"));

        Go(TravelScene.Store);
        Go("Park");
        // On return the thrown ball is back on the floor where Room first made it. The gift stays
        // gone, and the sandwich comes back as its parts.
        AssertAt("Ball", "FloorSurfaceBottom", new Vector3(-2f, -4f, 0));
        Assert.Null(GameObject.Find("Gift"));
        Assert.Null(GameObject.Find("Sandwich"));
        Assert.NotNull(GameObject.Find("Bread"));
        Assert.NotNull(GameObject.Find("Cheese"));
    }

    [Fact]
    public void UnreadableOldOrFailingSavesAreReplacedByTheBundledOrAnEmptySave() {
        string folder = LoadPark(Room);
        string file = Path.Combine(folder, "PersistentData_TelvelixTown.xml");
        Vector3 start = GameObject.Find("Ball").transform.position;

        // The broken file is replaced on load. No bundled save is registered here, so the new save
        // holds seven scenes, with Park marked initialized.
        File.WriteAllText(file, "<PersistentData><broken");
        LoadPark(Room, folder);
        Assert.Equal(7, Saved(folder).SceneDatas.Count);
        Assert.True(Saved(folder).SceneDatas.Find(s => s.SceneName == "Park").SceneHasBeenInitialized);

        // The ball is moved and saved, the save spoilt: on loading, the ball is where the scene has it.
        Action<Action<PersistentData>> reloadSpoilt = spoil => {
            DragTests.Drag(DragTests.Find<DraggableItem>("Ball"), new Vector3(3f, -1.2f, 0));
            Host.Quit();
            PersistentData data = Saved(folder);
            spoil(data);
            data.Save(file);
            LoadPark(Room, folder);
            AssertAt("Ball", "FloorSurfaceBottom", start);
        };
        // A VersionNumber of 7 makes the save count as old. It is dropped, and the ball is back
        // where the scene puts it.
        reloadSpoilt(data => data.VersionNumber = 7f);
        // Combined-from ids come in pairs: the load fails, the save is cleared, the scene reloaded.
        reloadSpoilt(data => data.SceneDatas.Find(s => s.SceneName == "Park").DraggableObjectsInScene
            .Find(t => t.UniqueID == "Park_Ball").CombinedFrom.Add("Park_Apple"));

        // With a bundled save in Resources, an old save is replaced by it instead.
        DragTests.Drag(DragTests.Find<DraggableItem>("Ball"), new Vector3(3f, -1.2f, 0));
        Vector3 onShelf = GameObject.Find("Ball").transform.position;
        Host.Quit();
        // The good save text is kept before the file is spoilt, then served from Resources as the
        // bundled save.
        string bundled = File.ReadAllText(file);
        PersistentData old = Saved(folder);
        old.VersionNumber = 7f;
        old.Save(file);
        LoadPark(room => { Room(room); Host.SetResource("SaveData/PersistentData_TelvelixTown", new TextAsset(bundled)); }, folder);
        // The ball is on the shelf, as in the bundled save, and the reload has left just one
        // handler.
        AssertAt("Ball", "Shelf", onShelf);
        Assert.Single(UnityEngine.Object.FindObjectsOfType<TravelObjectsHandler>());
    }

    [Fact]
    public void ItemsMadeDuringPlayGetIdsFromSceneNameAndPlaceOrFromCharacterOrHatName() {
        LoadPark(room => { });
        Func<DraggableItem, string> add = item => {
            SpriteTextureLoader loader = item.gameObject.AddComponent<SpriteTextureLoader>();
            // Each item gets a sprite loader and is reported to the handler with its prefab path,
            // as items made during play are.
            loader.spritePath = "Graphics/Food_SUFFIX/" + item.name;
            loader.spriteName = item.name;
            TravelObjectsHandler.Instance.HandleObjectSceneAddition(item, "Prefabs/Food/" + item.name);
            return item.GetComponent<DraggableItemData>().uniqueID;
        };
        // The scene name Park, the item name Apple and the place at x 1, y 2 make
        // Park_Apple_1_2_0.
        Assert.Equal("Park_Apple_1_2_0", add(ParkScene.MakeItem<DraggableItem>("Apple", ParkScene.LooseItems, 1f, 2f, 0.5f, 0.5f)));
        string second = add(ParkScene.MakeItem<DraggableItem>("Apple", ParkScene.LooseItems, 1f, 2f, 0.5f, 0.5f));
        // A second apple at the same place would repeat that id. Instead, a number from 10 to
        // 99999 is added after another underscore.
        Assert.InRange(int.Parse(second.Substring("Park_Apple_1_2_0_".Length)), 10, 99999);
        // Characters and hats take their ids from their names, not from the scene or the place.
        Assert.Equal("Character_Tom", add(CharacterScene.MakeCharacter<DraggableCharacter>("Tom", ParkScene.LooseItems, 4f, -4f, 1f)));
        Assert.Equal("Accessory_Cap", add(ParkScene.MakeItem<DraggableHat>("Cap", ParkScene.LooseItems, 6f, -4f, 1f, 0.5f)));
        // All four items, the second apple included, are in AddedObjects.
        Assert.Equal(4, TravelObjectsHandler.Instance.AddedObjects.Count);
    }
}
