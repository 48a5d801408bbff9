/*
 * Holds a cue-point meta event as its delta time and text, tagged by Type and MetaType values that
 * never change.
 */
namespace MidiCS.Events
{
    public class CuePoint : MetaTextEvent
    {
        internal CuePoint(int deltaTime, string text)
        {
            DeltaTime = deltaTime;
            Text = text;
        }

        public int DeltaTime { get; set; }
        public EventType Type { get => EventType.MetaEvent; }
        public string Text { get; set; }
        public MetaEventType MetaType { get => MetaEventType.CuePoint; }
    }
}
