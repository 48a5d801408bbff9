namespace MidiCS.Events
{
    public class CopyrightNotice : MetaTextEvent
    {
        internal CopyrightNotice(int deltaTime, string text)
        {
            DeltaTime = deltaTime;
            Text = text;
        }

        public int DeltaTime { get; set; }
        public EventType Type { get => EventType.MetaEvent; }
        public string Text { get; set; }
        public MetaEventType MetaType { get => MetaEventType.CopyrightNotice; }
    }
}
