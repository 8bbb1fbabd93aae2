using UnityEngine;

/// <summary>
/// A character small enough to be held in a hand; it holds no baby itself.
/// </summary>
public class DraggableBaby : DraggableCharacter {
}
