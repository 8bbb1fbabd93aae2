/*
 * Declares a DraggableItem subclass that adds no members of its own.
 */
using UnityEngine;

public class DraggableContainer : DraggableItem {
}
