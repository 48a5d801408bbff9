namespace MidiCS.Events
{
    /// <summary>
    /// Kind of a meta message; each value is the type byte that follows 0xFF in the file.
    /// </summary>
    public enum MetaEventType
    {
        SequenceNumber = 0x00,
        TextEvent = 0x01,
        CopyrightNotice = 0x02,
        TrackName = 0x03,
        InstrumentName = 0x04,
        Lyric = 0x05,
        Marker = 0x06,
        CuePoint = 0x07,
        ChannelPrefix = 0x20,
        EndOfTrack = 0x2F,
        TempoEvent = 0x51,
        KeySignature = 0x59,
        SequencerSpecific = 0x7F
    }
}
