/*
 * Holds a sequencer-specific meta event; Data keeps the byte array that was passed in, not a copy.
 */
namespace MidiCS.Events
{
    public class SequencerSpecificEvent : MetaEvent
    {
        internal SequencerSpecificEvent(int deltaTime, byte[] data)
        {
            DeltaTime = deltaTime;
            Data = data;
        }

        public int DeltaTime { get; set; }
        public EventType Type { get => EventType.MetaEvent; }
        public MetaEventType MetaType { get => MetaEventType.SequencerSpecific; }
        public byte[] Data { get; set; }
    }
}
