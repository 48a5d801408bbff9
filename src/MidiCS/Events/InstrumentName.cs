/*
 * Holds an instrument-name meta event; the name passed to the constructor is stored in Text, as in
 * the other text events.
 */
namespace MidiCS.Events
{
    public class InstrumentName : MetaTextEvent
    {
        internal InstrumentName(int deltaTime, string name)
        {
            DeltaTime = deltaTime;
            Text = name;
        }

        public int DeltaTime { get; set; }
        public EventType Type { get => EventType.MetaEvent; }
        public string Text { get; set; }
        public MetaEventType MetaType { get => MetaEventType.InstrumentName; }
    }
}
