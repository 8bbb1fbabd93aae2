using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Characters: Bo and a baby on the floor (a second baby in the first view), two hats, a banana, a chair, a sofa and a bed, in the
/// part of the park left of the first view (drag the background to the right to see it). The
/// builders make every character the same way: feet at the pivot, a body, a head with a blinking
/// face, two arms with hands, two legs.
/// </summary>
public static class CharacterScene {

    public static void Build(Transform room) {
        MakeCharacter<DraggableCharacter>("Bo", ParkScene.Floor, -12.9f, -5.3f, 1f);
        MakeCharacter<DraggableBaby>("Baby", ParkScene.Floor, -10.75f, -5f, 0.55f);
        MakeCharacter<DraggableBaby>("Baby2", ParkScene.Floor, -3f, -6.7f, 0.55f);
        MakeHat("Chef_Hat", ParkScene.Floor, -16.2f, -5.4f);
        MakeHat("Party_Hat_1", ParkScene.Floor, -14.6f, -5.6f);
        ParkScene.MakeItem<DraggableItem>("Banana", ParkScene.Floor, -19.3f, -4.6f, 0.8f, 0.4f).isEdible = true;

        DragScene.MakeSurface<ChairSurface>("Chair", -19.3f, -6.8f, 1.8f, 1.6f).CharacterOffsetY = 0.9f;
        DragScene.MakeSurface<SofaSurface>("Sofa", -16.3f, -6.8f, 3f, 1.3f).CharacterOffsetY = 0.8f;
        DragScene.MakeSurface<BedSurface>("Bed", -12.3f, -6.8f, 3.4f, 1f);

        ParkScene.Describers.Add(Describe);
    }

    /// <summary>
    /// A character named name (its sprites are registered in its sheet) standing with its feet at
    /// (x, y) under parent; size scales every part.
    /// </summary>
    public static T MakeCharacter<T>(string name, Transform parent, float x, float y, float size) where T : DraggableCharacter {
        GameObject root = new GameObject(name);
        root.SetActive(false);
        T character = BuildCharacter<T>(root, size);
        root.transform.parent = parent;
        root.transform.position = new Vector3(x, y, 0);
        root.SetActive(true);
        return character;
    }

    /// <summary>
    /// Fills root (not yet awake: inactive, or a prefab) with the parts and components of a
    /// character named after it, and registers its sprite sheet.
    /// </summary>
    public static T BuildCharacter<T>(GameObject root, float size) where T : DraggableCharacter {
        string prefix = "Character_" + root.name;
        List<Sprite> sheet = new List<Sprite>();

        root.AddComponent<SpriteRenderer>().sprite = Blank(prefix + "_Shadow", 1.6f * size, 0.3f * size, sheet);
        BoxCollider2D box = root.AddComponent<BoxCollider2D>();
        box.size = new Vector2(1.6f, 3.6f) * size;
        box.center = new Vector2(0, 1.8f) * size;
        Transform pivots = new GameObject("PivotTransforms").transform;
        pivots.parent = root.transform;
        pivots.localPosition = Vector3.zero;

        SpriteRenderer body = Part(root.transform, prefix + "_Body", 0, 1.8f * size, 1.4f * size, 1.6f * size, 2, sheet);
        Limb(root.transform, pivots, prefix + "_LeftLeg", -0.35f, 1f, 1f, 1, size, sheet);
        Limb(root.transform, pivots, prefix + "_RightLeg", 0.35f, 1f, 1f, 1, size, sheet);
        Limb(root.transform, pivots, prefix + "_LeftArm", -0.9f, 2.5f, 1.2f, 3, size, sheet);
        Limb(root.transform, pivots, prefix + "_RightArm", 0.9f, 2.5f, 1.2f, 3, size, sheet);
        Hand(root.transform, prefix + "_LeftHand", -0.9f, true, size);
        Hand(root.transform, prefix + "_RightHand", 0.9f, false, size);

        SpriteRenderer head = Part(root.transform, prefix + "_Head", 0, 3.1f * size, 1.4f * size, 1.1f * size, 4, sheet);
        head.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(1.4f, 1.1f) * size;
        head.gameObject.AddComponent<CharacterHeadSurface>().mouthPosition = new Vector2(0, -0.3f * size);
        SpriteRenderer face = Part(head.transform, prefix + "_Face", 0, 0, 1f * size, 0.6f * size, 5, sheet);
        face.sprite = Blank(prefix + "_Face_Default", 1f * size, 0.6f * size, sheet);
        Blank(prefix + "_Face_Blink", 1f * size, 0.6f * size, sheet);
        foreach (string suffix in System.Enum.GetNames(typeof(Utilities.GraphicsGeneration))) {
            Host.SetResources("Graphics/Characters/" + root.name + "_" + suffix + "/" + prefix, sheet.ToArray());
        }

        T draggable = root.AddComponent<T>();
        draggable.body = body;
        root.AddComponent<Character>();
        root.AddComponent<EyeBlink>().OpenEyesSpriteRenderer = face;
        return draggable;
    }

    /// <summary>
    /// A hat standing on its brim at (x, bottomY), with a hat surface on its top.
    /// </summary>
    public static DraggableHat MakeHat(string name, Transform parent, float x, float bottomY) {
        DraggableHat hat = ParkScene.MakeItem<DraggableHat>(name, parent, x, bottomY + 0.3f, 1.4f, 0.6f);
        hat.gameObject.AddComponent<HatSurface>();
        foreach (string suffix in System.Enum.GetNames(typeof(Utilities.GraphicsGeneration))) {
            Host.SetResources("Graphics/Accessories/Hats_" + suffix + "/Hats_1", hat.GetComponent<SpriteRenderer>().sprite);
        }
        return hat;
    }

    static Sprite Blank(string name, float width, float height, List<Sprite> sheet) {
        Sprite sprite = Sprite.Create(name, width, height);
        sheet.Add(sprite);
        return sprite;
    }

    static SpriteRenderer Part(Transform parent, string name, float x, float y, float width, float height, int order, List<Sprite> sheet) {
        GameObject go = new GameObject(name);
        go.transform.parent = parent;
        go.transform.localPosition = new Vector3(x, y, 0);
        SpriteRenderer renderer = go.AddComponent<SpriteRenderer>();
        renderer.sprite = Blank(name, width, height, sheet);
        renderer.sortingOrder = order;
        return renderer;
    }

    /// <summary>
    /// An arm or a leg hanging from its pivot at (x, top), swinging at most 60 degrees either way.
    /// </summary>
    static FollowLimb Limb(Transform root, Transform pivots, string name, float x, float top, float length, int order, float size, List<Sprite> sheet) {
        SpriteRenderer limb = Part(root, name, x * size, (top - length * 0.5f) * size, 0.35f * size, length * size, order, sheet);
        Transform pivot = new GameObject(name + "_Pivot").transform;
        pivot.parent = pivots;
        pivot.localPosition = new Vector3(x, top, 0) * size;
        FollowLimb follow = limb.gameObject.AddComponent<FollowLimb>();
        follow.PivotTransform = pivot;
        follow.MaxCWAngleDeviation = 60f;
        follow.MaxACWAngleDeviation = 60f;
        return follow;
    }

    /// <summary>
    /// A hand at the lower end of the arm at x (arms hang from 2.5 and are 1.2 long). Hands are
    /// children of the character, as a scene file has them, and Character keeps them at their arms.
    /// </summary>
    static void Hand(Transform root, string name, float x, bool left, float size) {
        GameObject hand = new GameObject(name);
        hand.transform.parent = root;
        hand.transform.localPosition = new Vector3(x, 1.3f, 0) * size;
        hand.AddComponent<BoxCollider2D>().size = new Vector2(0.8f, 0.8f) * size;
        hand.AddComponent<CharacterHandSurface>().leftHand = left;
    }

    internal static string Describe(GameObject go) {
        Character character = go.GetComponent<Character>();
        if (character != null) {
            List<string> parts = new List<string>();
            parts.Add("left hand: " + (character.ItemInLeftHand ? character.ItemInLeftHand.name : "-"));
            parts.Add("right hand: " + (character.ItemInRightHand ? character.ItemInRightHand.name : "-"));
            HatSurface hat = character.TopHatSurface();
            if (hat != null) {
                parts.Add("top hat: " + hat.name);
            }
            if (character.isSleeping) {
                parts.Add("asleep");
            }
            if (character.isSittingDown) {
                parts.Add("sitting");
            }
            if (character.IsWalking) {
                parts.Add("walking");
            }
            return string.Join(", ", parts.ToArray());
        }
        FollowLimb limb = go.GetComponent<FollowLimb>();
        if (limb != null) {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "angle={0:F0}", go.transform.localEulerAngles.z);
        }
        ChairSurface chair = go.GetComponent<ChairSurface>();
        if (chair != null && !(chair is SofaSurface)) {
            return chair.taken ? "taken" : "free";
        }
        BedSurface bed = go.GetComponent<BedSurface>();
        if (bed != null) {
            return bed.taken ? "taken" : "free";
        }
        return null;
    }
}
