using UnityEngine;

/// <summary>
/// Helpers every scene shares: draw order from position, the graphics generation of the screen,
/// sprites made from atlases, and the sidewalk of the scene.
/// </summary>
public class Utilities : MonoBehaviour {

    public enum GraphicsGeneration { sd, hd, iPadhd }

    static Utilities instance;

    bool sidewalkVisible;
    SidewalkSurface sidewalkSurface;

    public static Utilities Instance {
        get {
            if (!instance) {
                instance = new GameObject("Utilities").AddComponent<Utilities>();
            }
            return instance;
        }
    }

    void Awake() {
        instance = this;
        this.SubscribeToEvent<Button.ButtonEvent>(OnButton);
    }

    // Follows the same button as SidewalkCharacterPositioner, which keeps its view flag to itself.
    void OnButton(Button.ButtonEvent e) {
        if (e.Name == "ToggleSideWalkView") {
            sidewalkVisible = !sidewalkVisible;
        }
    }

    /// <summary>
    /// Lower in the room draws in front: two orders for each 0.02 units of height, leaving the odd
    /// order above an item free for its water line. Rooms lie well within y = 20 to -50, whose
    /// orders stay under the 20 × screen height given to a held item.
    /// </summary>
    public int LayerOrderForPosition(Vector3 worldPosition) {
        return Mathf.RoundToInt((20f - worldPosition.y) * 50f) * 2;
    }

    public GraphicsGeneration GetGraphicsGeneration() {
        if (Screen.height <= 480) {
            return GraphicsGeneration.sd;
        }
        return Screen.height < 1536 ? GraphicsGeneration.hd : GraphicsGeneration.iPadhd;
    }

    public string TextureSuffix() {
        return GetGraphicsGeneration().ToString();
    }

    // The smallest screens get no ripples, drag water lines or float bob.
    public bool IsLowEndDevice() {
        return GetGraphicsGeneration() == GraphicsGeneration.sd;
    }

    public GameObject CreateGameObjectWithSprite(string atlasPath, string spriteName) {
        GameObject go = new GameObject(spriteName);
        go.AddComponent<SpriteRenderer>();
        SpriteTextureLoader loader = go.AddComponent<SpriteTextureLoader>();
        loader.spritePath = atlasPath;
        loader.spriteName = spriteName;
        loader.LoadSprite();
        return go;
    }

    public SidewalkSurface GetSidewalkSurface() {
        if (!sidewalkSurface) {
            GameObject go = GameObject.Find("SidewalkSurface");
            sidewalkSurface = go != null ? go.GetComponent<SidewalkSurface>() : null;
        }
        return sidewalkSurface;
    }

    public bool SidewalkIsVisible() {
        return sidewalkVisible;
    }

    public void AddedToSidewalk(DraggableItem item) {
        if (TravelObjectsHandler.Instance != null) {
            TravelObjectsHandler.Instance.OnAddedToSidewalk(item);
        }
        if (item.GetComponent<Character>() != null && Positioner() != null) {
            Positioner().AddCharacter(item.GetComponent<Character>());
        }
    }

    public void RemovedFromSidewalk(DraggableItem item) {
        if (TravelObjectsHandler.Instance != null) {
            TravelObjectsHandler.Instance.OnRemovedFromSidewalk(item);
        }
        if (item.GetComponent<Character>() != null && Positioner() != null) {
            Positioner().RemoveCharacter(item.GetComponent<Character>());
        }
    }

    SidewalkCharacterPositioner Positioner() {
        return FindObjectOfType<SidewalkCharacterPositioner>();
    }
}
