// The scene of the example, built in code as a scene file would be: blank sprites of plain sizes
// stand in for the art. Each part file adds the objects of one job.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class ParkScene {
    public const string FirstScene = "Park";
    public static readonly List<Func<GameObject, string>> Describers = new List<Func<GameObject, string>>();
    public static Transform Room;
    public static Transform Surfaces;
    public static Transform LooseItems;
    public static Transform Floor;

    public static void Register() {
        Screen.width = 1024;
        Screen.height = 768;
        Host.RegisterScene(FirstScene, BuildPark);
        TravelScene.Register();
    }

    /// <summary>
    /// The room every scene shares: camera, background, surfaces root with the floor, loose items.
    /// The managers are added by FinishRoom after the parts, as their Awake looks the surfaces up.
    /// </summary>
    public static Transform BuildRoom() {
        Describers.Clear();
        GameObject cam = Make("Main Camera", null, 0, 0);
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0, 0, -10);
        cam.AddComponent<Camera>().orthographicSize = 7.68f;
        cam.AddComponent<DraggableCamera>();

        Room = Make("Room", null, 0, 0).transform;
        GameObject background = MakeSprite("Background", null, 0, 0, 40.96f, 15.36f, -1000);
        UnityEngine.Object.Destroy(background.GetComponent<BoxCollider2D>());
        background.GetComponent<SpriteRenderer>().sortingLayerName = "Background";
        Surfaces = Make("Surfaces", Room, 0, 0).transform;
        GameObject floor = MakeSprite("FloorSurfaceBottom", Surfaces, 0, -4.25f, 40.96f, 5.3f, -900);
        floor.AddComponent<FloorSurface>();
        Floor = floor.transform;
        LooseItems = Make("LooseItems", Room, 0, 0).transform;
        return Room;
    }

    public static void FinishRoom() {
        GameObject managers = Make("Managers", null, 0, 0);
        managers.AddComponent<SurfaceManager>();
        managers.AddComponent<InputController>();
        Utilities.Instance.name = "Utilities";
    }

    public static void BuildPark() {
        Transform room = BuildRoom();
        MakeItem<DraggableItem>("Ball", Floor, -3, -4, 1, 1);
        DragScene.Build(room);
        ToggleScene.Build(room);
        LightScene.Build(room);
        CharacterScene.Build(room);
        LakeScene.Build(room);
        SidewalkScene.Build(room);
        DataScene.Build(room);
        TravelScene.AddToPark(room);
        FinishRoom();
    }

    public static GameObject Make(string name, Transform parent, float x, float y) {
        GameObject go = new GameObject(name);
        go.transform.parent = parent;
        go.transform.position = new Vector3(x, y, 0);
        return go;
    }

    /// <summary>
    /// An object with a blank sprite of that size (named after the object) and a box collider of
    /// the same size.
    /// </summary>
    public static GameObject MakeSprite(string name, Transform parent, float x, float y, float width, float height, int order = 0) {
        GameObject go = Make(name, parent, x, y);
        SpriteRenderer renderer = go.AddComponent<SpriteRenderer>();
        renderer.sprite = Sprite.Create(name, width, height);
        renderer.sortingOrder = order;
        go.AddComponent<BoxCollider2D>().size = new Vector2(width, height);
        return go;
    }

    public static T MakeItem<T>(string name, Transform parent, float x, float y, float width, float height) where T : Component {
        return MakeSprite(name, parent, x, y, width, height).AddComponent<T>();
    }

    public static string Describe(GameObject go) {
        List<string> parts = new List<string>();
        foreach (Func<GameObject, string> describe in Describers) {
            string text = describe(go);
            if (!string.IsNullOrEmpty(text)) {
                parts.Add(text);
            }
        }
        return parts.Count > 0 ? string.Join(", ", parts) : null;
    }

    public static void Leave() {
        if (TravelObjectsHandler.Instance != null) {
            TravelObjectsHandler.Instance.OnLeaveScene();
        }
    }
}
