/*
 * A Surface with no added members, distinct from it by type alone.
 */
using UnityEngine;

public class TraySurface : Surface {
}
