/*
 * Represents a system-exclusive message as delta time plus the raw data array passed in; it
 * implements IMidiMessage and reports the type SysexRaw.
 */
namespace MidiCS.Events
{
    public class SysexEvent : IMidiMessage
    {
        internal SysexEvent(int deltaTime, byte[] sysexData)
        {
            DeltaTime = deltaTime;
            Data = sysexData;
        }

        public int DeltaTime { get; set; }
        public EventType Type { get => EventType.SysexRaw; }
        public byte[] Data { get; set; }
    }
}
