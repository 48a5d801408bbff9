using System.Collections.Generic;
using MidiCS.Events;

namespace MidiCS
{
    /// <summary>
    /// The messages of one track chunk in file order. Messages with no class are left out and their
    /// delta time is added to the next kept message.
    /// </summary>
    public class MidiTrack
    {
        public MidiTrack()
        {
            Messages = new List<IMidiMessage>();
        }

        public List<IMidiMessage> Messages { get; set; }
    }
}
