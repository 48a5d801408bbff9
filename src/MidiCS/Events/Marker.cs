/*
 * Keeps a marker meta event's delta time and marker text, reporting MetaEvent as Type and Marker
 * as MetaType.
 */
namespace MidiCS.Events
{
    public class Marker : MetaTextEvent
    {
        internal Marker(int deltaTime, string text)
        {
            DeltaTime = deltaTime;
            Text = text;
        }

        public int DeltaTime { get; set; }
        public EventType Type { get => EventType.MetaEvent; }
        public string Text { get; set; }
        public MetaEventType MetaType { get => MetaEventType.Marker; }
    }
}
