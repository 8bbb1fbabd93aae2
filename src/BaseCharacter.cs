using UnityEngine;

/// <summary>
/// What makes an object a character for the surface rules; every one also carries a DraggableItem.
/// </summary>
public class BaseCharacter : MonoBehaviour {
}
