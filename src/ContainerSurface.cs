using UnityEngine;

/// <summary>
/// A container takes items inside it (up to ten); they land in it through their own animation.
/// </summary>
public class ContainerSurface : Surface {

    // Called when a drop is refused because the container already holds ten items.
    public void IsFull() {
        Debug.Log(gameObject.name + " is full");
    }
}
