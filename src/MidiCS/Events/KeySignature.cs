/*
 * Holds a key-signature meta event: delta time plus the raw sharps and tonality bytes, stored
 * exactly as given.
 */
namespace MidiCS.Events
{
    public class KeySignature : MetaEvent
    {
        internal KeySignature(int deltaTime, byte sharps, byte tonality)
        {
            DeltaTime = deltaTime;
            Sharps = sharps;
            Tonality = tonality;
        }

        public int DeltaTime { get; set; }
        public EventType Type { get => EventType.MetaEvent; }
        public MetaEventType MetaType { get => MetaEventType.KeySignature; }
        public byte Sharps { get; set; }
        public byte Tonality { get; set; }
    }
}
