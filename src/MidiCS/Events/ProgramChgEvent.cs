/*
 * Represents a program-change message, keeping the delta time, channel and program byte that
 * selects the instrument.
 */
namespace MidiCS.Events
{
    public class ProgramChgEvent : IMidiEvent
    {
        internal ProgramChgEvent(int deltaTime, byte channel, byte program)
        {
            DeltaTime = deltaTime;
            Channel = channel;
            Program = program;
        }

        public int DeltaTime { get; set; }
        public byte Channel { get; set; }
        public EventType Type { get => EventType.ProgramChange; }
        public byte Program { get; set; }
    }
}
