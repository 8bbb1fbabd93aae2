using UnityEngine;

/// <summary>
/// A collider without a Surface of its own that stands for one, such as the opening of a
/// container.
/// </summary>
public interface ISurfaceRelay {
    Surface AssociatedSurface();
}
