using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Remembering scenes: the second scene "Store", the prefabs that recreate characters, their hats
/// and the scenes' items (which a character may carry) in another scene, and in each scene the save data
/// a scene file carries (the ItemData of its objects) and a TravelObjectsHandler, added last so
/// that it finds every object.
/// </summary>
public static class TravelScene {
    public const string Store = "Store";

    // The cast that TravelObjectsHandler puts on the sidewalk at the first start, and their hats.
    static readonly string[] Characters = { "Anton", "Baby", "Bebis", "Beric", "Bo", "Dohanna", "Fanna", "Gomez",
        "Havanna", "Kalinka", "Kenta", "LilRiff", "Maki", "Mick", "MrWiz", "Nebula", "Nova", "StikkFigga", "Toppy",
        "Vera", "WoaMiao", "Pablo", "Mia", "Hisa" };
    static readonly string[] Hats = { "Beric_Hat", "Store_Hat", "Police_Hat", "Fanna_Hat", "Gomez_Hat", "Havanna_Hat",
        "Kenta_Hat", "LilRiff_Hat", "Maki_Hat", "MrWiz_Hat", "Chef_Hat", "StikkFigga_Hat", "IceCream_Hat" };
    static readonly Dictionary<string, Vector2> StoreItems = new Dictionary<string, Vector2> {
        { "Milk", new Vector2(0.6f, 1f) }, { "Cereal", new Vector2(0.8f, 1.2f) }, { "Basket", new Vector2(1.4f, 0.8f) } };

    public static void Register() {
        Host.RegisterScene(Store, BuildStore);
        foreach (string name in Characters) {
            string character = name;
            if (character == "Baby") {
                Host.CreatePrefab("Prefabs/Characters/Baby", go => CharacterScene.BuildCharacter<DraggableBaby>(go, 0.55f));
            } else {
                Host.CreatePrefab("Prefabs/Characters/" + character, go => CharacterScene.BuildCharacter<DraggableCharacter>(go, 1f));
            }
        }
        // The store's items are there before the store is first loaded, as a character may bring one.
        foreach (KeyValuePair<string, Vector2> item in StoreItems) {
            Vector2 size = item.Value;
            Host.CreatePrefab("Prefabs/Items/" + item.Key, go => {
                go.AddComponent<SpriteRenderer>().sprite = Sprite.Create(go.name, size.x, size.y);
                go.AddComponent<BoxCollider2D>().size = size;
                go.AddComponent<DraggableItem>();
            });
        }
        foreach (string name in Hats) {
            string hat = name;
            Host.CreatePrefab("Prefabs/Accessories/" + hat, go => {
                go.AddComponent<SpriteRenderer>().sprite = Sprite.Create(hat, 1.4f, 0.6f);
                go.AddComponent<BoxCollider2D>().size = new Vector2(1.4f, 0.6f);
                go.AddComponent<DraggableHat>();
                go.AddComponent<HatSurface>();
            });
        }
    }

    public static void AddToPark(Transform room) {
        AddHandler(ParkScene.FirstScene);
    }

    /// <summary>
    /// The store: a shelf with two items, a third item on the floor, and the sidewalk (which starts
    /// empty here: the characters come from the shared sidewalk).
    /// </summary>
    static void BuildStore() {
        Transform room = ParkScene.BuildRoom();
        ShelfSurface shelf = DragScene.MakeSurface<ShelfSurface>("StoreShelf", 3f, -1.8f, 4f, 0.3f);
        ParkScene.MakeItem<DraggableItem>("Milk", shelf.transform, 2f, -1.15f, StoreItems["Milk"].x, StoreItems["Milk"].y);
        ParkScene.MakeItem<DraggableItem>("Cereal", shelf.transform, 3.5f, -1.05f, StoreItems["Cereal"].x, StoreItems["Cereal"].y);
        ParkScene.MakeItem<DraggableItem>("Basket", ParkScene.Floor, -2f, -4f, StoreItems["Basket"].x, StoreItems["Basket"].y);
        SidewalkScene.Build(room);
        foreach (string name in new string[] { "Fanna", "Gomez" }) {
            Object.DestroyImmediate(GameObject.Find(name));
        }
        AddHandler(Store);
        ParkScene.FinishRoom();
    }

    /// <summary>
    /// Gives the scene's objects the ids a scene file sets (characters "Character_" + name, other
    /// draggable items the scene's name and their own, surfaces, a character's head and hands among
    /// them, their name) and adds the handler.
    /// </summary>
    public static void AddHandler(string scene) {
        HashSet<string> ids = new HashSet<string>();
        // The prefabs are copied before any item gets its data, so no copy carries another's.
        foreach (DraggableItem item in Object.FindObjectsOfType<DraggableItem>()) {
            if (item.GetComponent<ItemData>() == null) {
                AddPrefab(item.gameObject, PrefabPath(item));
            }
        }
        foreach (DraggableItem item in Object.FindObjectsOfType<DraggableItem>()) {
            if (item.GetComponent<ItemData>() != null) {
                continue;
            }
            DraggableItemData data = item.gameObject.AddComponent<DraggableItemData>();
            data.originalScene = scene;
            SpriteTextureLoader loader = item.GetComponent<SpriteTextureLoader>();
            data.texturePath = loader != null ? loader.spritePath : "Graphics/" + scene + "_SUFFIX/";
            data.prefabPath = PrefabPath(item);
            if (item is DraggableCharacter) {
                data.uniqueID = Unique("Character_" + item.name, ids);
                data.texturePath = "Graphics/Characters/" + item.name + "_SUFFIX/Character_" + item.name;
            } else {
                data.uniqueID = Unique(scene + "_" + item.name, ids);
            }
        }
        foreach (MonoBehaviour state in Object.FindObjectsOfType<MonoBehaviour>()) {
            if ((state is BaseToggleSprite || state is LightSource) && state.GetComponent<ItemData>() == null) {
                ItemData data = state.gameObject.AddComponent<ItemData>();
                data.uniqueID = Unique(scene + "_" + state.name, ids);
                data.texturePath = "Graphics/" + scene + "_SUFFIX/";
                data.shouldBeSaved = true;
            }
        }
        // The surfaces' root is the saved parent of the TV and the money box, which carry toggles.
        ParkScene.Surfaces.gameObject.AddComponent<ItemData>().uniqueID = ParkScene.Surfaces.name;
        foreach (Surface surface in Object.FindObjectsOfType<Surface>()) {
            if (surface.GetComponent<ItemData>() == null) {
                surface.gameObject.AddComponent<ItemData>().uniqueID = Unique(surface.name, ids);
            }
        }
        ParkScene.Make("TravelObjectsHandler", null, 0, 0).AddComponent<TravelObjectsHandler>();
    }

    static string PrefabPath(DraggableItem item) {
        return (item is DraggableCharacter ? "Prefabs/Characters/" : item is DraggableHat ? "Prefabs/Accessories/" : "Prefabs/Items/") + item.name;
    }

    /// <summary>
    /// A prefab at path, unless one is there: a copy of the scene's item as the scene file has it,
    /// from which the item is made again in a scene it is carried into. Made while CreatePrefab
    /// builds, the copy is hidden and wakes no component; it then takes the empty prefab's place.
    /// </summary>
    static void AddPrefab(GameObject item, string path) {
        if (Resources.Load<GameObject>(path) != null) {
            return;
        }
        GameObject copy = null;
        Host.CreatePrefab(path, go => copy = (GameObject)Object.Instantiate(item));
        copy.name = item.name;
        Host.SetResource(path, copy);
    }

    static string Unique(string id, HashSet<string> ids) {
        string unique = id;
        for (int i = 2; !ids.Add(unique); i++) {
            unique = id + "_" + i;
        }
        return unique;
    }
}
