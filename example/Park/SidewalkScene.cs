using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The sidewalk below the room: the character picker area with the sidewalk (its tiles, and the
/// surface characters stand on), the wall between it and the room, and the positioner; the button
/// "ToggleSideWalkView" in the top left corner of the screen, which lowers the camera onto the
/// sidewalk; two characters waiting off screen on the sidewalk; a guitar on the floor.
/// </summary>
public static class SidewalkScene {

    public const float TileWidth = 5.12f;
    public const float TileHeight = 1.6f;

    public static void Build(Transform room) {
        Transform cam = Camera.main.transform;
        foreach (string suffix in System.Enum.GetNames(typeof(Utilities.GraphicsGeneration))) {
            Host.SetResources("Graphics/Backgrounds/CharacterPicker_Backgrounds/" + Application.loadedLevelName + "/" + suffix + "/",
                Sprite.Create("Sidewalk_1", TileWidth, TileHeight), Sprite.Create("Sidewalk_2", TileWidth, TileHeight),
                Sprite.Create("Sidewalk_3", TileWidth, TileHeight));
        }

        // The sidewalk's lower edge lies 10.5 below the room's middle, under a wall that reaches up
        // to the room's floor; the wall and the sidewalk are put in place by CharacterPickerArea.
        GameObject area = ParkScene.Make("CharacterPickerArea", null, cam.position.x, -10.5f + 4.155f);
        area.SetActive(false);
        float sidewalkY = -4.155f + TileHeight * 0.5f;
        float width = (RoomDimensions.Instance.Bounds.max.x - RoomDimensions.Instance.Bounds.min.x) * 2f;
        GameObject sidewalk = ParkScene.Make("Sidewalk", area.transform, 0, 0);
        sidewalk.transform.localPosition = new Vector3(0, sidewalkY, 0);
        sidewalk.AddComponent<BoxCollider2D>().size = new Vector2(width, TileHeight);
        sidewalk.AddComponent<Sidewalk>();
        sidewalk.AddComponent<DraggableSidewalk>();

        GameObject surface = ParkScene.Make("SidewalkSurface", area.transform, 0, 0);
        surface.transform.localPosition = new Vector3(0, sidewalkY, 0);
        surface.AddComponent<SidewalkSurface>().Sidewalk = sidewalk.GetComponent<Sidewalk>();

        GameObject wall = ParkScene.MakeSprite("Wall", area.transform, 0, 0, RoomDimensions.Instance.CameraWidth, 2.2f);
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
        CharacterScene.MakeCharacter<DraggableCharacter>("Fanna", surface.transform, feet.x - 14f, feet.y, 1f);
        CharacterScene.MakeCharacter<DraggableCharacter>("Gomez", surface.transform, feet.x + 14f, feet.y, 1f);

        // A guitar on the floor, for a character on the sidewalk to hold and play with a tap.
        GameObject guitar = ParkScene.MakeSprite("Guitar", ParkScene.Floor, 7.2f, -4.6f, 0.6f, 1.2f);
        AudioParams song = guitar.AddComponent<AudioParams>();
        song.soundEvent = AudioParams.SoundEvents.tap;
        song.clipName = "GuitarSong";
        song.loop = true;
        guitar.AddComponent<Instrument>();
        guitar.AddComponent<DraggableItem>();

        ParkScene.Describers.Add(Describe);
        if (!ParkScene.Describers.Contains(CharacterScene.Describe)) {
            ParkScene.Describers.Add(CharacterScene.Describe);
        }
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
