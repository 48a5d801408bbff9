/*
 * Marks the end of a track; it carries only a delta time, with the fixed meta type EndOfTrack.
 */
namespace MidiCS.Events
{
    public class EndOfTrackEvent : MetaEvent
    {
        internal EndOfTrackEvent(int deltaTime)
        {
            DeltaTime = deltaTime;
        }

        public int DeltaTime { get; set; }
        public EventType Type { get => EventType.MetaEvent; }
        public MetaEventType MetaType { get => MetaEventType.EndOfTrack; }
    }
}
