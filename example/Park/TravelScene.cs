using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Remembering scenes: the second scene "Store", the prefabs that recreate characters, their hats
/// and the banana (which a character may carry) in another scene, and in each scene the save data
/// a scene file carries (the ItemData of its objects) and a TravelObjectsHandler, added last so
/// that it finds every object.
/// </summary>
public static class TravelScene {
    public const string Store = "Store";

    static readonly string[] Characters = { "Bo", "Baby", "Fanna", "Gomez" };
    static readonly string[] Hats = { "Store_Hat", "Fanna_Hat", "Gomez_Hat" };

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
        Host.CreatePrefab("Prefabs/Items/Banana", go => {
            go.AddComponent<SpriteRenderer>().sprite = Sprite.Create("Banana", 0.8f, 0.4f);
            go.AddComponent<BoxCollider2D>().size = new Vector2(0.8f, 0.4f);
            go.AddComponent<DraggableItem>().isEdible = true;
        });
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
        ParkScene.MakeItem<DraggableItem>("Milk", shelf.transform, 2f, -1.15f, 0.6f, 1f);
        ParkScene.MakeItem<DraggableItem>("Cereal", shelf.transform, 3.5f, -1.05f, 0.8f, 1.2f);
        ParkScene.MakeItem<DraggableItem>("Basket", ParkScene.Floor, -2f, -4f, 1.4f, 0.8f);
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
        foreach (DraggableItem item in Object.FindObjectsOfType<DraggableItem>()) {
            if (item.GetComponent<ItemData>() != null) {
                continue;
            }
            DraggableItemData data = item.gameObject.AddComponent<DraggableItemData>();
            data.originalScene = scene;
            SpriteTextureLoader loader = item.GetComponent<SpriteTextureLoader>();
            data.texturePath = loader != null ? loader.spritePath : "Graphics/" + scene + "_SUFFIX/";
            if (item is DraggableCharacter) {
                data.uniqueID = Unique("Character_" + item.name, ids);
                data.prefabPath = "Prefabs/Characters/" + item.name;
                data.texturePath = "Graphics/Characters/" + item.name + "_SUFFIX/Character_" + item.name;
            } else {
                data.uniqueID = Unique(scene + "_" + item.name, ids);
                data.prefabPath = (item is DraggableHat ? "Prefabs/Accessories/" : "Prefabs/Items/") + item.name;
            }
        }
        foreach (Surface surface in Object.FindObjectsOfType<Surface>()) {
            if (surface.GetComponent<ItemData>() == null) {
                surface.gameObject.AddComponent<ItemData>().uniqueID = Unique(surface.name, ids);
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
        ParkScene.Make("TravelObjectsHandler", null, 0, 0).AddComponent<TravelObjectsHandler>();
    }

    static string Unique(string id, HashSet<string> ids) {
        string unique = id;
        for (int i = 2; !ids.Add(unique); i++) {
            unique = id + "_" + i;
        }
        return unique;
    }
}
