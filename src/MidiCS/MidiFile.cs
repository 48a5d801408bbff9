/*
 * Parses a standard MIDI file from a byte array into tracks of message objects and gives its notes
 * times in seconds. FromBytes reads the header, walks the chunks and hands each MTrk body to
 * ReadTrack, which decodes delta times, running status and channel messages and passes meta
 * messages to ReadMeta. ReadInt and ReadVarInt read the big-endian and variable-length numbers
 * that all of them share. A second pass collects track 0's tempo changes, and a third sets AtTime
 * on every note on and off through ToSeconds and sets Duration.
 */
using System.Collections.Generic;
using System.Text;
using MidiCS.Events;

namespace MidiCS
{
    /// <summary>
    /// A standard MIDI file of format 0 or 1. Note events get AtTime in seconds from the tempo map
    /// of track 0, which rules every track; before its first tempo event the tempo is 120 bpm.
    /// </summary>
    public class MidiFile
    {
        public int Format { get; set; }
        public int TicksPerQuarterNote { get; set; }
        public List<MidiTrack> Tracks { get; set; }

        /// <summary>
        /// Seconds from the start to the last event of the longest track.
        /// </summary>
        public double Duration { get; set; }

        public static MidiFile FromBytes(byte[] bytes)
        {
            var file = new MidiFile();
            file.Tracks = new List<MidiTrack>();

            // Header chunk: "MThd", its length, format, track count, ticks per quarter note.
            var headerLength = ReadInt(bytes, 4, 4);
            file.Format = ReadInt(bytes, 8, 2);
            file.TicksPerQuarterNote = ReadInt(bytes, 12, 2);
            // The tag and the length field take 8 bytes, so the first chunk after the header
            // starts at 8 plus the declared header length (14 for the usual length of 6). A longer
            // header is stepped over. The track count field at offset 10 is not read; tracks are
            // found by scanning the chunks.
            var pos = 8 + headerLength;

            // Chunks other than "MTrk" are skipped.
            while (pos + 8 <= bytes.Length)
            {
                var id = Encoding.ASCII.GetString(bytes, pos, 4);
                var length = ReadInt(bytes, pos + 4, 4);
                // The loop stops once fewer than 8 bytes remain, which is too few for another tag
                // and length.
                pos += 8;
                if (id == "MTrk")
                {
                    // The chunk's end is passed to ReadTrack so that it stops at the chunk
                    // boundary and does not run into the next chunk.
                    file.Tracks.Add(ReadTrack(bytes, pos, pos + length));
                }

                pos += length;
            }

            // Tempo map from track 0: the tempo track of format 1, the only track of format 0.
            var tempoTicks = new List<long>();
            var tempos = new List<int>();
            if (file.Tracks.Count > 0)
            {
                long tick = 0;
                // Ticks are absolute: a running sum of delta times. Skipped messages hand their
                // ticks to the next kept one, so the sum stays in step with the file.
                foreach (var message in file.Tracks[0].Messages)
                {
                    tick += message.DeltaTime;
                    if (message is TempoEvent tempo)
                    {
                        // The two lists share an index and stay in ascending tick order because
                        // the sum only grows. If track 0 has no tempo event, both stay empty and
                        // ToSeconds uses 500000 throughout.
                        tempoTicks.Add(tick);
                        tempos.Add(tempo.MicrosPerQn);
                    }
                }
            }

            foreach (var track in file.Tracks)
            {
                // Delta times are counted per track, so each track's tick sum starts again at 0
                // while all tracks share track 0's tempo map.
                long tick = 0;
                foreach (var message in track.Messages)
                {
                    tick += message.DeltaTime;
                    if (message is NoteOnEvent noteOn)
                    {
                        noteOn.AtTime = file.ToSeconds(tick, tempoTicks, tempos);
                    }
                    else if (message is NoteOffEvent noteOff)
                    {
                        noteOff.AtTime = file.ToSeconds(tick, tempoTicks, tempos);
                    }
                }

                // After the loop, tick is the absolute tick of the track's last kept message.
                // Duration keeps the largest value over all tracks, starting from 0.
                var end = file.ToSeconds(tick, tempoTicks, tempos);
                if (end > file.Duration)
                {
                    file.Duration = end;
                }
            }

            return file;
        }

        /// <summary>
        /// Example: 960 ticks at 480 per quarter note and 500000 microseconds per quarter note give
        /// 1 second.
        /// </summary>
        private double ToSeconds(long tick, List<long> tempoTicks, List<int> tempos)
        {
            double micros = 0;
            long from = 0;
            var microsPerQn = 500000;
            // Only tempo changes strictly before tick add a span. A change at exactly tick has no
            // time under it yet.
            for (var i = 0; i < tempoTicks.Count && tempoTicks[i] < tick; i++)
            {
                // The elapsed span is charged at the tempo in force before this change. Example at
                // 480 ticks per quarter note with a change to 250000 at tick 480 and tick 960: 480
                // × 500000 here, then 480 × 250000 below, which is 360000000 in total and gives
                // 0.75 s.
                micros += (tempoTicks[i] - from) * (double)microsPerQn;
                from = tempoTicks[i];
                microsPerQn = tempos[i];
            }

            micros += (tick - from) * (double)microsPerQn;
            // Ticks × microseconds per quarter note, divided by ticks per quarter note, leaves
            // microseconds; dividing by 1000000 turns them into seconds.
            return micros / TicksPerQuarterNote / 1000000.0;
        }

        private static MidiTrack ReadTrack(byte[] bytes, int pos, int end)
        {
            var track = new MidiTrack();
            // Ticks of messages that are read past carry over to the next kept message.
            var deltaTime = 0;
            byte runningStatus = 0;
            while (pos < end)
            {
                // The read adds to the delta time rather than replacing it, so the ticks of
                // messages that produced no object carry over.
                deltaTime += ReadVarInt(bytes, ref pos);
                // A data byte where a status byte should be reuses the last channel status.
                var status = runningStatus;
                // Status bytes have the high bit set and data bytes do not. With running status,
                // pos stays on the first data byte.
                if (bytes[pos] >= 0x80)
                {
                    status = bytes[pos];
                    pos++;
                }

                IMidiMessage message = null;
                if (status == 0xFF)
                {
                    var metaType = bytes[pos];
                    pos++;
                    var length = ReadVarInt(bytes, ref pos);
                    message = ReadMeta(deltaTime, metaType, bytes, pos, length);
                    // pos moves on by the declared length whatever ReadMeta used, so meta types
                    // that have no class are stepped over cleanly.
                    pos += length;
                }
                else if (status == 0xF0 || status == 0xF7)
                {
                    var length = ReadVarInt(bytes, ref pos);
                    message = new SysexEvent(deltaTime, bytes[pos..(pos + length)]);
                    pos += length;
                }
                else
                {
                    // Only channel statuses become the running status. Meta and sysex messages
                    // leave it as it was.
                    runningStatus = status;
                    var channel = (byte)(status & 0x0F);
                    switch ((EventType)(status & 0xF0))
                    {
                        case EventType.NoteOff:
                            message = new NoteOffEvent(deltaTime, channel, bytes[pos], bytes[pos + 1]);
                            pos += 2;
                            break;
                        case EventType.NoteOn:
                            // A note on with velocity 0 is the standard way to end a note, so it
                            // becomes a NoteOffEvent.
                            if (bytes[pos + 1] == 0)
                            {
                                message = new NoteOffEvent(deltaTime, channel, bytes[pos], 0);
                            }
                            else
                            {
                                message = new NoteOnEvent(deltaTime, channel, bytes[pos], bytes[pos + 1]);
                            }

                            pos += 2;
                            break;
                        case EventType.ProgramChange:
                            message = new ProgramChgEvent(deltaTime, channel, bytes[pos]);
                            pos += 1;
                            break;
                        case EventType.ChannelPressure:
                            message = new ChannelPressureEvent(deltaTime, channel, bytes[pos]);
                            pos += 1;
                            break;
                        case EventType.PitchBend:
                            // 14 bits, low 7 first.
                            message = new PitchBendEvent(deltaTime, channel, (ushort)(bytes[pos] | (bytes[pos + 1] << 7)));
                            pos += 2;
                            break;
                        default:
                            // Key pressure (0xA0) and control change (0xB0): two data bytes, no class.
                            pos += 2;
                            break;
                    }
                }

                if (message != null)
                {
                    track.Messages.Add(message);
                    // The delta time is reset only when a message is kept, which is what lets
                    // skipped messages pass on their ticks.
                    deltaTime = 0;
                }
            }

            return track;
        }

        /// <summary>
        /// Null for meta types that have no class (time signature, SMPTE offset...).
        /// </summary>
        private static IMidiMessage ReadMeta(int deltaTime, byte metaType, byte[] bytes, int pos, int length)
        {
            // The text is decoded for every meta type but is used only by the text kinds.
            var text = Encoding.UTF8.GetString(bytes, pos, length);
            switch ((MetaEventType)metaType)
            {
                case MetaEventType.SequenceNumber:
                    return new SequenceNumber(deltaTime, (ushort)ReadInt(bytes, pos, 2));
                case MetaEventType.TextEvent:
                    return new TextEvent(deltaTime, text);
                case MetaEventType.CopyrightNotice:
                    return new CopyrightNotice(deltaTime, text);
                case MetaEventType.TrackName:
                    return new TrackName(deltaTime, text);
                case MetaEventType.InstrumentName:
                    return new InstrumentName(deltaTime, text);
                case MetaEventType.Lyric:
                    return new Lyric(deltaTime, text);
                case MetaEventType.Marker:
                    return new Marker(deltaTime, text);
                case MetaEventType.CuePoint:
                    return new CuePoint(deltaTime, text);
                case MetaEventType.ChannelPrefix:
                    return new ChannelPrefix(deltaTime, bytes[pos]);
                case MetaEventType.EndOfTrack:
                    return new EndOfTrackEvent(deltaTime);
                case MetaEventType.TempoEvent:
                    // A tempo is three big-endian bytes of microseconds per quarter note. Example:
                    // 0x07 0xA1 0x20 gives 500000, which is 120 bpm.
                    return new TempoEvent(deltaTime, ReadInt(bytes, pos, 3));
                case MetaEventType.KeySignature:
                    return new KeySignature(deltaTime, bytes[pos], bytes[pos + 1]);
                case MetaEventType.SequencerSpecific:
                    return new SequencerSpecificEvent(deltaTime, bytes[pos..(pos + length)]);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Big-endian unsigned number of count bytes.
        /// </summary>
        private static int ReadInt(byte[] bytes, int pos, int count)
        {
            var value = 0;
            for (var i = 0; i < count; i++)
            {
                // Example: the bytes 0x00 0x01 0xE0 read with count 3 give 480.
                value = (value << 8) | bytes[pos + i];
            }

            return value;
        }

        /// <summary>
        /// Variable-length quantity: 7 bits a byte, high bit set on every byte but the last.
        /// </summary>
        private static int ReadVarInt(byte[] bytes, ref int pos)
        {
            var value = 0;
            byte b;
            do
            {
                b = bytes[pos];
                pos++;
                // Each byte adds its low 7 bits below the earlier ones. Example: 0x81 0x00 gives
                // 128, and a single 0x7F gives 127. The loop ends on the first byte below 0x80.
                value = (value << 7) | (b & 0x7F);
            }
            while (b >= 0x80);

            return value;
        }
    }
}
