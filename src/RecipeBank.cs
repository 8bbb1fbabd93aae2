using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Two edible items let go on each other become the item of their recipe (Resources/Data/Recipes.txt,
/// one a line: "first + second = prefab path"). The new item is made from its prefab where the
/// dragged one was let go, registered with TravelObjectsHandler as an item added to the scene that
/// remembers what it was combined from, and the two parts are taken out of the scene.
/// </summary>
public static class RecipeBank {
    static Dictionary<string, string> recipes;

    public static GameObject getCombineToRecipe(GameObject item, GameObject other) {
        string prefabPath;
        if (item == other || !Recipes().TryGetValue(Key(item.name, other.name), out prefabPath)) {
            return null;
        }
        GameObject prefab = Resources.Load<GameObject>(prefabPath);
        if (prefab == null) {
            Debug.LogError("Could not load recipe prefab " + prefabPath);
            return null;
        }

        GameObject combo = (GameObject)Object.Instantiate(prefab);
        combo.name = combo.name.Replace("(Clone)", string.Empty);
        combo.transform.position = item.transform.position;

        TravelObjectsHandler handler = TravelObjectsHandler.Instance;
        if (handler != null) {
            handler.HandleObjectSceneAddition(combo.GetComponent<DraggableItem>(), prefabPath);
        }
        DraggableItemData comboData = combo.GetComponent<DraggableItemData>();
        foreach (GameObject part in new GameObject[] { item, other }) {
            DraggableItemData partData = part.GetComponent<DraggableItemData>();
            if (handler != null && comboData != null && partData != null) {
                comboData.combinedFrom.Add(new List<string> { partData.uniqueID, partData.originalScene });
                handler.HandleObjectSceneRemoval(partData, false);
            }
            part.GetComponent<DraggableItem>().RemoveItemFromSurface();
            Object.Destroy(part);
        }
        return combo;
    }

    static string Key(string first, string second) {
        return string.CompareOrdinal(first, second) < 0 ? first + "+" + second : second + "+" + first;
    }

    static Dictionary<string, string> Recipes() {
        if (recipes == null) {
            recipes = new Dictionary<string, string>();
            TextAsset data = (TextAsset)Resources.Load("Data/Recipes", typeof(TextAsset));
            foreach (string line in data.text.Split('\n')) {
                string[] parts = line.Split('+', '=');
                if (!line.StartsWith("#") && parts.Length == 3) {
                    recipes[Key(parts[0].Trim(), parts[1].Trim())] = parts[2].Trim();
                }
            }
        }
        return recipes;
    }
}
