/*
 * Drives the sidewalk character view with simulated touches and frames on a test host. A button
 * opens and closes the view. SidewalkCharacterPositioner keeps characters in a row of slots
 * ordered by x. DraggableSidewalk scrolls the row and wraps its tiles. RoomDimensions derives the
 * room size from the camera and background. Each test rebuilds the room with SidewalkScene, which
 * starts with Fanna and Gomez on the sidewalk, and the helpers add characters and read the row
 * order by name.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SidewalkTests {
    static SidewalkCharacterPositioner BuildRoom() {
        DragTests.BuildRoom(SidewalkScene.Build);
        return DragTests.Find<SidewalkCharacterPositioner>("CharacterPickerArea");
    }

    static void TapButton() {
        // Touches are given in screen pixels, so the button's world position is converted first.
        Vector2 button = Camera.main.WorldToScreenPoint(GameObject.Find("ToggleSideWalkView").transform.position);
        foreach (TouchPhase phase in new[] { TouchPhase.Began, TouchPhase.Ended }) {
            Host.SetTouches(new Touch { fingerId = 0, phase = phase, position = button });
            Host.RunFrame();
        }
        // Clearing the touches afterwards keeps the ended touch from being seen again in later
        // frames.
        Host.SetTouches();
    }

    static Character AddCharacter(string name, float x) {
        Transform surface = GameObject.Find("SidewalkSurface").transform;
        Character character = CharacterScene.MakeCharacter<DraggableCharacter>(name, surface, x, surface.position.y, 1f).GetComponent<Character>();
        // One frame lets the new character register with the positioner before the test reads the
        // row.
        Host.RunFrame();
        return character;
    }

    static string[] Names(SidewalkCharacterPositioner positioner) {
        return positioner.CharactersOnSidewalk.Select(c => c.name).ToArray();
    }

    [Fact]
    public void ButtonOpensTheViewAndTheCharactersWalkToTheirSlots() {
        SidewalkCharacterPositioner positioner = BuildRoom();
        Character fanna = DragTests.Find<Character>("Fanna"), gomez = DragTests.Find<Character>("Gomez");

        TapButton();
        // Half a second in, the view is open and both characters are still on their way.
        Host.RunFor(0.5f);
        Assert.True(Utilities.Instance.SidewalkIsVisible() && fanna.IsWalking && gomez.IsWalking);
        Host.RunFor(4f);

        // Four more seconds later both are in place. Two slots 3.5 apart, centred on zero, give
        // -1.75 and 1.75, and the camera has moved down to -3.
        Assert.Equal(new[] { "Fanna", "Gomez" }, Names(positioner));
        Assert.False(fanna.IsWalking || gomez.IsWalking);
        Assert.Equal(new[] { -1.75f, 1.75f }, new[] { fanna.transform.localPosition.x, gomez.transform.localPosition.x });
        Assert.Equal(-3f, Camera.main.transform.position.y, 3);

        TapButton();
        Host.RunFor(6f);
        // Closing sends the characters off to either side past ±10.24, which is half the 20.48
        // camera width, so they end up off screen. The camera returns to 0.
        Assert.True(fanna.transform.position.x < -10.24f && gomez.transform.position.x > 10.24f);
        Assert.Equal(0f, Camera.main.transform.position.y, 3);
        Assert.Null(Host.LastException);
    }

    [Fact]
    public void ButtonOpensTheViewInASceneWithoutTheDraggableSidewalk() {
        DragTests.BuildRoom(room => {
            SidewalkScene.Build(room);
            // Even without DraggableSidewalk, the button must open the view without an exception.
            Object.DestroyImmediate(GameObject.Find("Sidewalk").GetComponent<DraggableSidewalk>());
        });

        TapButton();
        Host.RunFor(0.5f);

        Assert.Null(Host.LastException);
        Assert.True(DragTests.Find<Character>("Fanna").IsWalking);
    }

    [Fact]
    public void TilesThatTheFolderLookupMissesAreLoadedByTheirOwnPaths() {
        DragTests.BuildRoom(room => {
            // Only per-tile paths are set, under the folder built from the scene name and texture
            // suffix. The folder lookup therefore finds nothing, and each tile must be loaded from
            // its own path.
            string folder = "Graphics/Backgrounds/CharacterPicker_Backgrounds/" + Application.loadedLevelName + "/" + Utilities.Instance.TextureSuffix() + "/";
            for (int i = 1; i <= 3; i++) {
                Host.SetResource(folder + "Sidewalk_" + i, Sprite.Create("Tile" + i, SidewalkScene.TileWidth, SidewalkScene.TileHeight));
            }
            ParkScene.Make("Sidewalk", room, 0, -9f).AddComponent<Sidewalk>();
        });

        Assert.Null(Host.LastException);
        Assert.Equal("Tile1", GameObject.Find("SpriteRenderer0").GetComponent<SpriteRenderer>().sprite.name);
    }

    [Fact]
    public void AddCharacterKeepsTheRowInOrderOfX() {
        SidewalkCharacterPositioner positioner = BuildRoom();
        Character bo = AddCharacter("Bo", 0f);
        AddCharacter("Nova", -20f);
        // Bo at x 0 falls between Fanna and Gomez, and Nova at -20 goes first. Moving Bo to x 30
        // and adding him again re-sorts him to the end instead of adding a second entry.
        Assert.Equal(new[] { "Nova", "Fanna", "Bo", "Gomez" }, Names(positioner));

        bo.transform.position = new Vector3(30f, bo.transform.position.y, 0);
        positioner.AddCharacter(bo);
        Assert.Equal(new[] { "Nova", "Fanna", "Gomez", "Bo" }, Names(positioner));
        // The four slots are 3.5 apart and centred on zero.
        Assert.Equal(new[] { -5.25f, -1.75f, 1.75f, 5.25f }, positioner.CharactersOnSidewalk.Select(c => c.SidewalkPosition.x).ToArray());
    }

    [Fact]
    public void RemovedCharacterLeavesAGapOnlyWhileTheViewIsClosed() {
        SidewalkCharacterPositioner positioner = BuildRoom();
        Character bo = AddCharacter("Bo", 0f);
        Character fanna = DragTests.Find<Character>("Fanna"), gomez = DragTests.Find<Character>("Gomez");
        positioner.RemoveCharacter(bo);
        // While the view is closed the slots stay as they were for three characters, -3.5, 0 and
        // 3.5. Bo's middle slot is left empty.
        Assert.Equal(new[] { -3.5f, 3.5f }, new[] { fanna.SidewalkPosition.x, gomez.SidewalkPosition.x });

        TapButton();
        Host.RunFor(4f);
        positioner.RemoveCharacter(fanna);
        // With the view open the row closes up at once: Gomez alone gets slot 0 and walks to it.
        Assert.Equal(0f, gomez.SidewalkPosition.x);
        Assert.True(gomez.IsWalking);
        Host.RunFor(1f);
        Assert.Equal(0f, gomez.transform.localPosition.x, 3);
    }

    [Fact]
    public void DraggingAWideRowWrapsTheEndTileAround() {
        SidewalkCharacterPositioner positioner = BuildRoom();
        for (int i = 0; i < 6; i++) {
            // Together with Fanna and Gomez this makes eight characters.
            AddCharacter("Extra" + i, i);
        }
        Transform tiles = GameObject.Find("Sidewalk").transform;
        Transform last = tiles.Cast<Transform>().Last();
        // At rest the last tile sits at 10.24, the right edge of the screen.
        Assert.Equal(10.24f, last.position.x, 2);
        DraggableSidewalk sidewalk = tiles.GetComponent<DraggableSidewalk>();

        sidewalk.DragStarted(new Vector2(100, 20), 0);
        // The finger moves 500 pixels, which is 10 units at 50 pixels per unit. The row still
        // stops at half its overflow.
        sidewalk.DragMoved(new Vector2(600, 20), 1f / 60f, 0);
        Host.RunFrame();

        // Eight characters make a row of 28, 7.52 wider than the screen: it moves half of that.
        Assert.Equal(3.76f, tiles.position.x, 2);
        // Moving right has uncovered the left side, so the last tile has wrapped round from the
        // right end to the left of the row.
        Assert.Equal(3.76f - 10.24f - 5.12f, last.position.x, 2);

        // Two fewer make a row only 0.52 wider than the screen: the row, now outside its limits,
        // does not move against a finger going right, and comes back in with one going left.
        positioner.RemoveCharacter(DragTests.Find<Character>("Extra0"));
        positioner.RemoveCharacter(DragTests.Find<Character>("Extra1"));
        sidewalk.DragStarted(new Vector2(600, 20), 0);
        sidewalk.DragMoved(new Vector2(610, 20), 1f / 60f, 0);
        Host.RunFrame();
        Assert.Equal(3.76f, tiles.position.x, 2);
        sidewalk.DragMoved(new Vector2(500, 20), 1f / 60f, 0);
        Host.RunFrame();
        // 110 pixels left at 50 pixels per unit is 2.2, so 3.76 becomes 1.56. That is still beyond
        // the new limit of 0.26, half of 0.52.
        Assert.Equal(1.56f, tiles.position.x, 2);
    }

    [Fact]
    public void RoomSizeAndTheSidewalkAndWallPlacesComeFromCameraAndBackground() {
        BuildRoom();
        RoomDimensions room = RoomDimensions.Instance;
        Assert.Equal(50f, room.PixelsPerUnit, 3);
        Assert.Equal(20.48f, room.CameraWidth, 3);
        // The bounds span 40.96 by 15.36, twice the camera's width.
        Assert.Equal(new Vector3(-20.48f, -7.68f, 0), room.Bounds.min);
        Assert.Equal(new Vector3(20.48f, 7.68f, 0), room.Bounds.max);

        // The sidewalk's local y is -4.155 plus half a tile height. The wall's y plus half its
        // height comes to -6.73.
        Assert.Equal(-4.155f + SidewalkScene.TileHeight / 2, GameObject.Find("Sidewalk").transform.localPosition.y, 3);
        Transform wall = GameObject.Find("Wall").transform;
        Assert.Equal(-6.73f, wall.position.y + wall.GetComponent<Wall>().Height / 2, 3);
    }
}
