/*
 * Represents a channel-pressure message with its delta time, channel and pressure byte; only code
 * in the same assembly can construct it.
 */
namespace MidiCS.Events
{
    public class ChannelPressureEvent : IMidiEvent
    {
        internal ChannelPressureEvent(int deltaTime, byte channel, byte pressure)
        {
            DeltaTime = deltaTime;
            Channel = channel;
            Pressure = pressure;
        }

        public int DeltaTime { get; set; }
        public byte Channel { get; set; }
        public EventType Type { get => EventType.ChannelPressure; }
        public byte Pressure { get; set; }
    }
}
