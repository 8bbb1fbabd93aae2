using UnityEngine;

/// <summary>
/// A hook holds one hangable item, whose top hangs at hookPosition (world space).
/// </summary>
public class HookSurface : Surface {

    public Vector3 hookPosition;

    public bool IsOccupied() {
        return NumberOfItems() > 0;
    }
}
