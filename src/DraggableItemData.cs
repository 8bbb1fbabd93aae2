using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Save data of a draggable object: the prefab that recreates it in another scene, its home scene,
/// and the [uniqueID, scene] pairs of the items it was combined from.
/// </summary>
public class DraggableItemData : ItemData {
    public string prefabPath;
    public string originalScene;
    public List<List<string>> combinedFrom = new List<List<string>>();
}
