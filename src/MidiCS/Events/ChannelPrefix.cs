/*
 * Represents a MIDI channel-prefix meta event, keeping its delta time and channel byte; Type and
 * MetaType are fixed for the class.
 */
namespace MidiCS.Events
{
    public class ChannelPrefix : MetaEvent
    {
        internal ChannelPrefix(int deltaTime, byte channel)
        {
            DeltaTime = deltaTime;
            Channel = channel;
        }

        public int DeltaTime { get; set; }
        public EventType Type { get => EventType.MetaEvent; }
        public MetaEventType MetaType { get => MetaEventType.ChannelPrefix; }
        public byte Channel { get; set; }
    }
}
