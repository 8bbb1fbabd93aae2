using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Drag and drop: a low shelf, a table with a plate, an open box, a trash can and a wall hook, and
/// items of different sizes on the floor: among them a wrapped gift that a tap unwraps, a scarf for
/// the hook, a bun that stacks food, and an umbrella that opens while it is held.
/// </summary>
public static class DragScene {
    public static void Build(Transform room) {
        MakeSurface<ShelfSurface>("Shelf", -7.3f, -5.4f, 2.6f, 1.6f);
        MakeSurface<TabletopSurface>("Table", -3.8f, -2.2f, 3f, 0.6f);
        MakeSurface<ContainerSurface>("Box", -0.8f, -6.2f, 2f, 1.2f);
        MakeSurface<TrashCanSurface>("TrashCan", -4.8f, -6.6f, 1.2f, 1.6f);
        MakeSurface<HookSurface>("Hook", -7.3f, 1.5f, 1f, 1f).hookPosition = new Vector3(-7.3f, 2.4f, 0);

        ParkScene.MakeItem<DraggableItem>("Cup", ParkScene.Floor, -8f, -3f, 0.6f, 0.7f);
        ParkScene.MakeItem<DraggableItem>("Bag", ParkScene.Floor, -6.2f, -2.6f, 1f, 1.2f).isHangable = true;
        ParkScene.MakeItem<DraggableItem>("Crate", ParkScene.Floor, 1.5f, -4.7f, 1.6f, 1.2f);
        ParkScene.MakeItem<DraggableItem>("Apple", ParkScene.Floor, -0.3f, -3.2f, 0.5f, 0.5f).isEdible = true;
        DraggableItem plate = ParkScene.MakeItem<DraggableItem>("Plate", GameObject.Find("Table").transform, -3.3f, -2.05f, 1.2f, 0.3f);
        plate.gameObject.AddComponent<StackableSurface>();
        ParkScene.MakeItem<DraggableGift>("Gift", ParkScene.Floor, -5.2f, -3.9f, 0.8f, 0.8f)
            .unwrappedSprite = Sprite.Create("Gift_Unwrapped", 0.8f, 0.8f);
        ParkScene.MakeItem<DraggableItem>("Scarf", ParkScene.Floor, -9.3f, -3.6f, 0.5f, 1f).isHangable = true;
        ParkScene.MakeItem<DraggableItem>("Bun", ParkScene.Floor, 9.5f, -5f, 1.2f, 0.3f).gameObject.AddComponent<StackableFoodSurface>();
        ParkScene.MakeItem<DraggableItem>("Umbrella", ParkScene.Floor, 8.3f, -4.3f, 0.4f, 1.4f)
            .gameObject.AddComponent<StateChange>().draggedSprite = Sprite.Create("Umbrella_Open", 1.6f, 1.4f);

        ParkScene.Describers.Add(Describe);
    }

    /// <summary>
    /// A surface whose band has its bottom edge at bottomY, drawn just behind what stands on it,
    /// or for a container in front of what is inside it.
    /// </summary>
    public static T MakeSurface<T>(string name, float x, float bottomY, float width, float height) where T : Surface {
        float orderY = typeof(ContainerSurface).IsAssignableFrom(typeof(T)) ? bottomY : bottomY + height;
        GameObject go = ParkScene.MakeSprite(name, ParkScene.Surfaces, x, bottomY + height * 0.5f, width, height,
            Utilities.Instance.LayerOrderForPosition(new Vector3(x, orderY, 0)) - 1);
        return go.AddComponent<T>();
    }

    static string Describe(GameObject go) {
        DraggableGift gift = go.GetComponent<DraggableGift>();
        if (gift != null) {
            return gift.hasBeenUnwrapped ? "unwrapped" : "wrapped";
        }
        Surface surface = go.GetComponent<Surface>();
        if (surface == null || surface.NumberOfItems() == 0) {
            return null;
        }
        List<string> names = new List<string>();
        foreach (GeneralItem item in surface.ItemsOnSurface) {
            names.Add(item ? item.name : "(gone)");
        }
        return "holds " + string.Join(" ", names.ToArray());
    }
}
