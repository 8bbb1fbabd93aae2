using UnityEngine;

/// <summary>
/// The lake, right of the room's first view: a polygon with its "BottomArea", a duck floating in
/// it and a stone beside it that sinks. Registers the lake shader, material and splash frames.
/// </summary>
public static class LakeScene {
    public static void Build(Transform room) {
        RegisterResources();
        // The lake's material takes the background light, so the scene needs a light manager.
        if (Object.FindObjectOfType<LightManager>() == null) {
            ParkScene.Make("LightManager", null, 0, 0).AddComponent<LightManager>();
        }
        LakeSurface lake = MakeLake(15.5f, -4.3f);
        ParkScene.MakeItem<DraggableItem>("Duck", lake.transform, 13.5f, -3.6f, 1f, 0.8f);
        ParkScene.MakeItem<DraggableItem>("Stone", ParkScene.Floor, 9.5f, -3f, 0.7f, 0.5f).shouldSink = true;
        ParkScene.Describers.Add(Describe);
    }

    /// <summary>
    /// A lake 8.6 wide at its far edge and 4.2 deep around (x, y); its bottom area is the near
    /// band 0.9 high.
    /// </summary>
    public static LakeSurface MakeLake(float x, float y) {
        GameObject go = ParkScene.Make("LakeSurface", ParkScene.Surfaces, x, y);
        SpriteRenderer renderer = go.AddComponent<SpriteRenderer>();
        renderer.sprite = Sprite.Create("LakeSurface", 8.6f, 4.2f);
        renderer.sortingOrder = -800;
        go.AddComponent<PolygonCollider2D>().points = new Vector2[] {
            new Vector2(-4.3f, 2.1f), new Vector2(4.3f, 2.1f), new Vector2(4f, -2.1f), new Vector2(-4f, -2.1f) };
        GameObject bottom = ParkScene.Make("BottomArea", go.transform, x, y);
        bottom.AddComponent<PolygonCollider2D>().points = new Vector2[] {
            new Vector2(-3.8f, -1.1f), new Vector2(3.8f, -1.1f), new Vector2(3.8f, -2f), new Vector2(-3.8f, -2f) };
        return go.AddComponent<LakeSurface>();
    }

    /// <summary>
    /// What the water needs: the lake shader (its material carries the shader's own name), the
    /// effect material, and the frames of the water line, drag ripples and splash circles.
    /// </summary>
    public static void RegisterResources() {
        Host.SetResource("Shaders/Sprites-In-Lake", new Shader("Sprites/Sprites-In-Lake"));
        Host.SetResource("Materials/LakeEffectMaterial", new Material(new Shader("Sprites/LakeEffect")));
        string atlas = "Graphics/Park/Animations_" + Utilities.Instance.TextureSuffix() + "/Animations_";
        Host.SetResources(atlas + "3",
            Frame("Character_WaterLine_00", 2.64f), Frame("Character_WaterLine_01", 2.64f),
            Frame("Character_WaterLine_Drag_00", 2.64f), Frame("Character_WaterLine_Drag_01", 2.64f),
            Frame("Character_WaterLineSplash_00", 2.64f), Frame("Character_WaterLineSplash_01", 2.64f),
            Frame("DragRipples1_00", 1.5f), Frame("DragRipples1_01", 1.5f));
        Host.SetResources(atlas + "4",
            Frame("Circles1_00", 2f), Frame("Circles1_01", 2f), Frame("Circles2_00", 2f), Frame("Circles2_01", 2f));
    }

    static Sprite Frame(string name, float width) {
        return Sprite.Create(name, width, 0.4f);
    }

    static string Describe(GameObject go) {
        DraggableItem item = go.GetComponent<DraggableItem>();
        if (item == null || !item.IsInTheWater()) {
            return null;
        }
        return item.ItemIsOnBottomOfLake() ? "on the lake bottom" : "floating";
    }
}
