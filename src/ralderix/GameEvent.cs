namespace ralderix
{
    /// <summary>
    /// Base of every event sent through the EventDispatcher; listeners are keyed by the event's
    /// class.
    /// </summary>
    public abstract class GameEvent
    {
    }
}
