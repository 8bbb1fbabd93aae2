using UnityEngine;

/// <summary>
/// Drinks, recipes, cooking and the cash register, at the left end of the room: a jug of juice and
/// an empty pop bottle (it sinks, and comes out of the lake full of water), bread and cheese (a sandwich recipe), an egg and a frying pan that cooks it,
/// and a counter with a cash register whose bar code reader beeps at items dragged over it.
/// </summary>
public static class DataScene {
    public const string FoodSprites = "Graphics/Food_SUFFIX/";

    public static void Build(Transform room) {
        AddFoodSprite("Cola", 0.6f, 0.8f);
        AddFoodSprite("Cola_Empty", 0.6f, 0.8f);
        AddFoodSprite("Egg", 0.6f, 0.8f);
        AddFoodSprite("Egg_Fried", 0.8f, 0.4f);
        AddFoodSprite("Sandwich", 1f, 0.6f);
        Host.CreatePrefab("Prefabs/Food/Sandwich", go => MakeFood(go, "Sandwich", 1f, 0.6f).isEdible = true);

        Transform counter = DragScene.MakeSurface<TabletopSurface>("Counter", -17f, -2.6f, 4f, 0.6f).transform;
        ParkScene.MakeSprite("CashRegister", counter, -18.1f, -1.4f, 1.4f, 1.2f);
        GameObject reader = ParkScene.MakeSprite("BarCodeReader", counter, -16.4f, -1.8f, 0.8f, 0.4f);
        reader.AddComponent<BarCodeReader>().GetComponent<AudioParams>().clipName = "CashRegisterBeep";

        DrinkContainerSurface jug = ParkScene.MakeItem<DraggableItem>("Jug", ParkScene.Floor, -19.3f, -3.4f, 0.8f, 1.2f)
            .gameObject.AddComponent<DrinkContainerSurface>();
        jug.liquidColor = new Color(1f, 0.6f, 0.1f, 1f);
        GameObject cola = ParkScene.MakeItem<DraggableItem>("Cola", ParkScene.Floor, -18f, -3.4f, 0.6f, 0.8f).gameObject;
        AddLoader(cola, "Cola");
        cola.AddComponent<PopDrinkContainerSurface>().numberOfDrinkServings = 0;
        cola.GetComponent<DraggableItem>().shouldSink = true;

        ParkScene.MakeItem<DraggableItem>("Bread", ParkScene.Floor, -16f, -4.5f, 1f, 0.5f).isEdible = true;
        ParkScene.MakeItem<DraggableItem>("Cheese", ParkScene.Floor, -14.8f, -4.5f, 0.6f, 0.4f).isEdible = true;
        ParkScene.MakeItem<DraggableItem>("FryingPan", ParkScene.Floor, -12.8f, -5.5f, 1.4f, 0.3f);
        DraggableItem egg = ParkScene.MakeItem<DraggableItem>("Egg", ParkScene.Floor, -11.5f, -4.5f, 0.6f, 0.8f);
        egg.isEdible = true;
        AddLoader(egg.gameObject, "Egg");

        ParkScene.Describers.Add(Describe);
    }

    /// <summary>
    /// A food sprite of that name under Graphics/Food_sd/, _hd/ and _iPadhd/.
    /// </summary>
    public static void AddFoodSprite(string name, float width, float height) {
        foreach (string suffix in new string[] { "sd", "hd", "iPadhd" }) {
            Host.SetResource(FoodSprites.Replace("SUFFIX", suffix) + name, Sprite.Create(name, width, height));
        }
    }

    /// <summary>
    /// Fills a prefab with a food item whose sprite comes from the food sprites.
    /// </summary>
    public static DraggableItem MakeFood(GameObject go, string name, float width, float height) {
        go.AddComponent<SpriteRenderer>().sprite = Sprite.Create(name, width, height);
        go.AddComponent<BoxCollider2D>().size = new Vector2(width, height);
        AddLoader(go, name);
        return go.AddComponent<DraggableItem>();
    }

    static void AddLoader(GameObject go, string spriteName) {
        SpriteTextureLoader loader = go.AddComponent<SpriteTextureLoader>();
        loader.spritePath = FoodSprites;
        loader.spriteName = spriteName;
    }

    static string Describe(GameObject go) {
        string text = null;
        DrinkContainerSurface drink = go.GetComponent<DrinkContainerSurface>();
        if (drink != null) {
            Color c = drink.liquidColor;
            text = string.Format("servings {0}, liquid ({1:0.##}, {2:0.##}, {3:0.##})", drink.numberOfDrinkServings, c.r, c.g, c.b);
        }
        GeneralItem item = go.GetComponent<GeneralItem>();
        if (item != null && item.isCooked) {
            text = "cooked";
        }
        DraggableItemData data = go.GetComponent<DraggableItemData>();
        if (data != null && data.combinedFrom.Count > 0) {
            text = "combined from " + data.combinedFrom[0][0] + " and " + data.combinedFrom[data.combinedFrom.Count - 1][0];
        }
        BarCodeReader reader = go.GetComponent<BarCodeReader>();
        if (reader != null && reader.lastScannedItem != null) {
            text = "scanned " + reader.lastScannedItem.name;
        }
        return text;
    }
}
