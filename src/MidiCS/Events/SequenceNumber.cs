/*
 * Holds a sequence-number meta event: delta time plus a 16-bit number, with fixed Type and
 * MetaType.
 */
namespace MidiCS.Events
{
    public class SequenceNumber : MetaEvent
    {
        internal SequenceNumber(int deltaTime, ushort number)
        {
            DeltaTime = deltaTime;
            Number = number;
        }

        public int DeltaTime { get; set; }
        public EventType Type { get => EventType.MetaEvent; }
        public MetaEventType MetaType { get => MetaEventType.SequenceNumber; }

        public ushort Number { get; set; }
    }
}
