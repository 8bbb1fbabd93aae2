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
        SpriteTextureLoader loader = item.GetComponent<SpriteTextureLoader>();
        if (loader != null) {
            loader.spritePath = loader.spritePath.Replace(loader.spriteName, string.Empty);
            loader.spriteName = spriteName;
            loader.LoadSprite();
        }
        return true;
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
