/// <summary>
/// Base of everything raised through Events.
/// </summary>
public class GameEvent {
}
