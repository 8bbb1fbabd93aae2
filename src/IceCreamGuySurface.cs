/*
 * A Surface with no members of its own; everything is inherited.
 */
using UnityEngine;

public class IceCreamGuySurface : Surface {
}
