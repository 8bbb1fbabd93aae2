/*
 * Builds the park's tap-to-toggle objects and the blank sprite sheets they draw from. Build first
 * fills the sprites dictionary and stores the sheets as Host resources through Register, then
 * creates each object with SheetSprite or ParkScene.MakeSprite, adds toggle, sound, surface and
 * tappable or draggable components, and finally adds Describe to ParkScene.Describers. SheetSprite
 * and the money box read sprites by name, so the Register calls must come first; a name that was
 * never registered throws KeyNotFoundException. Order, also used by LightScene, turns a sprite's
 * center and height into a sorting order taken at its bottom edge.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tap to toggle: a window (toggle sprite), a fountain (particles), a windmill (looping animation),
/// a door in front of a cupboard, a flower with grass, two radios, a TV on a table with a movie
/// disc, a money box with a coin, a curtain, a water tap on the wall and a bell that rings when
/// tapped. Their state sprites and frames are blank sprites in sheets.
/// </summary>
public static class ToggleScene {
    /// <summary>
    /// The path keeps its SUFFIX placeholder: Register stores resources under it with "hd" put in,
    /// while Loader hands the path to loaders unchanged.
    /// </summary>
    public const string Sheet = "Graphics/Park_SUFFIX/Toggles";
    /// <summary>
    /// The trailing slash lets a sheet name be appended, as in Frames + "Windmill".
    /// </summary>
    public const string Frames = "Graphics/Park_SUFFIX/Animations/";

    /// <summary>
    /// Every registered sprite by name; a later sheet with the same name would replace the earlier
    /// entry.
    /// </summary>
    static Dictionary<string, Sprite> sprites;

    public static void Build(Transform room) {
        // A fresh dictionary on every Build drops the sprites of any earlier build.
        sprites = new Dictionary<string, Sprite>();
        // The arguments are name, width, height triples. Windmill00 and MoneyBox00, the first
        // frames, sit in the toggles sheet, while their later frames go into the animation sheets.
        Register(Sheet, "Window_Off", 2f, 2f, "Window_On", 2f, 2.4f, "Door_Off", 2f, 3f, "Door_On", 0.6f, 3f,
            "Flower_Off", 0.6f, 1f, "Flower_On", 0.8f, 1.2f, "TV_Off", 2.4f, 1.8f, "TV_On", 2.4f, 1.8f,
            "Windmill00", 1.6f, 2.4f, "MoneyBox00", 1.2f, 1f, "Curtain_Off", 2f, 2.4f, "Curtain_On", 0.8f, 2.4f);
        Register(Frames + "Windmill", "Windmill01", 1.6f, 2.4f, "Windmill02", 1.6f, 2.4f, "Windmill03", 1.6f, 2.4f,
            "Windmill_Shadow", 1.6f, 0.4f);
        Register(Frames + "MoneyBox", "MoneyBox01", 1.2f, 1.1f, "MoneyBox02", 1.2f, 1.2f);
        Host.SetResource("Graphics/Movies/MovieDisc", Sprite.Create("MovieDisc_Movie", 2f, 1.4f));

        // With the 2 by 2 Window_Off sprite at y 2.5, the order is taken at y 1.5.
        GameObject window = SheetSprite("Window", "Window_Off", 2f, 2.5f);
        window.AddComponent<ToggleSprite>();
        Sound(window, AudioParams.SoundEvents.toggleOn, "WindowOpen", false);
        Sound(window, AudioParams.SoundEvents.toggleOff, "WindowClose", false);
        window.AddComponent<TappableItem>();

        GameObject fountain = ParkScene.MakeSprite("Fountain", ParkScene.Floor, 4.5f, 1.5f, 1.2f, 1.6f, Order(1.5f, 1.6f));
        // The spray child is created and stopped before ToggleParticles goes onto the fountain.
        ParkScene.Make("Spray", fountain.transform, 4.5f, 2.5f).AddComponent<ParticleSystem>().Stop();
        fountain.AddComponent<ToggleParticles>();
        Sound(fountain, AudioParams.SoundEvents.toggleOn, "FountainWater", true);
        fountain.AddComponent<TappableItem>();

        GameObject windmill = SheetSprite("Windmill", "Windmill00", 7f, 2.5f);
        AnimatedSprite spin = windmill.AddComponent<AnimatedSprite>();
        spin.loop = true;
        // This gives "Graphics/Park_hd/Animations/Windmill", the same key Register used for the
        // windmill frames.
        spin.hdAnimAtlasPath = Frames.Replace("SUFFIX", "hd") + "Windmill";
        Sound(windmill, AudioParams.SoundEvents.toggleOn, "WindmillTurning", true);
        Sound(windmill, AudioParams.SoundEvents.toggleOnOff, "WindmillStop", false);
        windmill.AddComponent<TappableItem>();

        DragScene.MakeSurface<ShelfSurface>("Cupboard", -0.3f, 0.3f, 1.6f, 0.4f);
        GameObject door = SheetSprite("Door", "Door_Off", -0.3f, 1.4f);
        door.AddComponent<ToggleSprite>();
        Sound(door, AudioParams.SoundEvents.toggleOn, "DoorOpen", false);
        Sound(door, AudioParams.SoundEvents.toggleOff, "DoorClose", false);
        TappableDoorItem doorItem = door.AddComponent<TappableDoorItem>();
        // The open collider matches the 0.6 by 3 Door_On sprite and is shifted 0.7 left of the
        // door's center.
        doorItem.openColliderCenter = new Vector2(-0.7f, 0f);
        doorItem.openColliderSize = new Vector2(0.6f, 3f);

        GameObject flower = SheetSprite("Flower", "Flower_Off", 1f, -2.6f);
        // The grass children keep no enabled collider, so the flower's own collider is the only
        // one of the three.
        ParkScene.MakeSprite("Gras1", flower.transform, 0.8f, -3f, 0.5f, 0.3f).GetComponent<BoxCollider2D>().enabled = false;
        ParkScene.MakeSprite("Gras2", flower.transform, 1.2f, -3f, 0.5f, 0.3f).GetComponent<BoxCollider2D>().enabled = false;
        flower.AddComponent<ToggleFlower>();
        Sound(flower, AudioParams.SoundEvents.toggleOn, "FlowerPop", false);
        flower.AddComponent<TappableItem>();

        Radio("Radio1", "RadioSong1", 2.7f);
        Radio("Radio2", "RadioSong2", 3.9f);

        DragScene.MakeSurface<TabletopSurface>("TVTable", 7f, -2.4f, 3.2f, 0.6f);
        GameObject tv = SheetSprite("TV", "TV_Off", 7f, -0.9f);
        // SheetSprite put the TV under the floor; here it is moved under ParkScene.Surfaces.
        tv.transform.parent = ParkScene.Surfaces;
        // The picture is drawn one order above the TV.
        GameObject picture = ParkScene.MakeSprite("Picture", tv.transform, 7f, -0.8f, 2f, 1.4f, tv.GetComponent<SpriteRenderer>().sortingOrder + 1);
        picture.GetComponent<BoxCollider2D>().enabled = false;
        tv.AddComponent<TVSurface>();
        tv.AddComponent<ToggleTV>();
        Sound(tv, AudioParams.SoundEvents.toggleOn, "TVNoise", true);
        Sound(tv, AudioParams.SoundEvents.toggleOff, "TVOff", false);
        tv.AddComponent<TappableItem>();
        ParkScene.MakeItem<DraggableMovieDisc>("MovieDisc", ParkScene.Floor, 5.2f, -3.6f, 0.6f, 0.6f);

        MoneySurface box = DragScene.MakeSurface<MoneySurface>("MoneyBox", 4.8f, -6.6f, 1.2f, 1f);
        // The sprite must be set before Loader, which reads the renderer's current sprite name.
        box.GetComponent<SpriteRenderer>().sprite = sprites["MoneyBox00"];
        Loader(box.gameObject);
        // This resolves to "Graphics/Park_hd/Animations/MoneyBox", the sheet registered for the
        // money box frames.
        box.gameObject.AddComponent<AnimatedSprite>().hdAnimAtlasPath = Frames.Replace("SUFFIX", "hd") + "MoneyBox";
        ParkScene.MakeItem<DraggableMoney>("Coin", ParkScene.Floor, 3.2f, -5.6f, 0.4f, 0.4f);

        // A curtain whose collider was sized by hand, narrower than its drawn-open sprite.
        GameObject curtain = SheetSprite("Curtain", "Curtain_Off", -5f, 2f);
        // The size is set after SheetSprite, so it replaces the collider size MakeSprite gave it;
        // Curtain_Off itself is 2 by 2.4.
        curtain.GetComponent<BoxCollider2D>().size = new Vector2(1.6f, 2.4f);
        curtain.AddComponent<ToggleSprite>();
        curtain.AddComponent<TappableItem>();

        GameObject tap = ParkScene.MakeSprite("Tap", ParkScene.Floor, -9f, 0.5f, 0.8f, 0.6f, Order(0.5f, 0.6f));
        // The tap only switches logic and sounds; no sprite or particles change.
        tap.AddComponent<ToggleLogic>();
        Sound(tap, AudioParams.SoundEvents.toggleOn, "WaterRunning", true);
        Sound(tap, AudioParams.SoundEvents.toggleOff, "WaterStop", false);
        tap.AddComponent<TappableItem>();

        GameObject bell = ParkScene.MakeSprite("Bell", ParkScene.Floor, 9.7f, -3.9f, 0.5f, 0.6f);
        // The bell plays its sound on the tap event and is draggable rather than tappable.
        Sound(bell, AudioParams.SoundEvents.tap, "BellRing", false);
        bell.AddComponent<DraggableItem>();

        ParkScene.Describers.Add(Describe);
    }

    /// <summary>
    /// A sheet of blank sprites at path (with "hd" for the suffix): name, width, height, ...
    /// </summary>
    static void Register(string path, params object[] spec) {
        List<Object> sheet = new List<Object>();
        for (int i = 0; i < spec.Length; i += 3) {
            Sprite sprite = Sprite.Create((string)spec[i], (float)spec[i + 1], (float)spec[i + 2]);
            sprites[sprite.name] = sprite;
            sheet.Add(sprite);
        }
        Host.SetResources(path.Replace("SUFFIX", "hd"), sheet.ToArray());
    }

    /// <summary>
    /// An object showing a sprite of the toggles sheet (with a loader for it), drawn by where its
    /// bottom stands. It stands under the floor, as every saved object has a parent that is saved.
    /// Toggles go on before the item, whose Awake looks them up.
    /// </summary>
    static GameObject SheetSprite(string name, string spriteName, float x, float y) {
        Sprite sprite = sprites[spriteName];
        // For Window_Off, 2 by 2 at y 2.5, the object gets size 2 by 2 and the order for y 1.5.
        GameObject go = ParkScene.MakeSprite(name, ParkScene.Floor, x, y, sprite.bounds.size.x, sprite.bounds.size.y, Order(y, sprite.bounds.size.y));
        go.GetComponent<SpriteRenderer>().sprite = sprite;
        Loader(go);
        return go;
    }

    /// <summary>
    /// Only the bottom y matters, because x is always 0: Order(2.5f, 2f) asks for the order at y
    /// 1.5.
    /// </summary>
    public static int Order(float y, float height) {
        return Utilities.Instance.LayerOrderForPosition(new Vector3(0, y - height * 0.5f, 0));
    }

    static void Loader(GameObject go) {
        SpriteTextureLoader loader = go.AddComponent<SpriteTextureLoader>();
        loader.spritePath = Sheet;
        // The renderer must already hold a sprite, or reading its name throws
        // NullReferenceException.
        loader.spriteName = go.GetComponent<SpriteRenderer>().sprite.name;
    }

    static void Sound(GameObject item, AudioParams.SoundEvents soundEvent, string clip, bool loop) {
        AudioParams p = item.AddComponent<AudioParams>();
        p.soundEvent = soundEvent;
        p.clipName = clip;
        p.loop = loop;
    }

    static void Radio(string name, string music, float x) {
        GameObject radio = ParkScene.MakeSprite(name, ParkScene.Floor, x, -3.3f, 0.9f, 0.6f);
        // The radio gets a bare AudioParams with no event or clip; its song name is kept on
        // ToggleRadio.
        radio.AddComponent<AudioParams>();
        radio.AddComponent<ToggleRadio>().musicName = music;
        radio.AddComponent<DraggableItem>();
    }

    /// <summary>
    /// Collects "on" or "off" for toggles, "open" or "closed" for the door, the collider size and
    /// center x for sprite toggles, the TV's disc, and "hidden" for a disabled renderer. It returns
    /// null when none applies.
    /// </summary>
    static string Describe(GameObject go) {
        List<string> parts = new List<string>();
        BaseToggleSprite toggle = go.GetComponent<BaseToggleSprite>();
        // The sun is left out here because LightScene describes it as day or night.
        if (toggle != null && !(toggle is ToggleSun)) {
            parts.Add(toggle.hasBeenToggled ? "on" : "off");
        }
        if (go.GetComponent<TappableDoorItem>() != null) {
            parts.Add(go.GetComponent<TappableDoorItem>().isOpen ? "open" : "closed");
        }
        if (toggle is ToggleSprite && !(toggle is ToggleSun)) {
            BoxCollider2D box = go.GetComponent<BoxCollider2D>();
            parts.Add("collider " + box.size.x.ToString("0.0") + "x" + box.size.y.ToString("0.0") + " at " + box.center.x.ToString("0.0"));
        }
        if (go.GetComponent<TVSurface>() != null) {
            DraggableMovieDisc disc = go.GetComponent<TVSurface>().CurrentDisc();
            parts.Add(disc != null ? "playing " + disc.name : "no disc");
        }
        SpriteRenderer renderer = go.GetComponent<SpriteRenderer>();
        if (renderer != null && !renderer.enabled) {
            parts.Add("hidden");
        }
        return parts.Count > 0 ? string.Join(", ", parts.ToArray()) : null;
    }
}
