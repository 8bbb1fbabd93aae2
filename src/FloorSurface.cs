using UnityEngine;

/// <summary>
/// Ground items stand on anywhere within its band; the lake and the sidewalk are floors too.
/// </summary>
public class FloorSurface : Surface {
}
