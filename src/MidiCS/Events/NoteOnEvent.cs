namespace MidiCS.Events
{
    /// <summary>
    /// Note start on one channel. Velocity is never 0: a note-on with velocity 0 is read as a
    /// NoteOffEvent. AtTime is the song time in seconds, set by MidiFile from the tempo map.
    /// </summary>
    public class NoteOnEvent : IMidiEvent
    {
        internal NoteOnEvent(int deltaTime, byte channel, byte key, byte velocity)
        {
            DeltaTime = deltaTime;
            Channel = channel;
            Key = key;
            Velocity = velocity;
        }

        public int DeltaTime { get; set; }
        public byte Channel { get; set; }
        public double AtTime { get; set; }
        public EventType Type { get => EventType.NoteOn; }
        public byte Key { get; set; }
        public byte Velocity { get; set; }
    }
}
