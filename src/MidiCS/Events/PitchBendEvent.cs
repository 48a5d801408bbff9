/*
 * Represents a pitch-bend message with delta time, channel and a 16-bit bend value stored as
 * given.
 */
namespace MidiCS.Events
{
    public class PitchBendEvent : IMidiEvent
    {
        internal PitchBendEvent(int deltaTime, byte channel, ushort bend)
        {
            DeltaTime = deltaTime;
            Channel = channel;
            Bend = bend;
        }

        public int DeltaTime { get; set; }
        public byte Channel { get; set; }
        public EventType Type { get => EventType.PitchBend; }
        public ushort Bend { get; set; }
    }
}
