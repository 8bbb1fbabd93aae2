/*
 * Exercises the tap-driven toggles. ToggleSprite swaps between _On and _Off sprites with sounds.
 * ToggleRadio lets one radio play at a time and obeys the music setting. AnimatedSprite either
 * plays once forward and back or loops, and ToggleFlower switches once and removes grass. Tap,
 * also used by other test classes, sends a whole touch through the host's frames, and Playing
 * reports which clips are sounding under an object.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ToggleTests {
    /// <summary>A finger down and up on that world point, then a few frames.</summary>
    internal static void Tap(Vector3 world) {
        Vector2 screen = Camera.main.WorldToScreenPoint(world);
        Host.SetTouches(new Touch { fingerId = 0, phase = TouchPhase.Began, position = screen });
        Host.RunFrame();
        Host.SetTouches(new Touch { fingerId = 0, phase = TouchPhase.Ended, position = screen });
        Host.RunFrame();
        Host.SetTouches();
        // The extra tenth of a second lets sounds start and sprites change before the caller
        // checks them.
        Host.RunFor(0.1f);
    }

    internal static void Tap(string name) {
        Tap(GameObject.Find(name).transform.position);
    }

    /// <summary>The clips playing under the object.</summary>
    internal static string[] Playing(string name) {
        // Only playing sources count, so a sound that has finished or been stopped drops out of
        // the result.
        return GameObject.Find(name).GetComponentsInChildren<AudioSource>().Where(s => s.isPlaying).Select(s => s.clip.name).ToArray();
    }

    static string SpriteOf(string name) {
        return GameObject.Find(name).GetComponent<SpriteRenderer>().sprite.name;
    }

    [Fact]
    public void TapSwapsAToggleSpriteToItsOnSpriteAndBackWithItsSounds() {
        DragTests.BuildRoom(ToggleScene.Build);

        Tap("Window");
        Assert.Equal("Window_On", SpriteOf("Window"));
        Assert.Equal(new[] { "WindowOpen" }, Playing("Window"));
        // The collider's height follows the new sprite and is 2.4 once the window is on.
        Assert.Equal(2.4f, GameObject.Find("Window").GetComponent<BoxCollider2D>().size.y, 3);

        Tap("Window");
        Assert.Equal("Window_Off", SpriteOf("Window"));
        Assert.Equal(new[] { "WindowClose" }, Playing("Window"));
        Assert.Null(Host.LastException);
    }

    [Fact]
    public void OnlyOneRadioPlaysNoneWithoutMusicAndOneOnAtLoadWaits() {
        DragTests.BuildRoom(ToggleScene.Build);
        Tap("Radio1");
        Assert.Equal(new[] { "RadioSong1" }, Playing("Radio1"));
        Tap("Radio2");
        // Turning Radio2 on stops Radio1 and resets its toggled flag, so only one radio plays at a
        // time.
        Assert.Empty(Playing("Radio1"));
        Assert.False(GameObject.Find("Radio1").GetComponent<ToggleRadio>().hasBeenToggled);
        Assert.Equal(new[] { "RadioSong2" }, Playing("Radio2"));

        // musicAllowed is static and shared by all tests, so the finally block sets it back even
        // when an assert fails.
        AudioManager.musicAllowed = false;
        try {
            Tap("Radio1");
            Assert.Empty(Playing("Radio1"));
            Assert.Equal(new[] { "RadioSong2" }, Playing("Radio2"));
        }
        finally {
            AudioManager.musicAllowed = true;
        }

        Host.RegisterScene("ParkWithLake", () => {
            ParkScene.BuildRoom();
            ToggleScene.Build(ParkScene.Room);
            // Radio1 is marked as on before the room is finished, as if the scene were loaded with
            // it on.
            GameObject.Find("Radio1").GetComponent<ToggleRadio>().hasBeenToggled = true;
            ParkScene.FinishRoom();
        });
        Application.LoadLevel("ParkWithLake");
        Host.RunFor(1f);
        // After one second it is still silent, and by two seconds it plays. A radio that is on at
        // load therefore starts late instead of at once.
        Assert.Empty(Playing("Radio1"));
        Host.RunFor(1f);
        Assert.Equal(new[] { "RadioSong1" }, Playing("Radio1"));
    }

    [Fact]
    public void AnimatedSpritesPingPongLoopAndStopWhenInterrupted() {
        DragTests.BuildRoom(ToggleScene.Build);
        AnimatedSprite box = GameObject.Find("MoneyBox").GetComponent<AnimatedSprite>();

        box.ToggleState();
        // One toggle plays the frames forward to MoneyBox02 and stops there. The second toggle
        // plays them back to MoneyBox00.
        Host.RunFor(0.5f);
        Assert.Equal("MoneyBox02", SpriteOf("MoneyBox"));
        Assert.True(box.hasBeenToggled && !box.IsPlaying());
        box.ToggleState();
        Host.RunFor(0.5f);
        Assert.Equal("MoneyBox00", SpriteOf("MoneyBox"));
        Assert.False(box.hasBeenToggled);

        Tap("Windmill");
        HashSet<string> shown = new HashSet<string>();
        // Thirty frames are enough to see every looping frame. The set is sorted because the order
        // seen depends on timing.
        for (int i = 0; i < 30; i++) {
            Host.RunFrame();
            shown.Add(SpriteOf("Windmill"));
        }
        Assert.Equal(new[] { "Windmill01", "Windmill02", "Windmill03" }, shown.OrderBy(s => s).ToArray());
        Assert.Equal(new[] { "WindmillTurning" }, Playing("Windmill"));

        Tap("Windmill");
        // Interrupting the loop goes back to the first frame and swaps the turning sound for the
        // stop sound.
        Assert.Equal("Windmill00", SpriteOf("Windmill"));
        Assert.False(GameObject.Find("Windmill").GetComponent<AnimatedSprite>().IsPlaying());
        Assert.Equal(new[] { "WindmillStop" }, Playing("Windmill"));
    }

    [Fact]
    public void FlowerToggleIsOneWayAndRemovesTheGrassWithAPuff() {
        DragTests.BuildRoom(ToggleScene.Build);
        Tap("Flower");
        Assert.NotNull(GameObject.Find("GrasParticels"));
        // The second tap changes nothing, so the flower stays on.
        Tap("Flower");

        Assert.Equal("Flower_On", SpriteOf("Flower"));
        Assert.True(GameObject.Find("Flower").GetComponent<ToggleFlower>().hasBeenToggled);
        Assert.Null(GameObject.Find("Gras1"));
        Host.RunFor(2f);
        // The puff object is gone within two seconds.
        Assert.Null(GameObject.Find("GrasParticels"));
    }

    [Fact]
    public void SpriteNamesSwapOnAndOffAndAtlasFramesMatchTheBaseName() {
        DragTests.BuildRoom(room => {
            Sprite on = Sprite.Create("Lamp_On", 1, 1), off = Sprite.Create("Lamp_Off", 1, 1), plain = Sprite.Create("Plant", 1, 1);
            Host.SetResources("Graphics/Test_hd/Sheet", on, off, plain);
            foreach (Sprite sprite in new[] { on, plain }) {
                GameObject go = ParkScene.MakeSprite(sprite.name, null, 0, 0, 1, 1);
                go.GetComponent<SpriteRenderer>().sprite = sprite;
                // The resources are stored under the _hd path while the loader is given the SUFFIX
                // path. The lookup has to resolve SUFFIX to find the sheet.
                go.AddComponent<SpriteTextureLoader>().spritePath = "Graphics/Test_SUFFIX/Sheet";
                go.AddComponent<ToggleSprite>();
            }
        });

        GameObject.Find("Lamp_On").GetComponent<ToggleSprite>().ToggleState();
        GameObject.Find("Plant").GetComponent<ToggleSprite>().ToggleState();
        // The object keeps its original name, so Lamp_On now shows Lamp_Off. Plant has no On or
        // Off ending, so it keeps its sprite.
        Assert.Equal("Lamp_Off", SpriteOf("Lamp_On"));
        Assert.Equal("Plant", SpriteOf("Plant"));
    }
}
