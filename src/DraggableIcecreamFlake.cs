/*
 * A DraggableItem subclass whose only addition is a public rotationOnIcecream float.
 */
using UnityEngine;

public class DraggableIcecreamFlake : DraggableItem {
    public float rotationOnIcecream;
}
