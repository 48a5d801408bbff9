/*
 * Holds a generic text meta event as delta time plus text, with Type and MetaType fixed by the
 * class.
 */
namespace MidiCS.Events
{
    public class TextEvent : MetaTextEvent
    {
        internal TextEvent(int deltaTime, string text)
        {
            DeltaTime = deltaTime;
            Text = text;
        }

        public int DeltaTime { get; set; }
        public EventType Type { get => EventType.MetaEvent; }
        public string Text { get; set; }
        public MetaEventType MetaType { get => MetaEventType.TextEvent; }
    }
}
