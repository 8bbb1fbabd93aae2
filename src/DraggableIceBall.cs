/*
 * Declares a DraggableItem subclass that adds no members at all.
 */
using UnityEngine;

public class DraggableIceBall : DraggableItem {
}
