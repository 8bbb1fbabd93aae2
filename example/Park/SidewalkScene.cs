using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The sidewalk view, which goes with the camera: the character picker area with the sidewalk (its
/// tiles, and the surface characters stand on, at the bottom of the screen when shown), the wall and
/// the positioner; the button "ToggleSideWalkView" in the top left corner; two characters on the
/// sidewalk.
/// </summary>
public static class SidewalkScene {

    public const float TileWidth = 5.12f;
    public const float TileHeight = 1.2f;

    public static void Build(Transform room) {
        Transform cam = Camera.main.transform;
        foreach (string suffix in System.Enum.GetNames(typeof(Utilities.GraphicsGeneration))) {
            Host.SetResources("Graphics/Backgrounds/CharacterPicker_Backgrounds/" + Application.loadedLevelName + "/" + suffix + "/",
                Sprite.Create("Sidewalk_1", TileWidth, TileHeight), Sprite.Create("Sidewalk_2", TileWidth, TileHeight),
                Sprite.Create("Sidewalk_3", TileWidth, TileHeight));
        }

        // Laid out where it shows; the sidewalk keeps it below the screen until it is opened.
        GameObject area = new GameObject("CharacterPickerArea");
        area.SetActive(false);
        area.transform.parent = cam;
        area.transform.localPosition = new Vector3(0, -3.645f, 10f);

        float sidewalkY = -4.155f + TileHeight * 0.5f;
        float width = (RoomDimensions.Instance.Bounds.max.x - RoomDimensions.Instance.Bounds.min.x) * 2f;
        GameObject sidewalk = ParkScene.MakeSprite("Sidewalk", area.transform, 0, 0, width, TileHeight);
        sidewalk.transform.localPosition = new Vector3(0, sidewalkY, 0);
        sidewalk.GetComponent<SpriteRenderer>().sortingOrder = Utilities.Instance.LayerOrderForPosition(new Vector3(0, cam.position.y - 6.6f, 0)) - 1;
        sidewalk.AddComponent<Sidewalk>();
        sidewalk.AddComponent<DraggableSidewalk>();

        GameObject surface = ParkScene.Make("SidewalkSurface", area.transform, 0, 0);
        surface.transform.localPosition = new Vector3(0, sidewalkY, 0);
        surface.AddComponent<SidewalkSurface>().Sidewalk = sidewalk.GetComponent<Sidewalk>();

        GameObject wall = ParkScene.MakeSprite("Wall", area.transform, 0, 0, RoomDimensions.Instance.CameraWidth, 3f);
        Object.Destroy(wall.GetComponent<BoxCollider2D>());
        wall.AddComponent<Wall>();

        CharacterPickerArea picker = area.AddComponent<CharacterPickerArea>();
        picker.Wall = wall.GetComponent<Wall>();
        picker.Sidewalk = sidewalk.GetComponent<Sidewalk>();
        picker.SidewalkSurface = surface.GetComponent<SidewalkSurface>();
        area.AddComponent<SidewalkCharacterPositioner>();
        area.SetActive(true);

        GameObject button = ParkScene.MakeSprite("ToggleSideWalkView", cam, 0, 0, 1f, 1f, 20000);
        button.transform.localPosition = new Vector3(-9.5f, 6.9f, 10f);
        button.AddComponent<Button>();

        Vector3 feet = surface.transform.position;
        CharacterScene.MakeCharacter<DraggableCharacter>("Fanna", surface.transform, feet.x - 2f, feet.y, 1f);
        CharacterScene.MakeCharacter<DraggableCharacter>("Gomez", surface.transform, feet.x + 2f, feet.y, 1f);

        ParkScene.Describers.Add(Describe);
    }

    static string Describe(GameObject go) {
        SidewalkCharacterPositioner positioner = go.GetComponent<SidewalkCharacterPositioner>();
        if (positioner != null) {
            List<string> names = new List<string>();
            foreach (Character character in positioner.CharactersOnSidewalk) {
                names.Add(character.name);
            }
            return (Utilities.Instance.SidewalkIsVisible() ? "view shown" : "view hidden") + ", row: " + string.Join(" ", names.ToArray());
        }
        return null;
    }
}
