/*
 * An empty GameEvent subtype that adds nothing to its base.
 */
using UnityEngine;

public class LightingEvent : GameEvent {
}
