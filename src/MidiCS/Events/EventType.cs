namespace MidiCS.Events
{
    /// <summary>
    /// Kind of a message. Channel kinds carry their status nibble, so (EventType)(status &amp; 0xF0)
    /// names a channel message.
    /// </summary>
    public enum EventType
    {
        NoteOff = 0x80,
        NoteOn = 0x90,
        ProgramChange = 0xC0,
        ChannelPressure = 0xD0,
        PitchBend = 0xE0,
        SysexRaw = 0xF0,
        MetaEvent = 0xFF
    }
}
