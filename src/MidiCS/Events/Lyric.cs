/*
 * Keeps one lyric meta event: the delta time and the lyric text, with Type and MetaType set by the
 * class.
 */
namespace MidiCS.Events
{
    public class Lyric : MetaTextEvent
    {
        internal Lyric(int deltaTime, string text)
        {
            DeltaTime = deltaTime;
            Text = text;
        }

        public int DeltaTime { get; set; }
        public EventType Type { get => EventType.MetaEvent; }
        public string Text { get; set; }
        public MetaEventType MetaType { get => MetaEventType.Lyric; }
    }
}
