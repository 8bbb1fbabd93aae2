/*
 * Declares an empty Surface subclass with no members of its own.
 */
using UnityEngine;

public class DivingBoardSurface : Surface {
}
