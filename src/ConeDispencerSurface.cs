/*
 * Declares an empty Surface subclass that adds no members at all.
 */
using UnityEngine;

public class ConeDispencerSurface : Surface {
}
