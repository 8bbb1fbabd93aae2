using UnityEngine;

/// <summary>
/// A table top: items stand anywhere within its band. tabletopSprite, when set, gives the order
/// the surface draws at.
/// </summary>
public class TabletopSurface : Surface {

    public SpriteRenderer tabletopSprite;
}
