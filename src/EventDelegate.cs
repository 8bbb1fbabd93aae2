/// <summary>
/// The handler signature that Events stores, taking one event of GameEvent subtype T.
/// </summary>
public delegate void EventDelegate<T>(T e) where T : GameEvent;
