/*
 * Represents a note-off message with its delta time, channel, key and release velocity.
 */
namespace MidiCS.Events
{
    public class NoteOffEvent : IMidiEvent
    {
        internal NoteOffEvent(int deltaTime, byte channel, byte key , byte velocity)
        {
            DeltaTime = deltaTime;
            Channel = channel;
            Key = key;
            Velocity = velocity;
        }

        public int DeltaTime { get; set; }
        public byte Channel { get; set; }
        /// <summary>
        /// AtTime is not set by the constructor and stays 0 until code assigns it.
        /// </summary>
        public double AtTime { get; set; }
        public EventType Type { get => EventType.NoteOff; }
        public byte Key { get; set; }
        public byte Velocity { get; set; }
    }
}
