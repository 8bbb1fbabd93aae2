/*
 * Declares an empty subclass that inherits all behavior from ContainerSurface unchanged.
 */
using UnityEngine;

public class VaseContainerSurface : ContainerSurface {
}
