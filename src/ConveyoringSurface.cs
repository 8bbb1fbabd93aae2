/*
 * Declares a ShelfSurface subclass that adds no members of its own.
 */
using UnityEngine;

public class ConveyoringSurface : ShelfSurface {
}
