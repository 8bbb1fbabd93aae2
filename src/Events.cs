/*
 * A lazily created singleton routes GameEvents to handlers kept per exact type. AddListener stores
 * the handler under typeof(T) together with a wrapper that casts the event back to T. Raise looks
 * up the event's runtime type, so handlers registered for a base type never receive derived
 * events. The calls dictionary doubles as the record of which handlers are live.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Global event hub. Listeners are kept per event type; Raise calls those of the event's own type.
/// Listeners that belong to a destroyed object are dropped.
/// </summary>
public class Events {
    static Events instance;

    Dictionary<Type, List<Delegate>> listeners = new Dictionary<Type, List<Delegate>>();
    Dictionary<Delegate, Action<GameEvent>> calls = new Dictionary<Delegate, Action<GameEvent>>();

    public static Events Instance {
        get {
            if (instance == null) {
                instance = new Events();
            }
            return instance;
        }
    }

    public void AddListener<T>(EventDelegate<T> handler) where T : GameEvent {
        // Delegates compare equal when they share target and method, so adding the same handler
        // twice does nothing.
        if (calls.ContainsKey(handler)) {
            return;
        }
        calls[handler] = e => handler((T)e);
        if (!listeners.ContainsKey(typeof(T))) {
            listeners[typeof(T)] = new List<Delegate>();
        }
        listeners[typeof(T)].Add(handler);
    }

    public void RemoveListener<T>(EventDelegate<T> handler) where T : GameEvent {
        // Removing a handler that was never added, or was already dropped, does nothing.
        if (calls.Remove(handler)) {
            listeners[typeof(T)].Remove(handler);
        }
    }

    public void Raise(GameEvent e) {
        List<Delegate> list;
        if (!listeners.TryGetValue(e.GetType(), out list)) {
            return;
        }
        // Iterating a copy lets handlers add or remove listeners during Raise; a handler removed
        // meanwhile is still in the copy, but the calls lookup below then fails and it is skipped.
        foreach (Delegate handler in list.ToArray()) {
            UnityEngine.Object owner = handler.Target as UnityEngine.Object;
            // Unity's equality makes a destroyed object compare equal to null while the reference
            // remains, so its handlers are dropped. Static handlers have a null Target and are
            // always kept.
            if (handler.Target is UnityEngine.Object && owner == null) {
                list.Remove(handler);
                calls.Remove(handler);
                continue;
            }
            Action<GameEvent> call;
            if (calls.TryGetValue(handler, out call)) {
                call(e);
            }
        }
    }
}
