using UnityEngine;

/// <summary>
/// A hat: worn on a head, and other hats stack on it through its HatSurface.
/// </summary>
public class DraggableHat : DraggableItem {
}
