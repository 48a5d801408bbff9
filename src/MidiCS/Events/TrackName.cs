/*
 * Holds a track-name meta event; the constructor stores the name in Text, matching the other text
 * events.
 */
namespace MidiCS.Events
{
    public class TrackName : MetaTextEvent
    {
        internal TrackName(int deltaTime, string name)
        {
            DeltaTime = deltaTime;
            Text = name;
        }

        public int DeltaTime { get; set; }
        public EventType Type { get => EventType.MetaEvent; }
        public string Text { get; set; }
        public MetaEventType MetaType { get => MetaEventType.TrackName; }
    }
}
