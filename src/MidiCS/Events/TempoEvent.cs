/*
 * Holds a tempo meta event as microseconds per quarter note; for example, 500000 means 120 beats
 * per minute.
 */
namespace MidiCS.Events
{
    public class TempoEvent : MetaEvent
    {
        internal TempoEvent(int deltaTime, int microsPerQn)
        {
            DeltaTime = deltaTime;
            MicrosPerQn = microsPerQn;
        }

        public int DeltaTime { get; set; }
        public EventType Type { get => EventType.MetaEvent; }
        public MetaEventType MetaType { get => MetaEventType.TempoEvent; }
        public int MicrosPerQn { get; set; }
    }
}
