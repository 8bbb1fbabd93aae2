using UnityEngine;

/// <summary>
/// What TravelObjectsHandler saves of an object: its key in the save data and where its sprites
/// come from. Objects that are not draggable are saved only when shouldBeSaved is set.
/// </summary>
public class ItemData : MonoBehaviour {
    public string uniqueID;
    public string texturePath;
    public bool shouldBeSaved;
}
