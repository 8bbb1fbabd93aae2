using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An item let go on another item may be cooked by it (Resources/Data/StateChanges.txt, one a
/// line: "item + what cooks it = sprite of the new state"). The cooked item shows that sprite,
/// loaded through its SpriteTextureLoader.
/// </summary>
public static class StateChangeRecipeBank {
    static Dictionary<string, string> changes;

    /// <summary>
    /// Returns whether the item takes a new state; with onlyTest nothing is changed.
    /// </summary>
    public static bool testSetNewState(GameObject item, GameObject other, bool onlyTest) {
        GeneralItem generalItem = item.GetComponent<GeneralItem>();
        string spriteName;
        if (generalItem == null || generalItem.isCooked || !Changes().TryGetValue(item.name + "+" + other.name, out spriteName)) {
            return false;
        }
        if (onlyTest) {
            return true;
        }

        generalItem.isCooked = true;
        ShowSprite(item, spriteName);
        return true;
    }

    /// <summary>
    /// Shows the sprite of a cooked item's new state again (the first change listed for the
    /// item), for a cooked item put back from a save, which keeps only that it is cooked.
    /// </summary>
    public static void ShowCookedState(GameObject item) {
        foreach (KeyValuePair<string, string> change in Changes()) {
            if (change.Key.StartsWith(item.name + "+")) {
                ShowSprite(item, change.Value);
                return;
            }
        }
    }

    static void ShowSprite(GameObject item, string spriteName) {
        SpriteTextureLoader loader = item.GetComponent<SpriteTextureLoader>();
        if (loader != null) {
            loader.spritePath = loader.spritePath.Replace(loader.spriteName, string.Empty);
            loader.spriteName = spriteName;
            loader.LoadSprite();
        }
    }

    static Dictionary<string, string> Changes() {
        if (changes == null) {
            changes = new Dictionary<string, string>();
            TextAsset data = (TextAsset)Resources.Load("Data/StateChanges", typeof(TextAsset));
            foreach (string line in data.text.Split('\n')) {
                string[] parts = line.Split('+', '=');
                if (!line.StartsWith("#") && parts.Length == 3) {
                    changes[parts[0].Trim() + "+" + parts[1].Trim()] = parts[2].Trim();
                }
            }
        }
        return changes;
    }
}
