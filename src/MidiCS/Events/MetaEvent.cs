namespace MidiCS.Events
{
    /// <summary>
    /// A meta message (status 0xFF). Type is always MetaEvent; MetaType tells the kinds apart.
    /// </summary>
    public interface MetaEvent : IMidiMessage
    {
        MetaEventType MetaType { get; }
    }
}
