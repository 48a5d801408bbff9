namespace MidiCS.Events
{
    /// <summary>
    /// A meta message that carries text.
    /// </summary>
    public interface MetaTextEvent : MetaEvent
    {
        string Text { get; set; }
    }
}
