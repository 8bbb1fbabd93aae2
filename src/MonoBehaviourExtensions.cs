/*
 * Extension helpers on components: AddChild builds a child object reset to the parent's local
 * origin, rotation and unit scale, and the two event methods forward to the Events singleton.
 */
using UnityEngine;

public static class MonoBehaviourExtensions {

    /// <summary>
    /// A new child object at the parent's origin carrying a T.
    /// </summary>
    public static T AddChild<T>(this Component parent) where T : Component {
        // The child is named after the component type, so AddChild<ParticleSystem> makes an object
        // called "ParticleSystem".
        GameObject child = new GameObject(typeof(T).Name);
        child.transform.parent = parent.transform;
        child.transform.localPosition = Vector3.zero;
        child.transform.localRotation = Quaternion.identity;
        child.transform.localScale = Vector3.one;
        return child.AddComponent<T>();
    }

    public static void SubscribeToEvent<T>(this MonoBehaviour owner, EventDelegate<T> handler) where T : GameEvent {
        Events.Instance.AddListener<T>(handler);
    }

    /// <summary>
    /// The delegate passed must equal the one subscribed, meaning the same method on the same
    /// target, or nothing is removed.
    /// </summary>
    public static void UnsubscribeFromEvent<T>(this MonoBehaviour owner, EventDelegate<T> handler) where T : GameEvent {
        Events.Instance.RemoveListener<T>(handler);
    }
}
