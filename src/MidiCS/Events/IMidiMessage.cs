namespace MidiCS.Events
{
    /// <summary>
    /// Any message read from a track. DeltaTime is in ticks since the previous kept message of the
    /// same track.
    /// </summary>
    public interface IMidiMessage
    {
        int DeltaTime { get; set; }
        EventType Type { get; }
    }
}
