/*
 * A ShelfSurface adding nothing, so it behaves just as its base.
 */
using UnityEngine;

public class IceCreamShelfSurface : ShelfSurface {
}
