/*
 * Declares an empty DraggableItem subclass with no members of its own.
 */
using UnityEngine;

public class DraggableFridgeDoor : DraggableItem {
}
