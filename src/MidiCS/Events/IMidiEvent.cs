namespace MidiCS.Events
{
    /// <summary>
    /// A channel message.
    /// </summary>
    public interface IMidiEvent : IMidiMessage
    {
        byte Channel { get; set; }
    }
}
