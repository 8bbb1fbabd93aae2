/*
 * A ContainerSurface with nothing added; only its type sets it apart.
 */
using UnityEngine;

public class IcecreamConeHolderContainerSurface : ContainerSurface {
}
