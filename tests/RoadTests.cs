/*
 * Checks how a MIDI track becomes the road. The MidiCS reader times events from the tempo map,
 * midiToStepsCode turns note onsets into pairs of codes, and MapRegenaration lays the pieces,
 * places stars, and shows only the pieces near the player's mapCount. Mid builds small MIDI files
 * byte by byte, so every delta time and tempo is known. The shipped track1.mid checks the reader
 * on a real file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MidiCS;
using MidiCS.Events;
using UnityEngine;
using Xunit;

public class RoadTests
{
    static byte[] Mid(int format, params int[][] tracks)
    {
        // Header chunk: length 6, then the format, the track count, and a division of 0x01E0 (480
        // ticks a quarter note).
        var b = new List<byte>("MThd"u8.ToArray()) { 0, 0, 0, 6, 0, (byte)format, 0, (byte)tracks.Length, 1, 0xE0 };
        foreach (var t in tracks)
        {
            b.AddRange("MTrk"u8.ToArray());
            // Chunk lengths are big-endian; on a little-endian machine, reversing BitConverter's
            // bytes gives that order.
            b.AddRange(BitConverter.GetBytes(t.Length).Reverse());
            b.AddRange(t.Select(x => (byte)x));
        }
        return b.ToArray();
    }

    [Fact]
    public void RoadIsBuiltFromTheTrackAndShownNearThePlayer()
    {
        var game = new Game();
        game.Do("click card", "wait 6");
        var map = MapRegenaration.instance;
        var codes = map.mapCodes[0];
        Assert.True(codes.Count > 20);
        // Codes come in pairs: a NORMAL piece, then a turn piece at the same time.
        for (int i = 0; i < codes.Count; i += 2)
        {
            Assert.Equal(MapType.NORMAL, codes[i].mapType);
            Assert.True(codes[i + 1].mapType >= MapType.UP);
            Assert.Equal(codes[i].atTime, codes[i + 1].atTime);
        }
        var start = map.GetStart(0, out int zero);
        Assert.Equal((0, MapType.START, Vector3.zero), (zero, start.playerState.mapType, start.transform.position));
        var end = map.GetEnd();
        Assert.Equal(MapType.END, end.playerState.mapType);
        Assert.True(end.star.activeSelf);
        // A star goes on the first step at or after 40% and 70% of the duration, and its piece has
        // no action. With the end's star, that makes three.
        var stars = new[] { .4f, .7f }.Select(f =>
        {
            var s = map.GetStart(f, out int i);
            Assert.True(i > 0 && s.star.activeSelf && !s.action.activeSelf && s.playerState.isStar && !s.playerState.isJump);
            Assert.True(s.playerState.atTime >= f * map.midiFile.Duration);
            return (s, i);
        }).ToArray();
        Assert.True(stars[0].i < stars[1].i);
        Assert.Equal(3, map.GetComponentsInChildren<MapChild>(true).Count(m => m.star.activeSelf));
        Assert.Equal(map.totalActions, map.playerActionQueue.Count + 1);

        var pieces = map.GetComponentsInChildren<MapChild>(true);
        Assert.True(pieces.Count(m => m.gameObject.activeSelf) > 15);
        Assert.False(stars[0].s.gameObject.activeSelf);
        Assert.False(end.gameObject.activeSelf);
        // Pieces show in a window around mapCount. Just before the first star it becomes visible;
        // 20 pieces past it, it is hidden while the second star and the end show.
        map.player.mapCount = stars[0].i - 1;
        game.Do("wait 0.05");
        Assert.True(stars[0].s.gameObject.activeSelf);
        map.player.mapCount = stars[0].i + 20;
        game.Do("wait 0.05");
        Assert.False(stars[0].s.gameObject.activeSelf);
        Assert.True(stars[1].s.gameObject.activeSelf && end.gameObject.activeSelf);
    }

    [Fact]
    public void StepsMergeCloseOnsetsTurnInPairsAndJumpOnlyWithRoom()
    {
        // 480 ticks a quarter at 120 bpm: 960 ticks a second. Onsets 1, 1.05 (merged), 1.5, 1.9 (velocity 0), 2, 3, 5 s.
        var midi = Mid(0, new[] { 0x87, 0x40, 0x90, 60, 100, 0x30, 61, 100, 0x83, 0x30, 61, 100, 0x83, 0x00, 61, 0,
            0x60, 61, 100, 0x87, 0x40, 60, 100, 0x8F, 0x00, 60, 100, 0, 0xFF, 0x2F, 0 });
        var track = MidiFile.FromBytes(midi).Tracks[0];
        var codes = track.midiToStepsCode(0.1f);
        // Merging 1.05 s into 1 s and dropping the velocity-0 note at 1.9 s leaves five onsets.
        // Each gives a NORMAL code and then a tap, so ten codes.
        Assert.Equal(10, codes.Count);
        var taps = codes.Where((c, i) => i % 2 == 1).ToList();
        Assert.All(codes.Where((c, i) => i % 2 == 0), c => Assert.Equal(MapType.NORMAL, c.mapType));
        Assert.Equal(new[] { 1f, 1.5f, 2f, 3f, 5f }, taps.Select(t => (float)Math.Round(t.atTime, 3)));
        // Only the tap at 5 s, after the 2 s gap, jumps.
        Assert.Equal(new[] { false, false, false, true, false }, taps.Select(t => t.isJump));
        var heading = MapType.UP;
        // A turn never goes straight from one side to the other; it passes through UP.
        foreach (var t in taps)
        {
            Assert.Contains(t.mapType, new[] { MapType.UP, MapType.LEFTUP, MapType.RIGHTUP });
            Assert.True(t.mapType == heading || t.mapType == MapType.UP || heading == MapType.UP, heading + " -> " + t.mapType);
            heading = t.mapType;
        }
        Assert.NotEqual(MapType.UP, taps[0].mapType);
        Assert.Equal(MapType.UP, taps[1].mapType);
        // Half the speed: the 2 s gap is 6 units, no room for a jump (4 + 2.5).
        Assert.DoesNotContain(track.midiToStepsCode(0.05f), c => c.isJump);
    }

    [Fact]
    public void MidiReaderTimesNotesFromTheTempoMapWithRunningStatus()
    {
        // Tempo 0x07A120 is 500000 µs a quarter, so 480 ticks take 0.5 s. 0x03D090 is 250000 µs,
        // so 480 ticks take 0.25 s.
        int[] tempo1 = { 0, 0xFF, 0x51, 3, 0x07, 0xA1, 0x20 }, tempo2 = { 0, 0xFF, 0x51, 3, 0x03, 0xD0, 0x90 };
        // A text "hi", a sysex, a controller at 480 ticks (0x83 0x60) with note 60, then note 62
        // 480 ticks later under running status.
        int[] head = { 0, 0xFF, 0x01, 2, 'h', 'i', 0, 0xF0, 3, 0x7E, 0x7F, 0xF7, 0x83, 0x60, 0xB0, 7, 100, 0, 0x90, 60, 100, 0x83, 0x60, 62, 100 };
        int[] tail = { 0x83, 0x60, 0x90, 60, 0, 0x83, 0x60, 0xE0, 0, 0x40, 0, 0xFF, 0x2F, 0 };
        // Format 1 keeps the tempo map in its own track, with the second tempo after 0x87 0x40 =
        // 960 ticks. Format 0 puts it inline after the head, also at 960 ticks, so both files must
        // read the same.
        var format1 = Mid(1, tempo1.Concat(new[] { 0, 0xFF, 0x58, 4, 4, 2, 24, 8, 0x87, 0x40 }).Concat(tempo2.Skip(1)).Concat(new[] { 0, 0xFF, 0x2F, 0 }).ToArray(),
            head.Concat(tail).ToArray());
        var format0 = Mid(0, tempo1.Concat(head).Concat(tempo2).Concat(tail).ToArray());
        foreach (var bytes in new[] { format1, format0 })
        {
            var file = MidiFile.FromBytes(bytes);
            var all = file.Tracks.SelectMany(t => t.Messages).ToList();
            var notes = all.OfType<NoteOnEvent>().ToList();
            // Note 60 sits at 480 ticks = 0.5 s and note 62 at 960 = 1.0 s. Then 480 ticks at the
            // faster tempo put the velocity-0 note, read as the only note off, at 1.25 s. The
            // pitch bend ends the track at 1.5 s.
            Assert.Equal(new[] { 0.5, 1.0 }, notes.Select(n => Math.Round(n.AtTime, 4)));
            Assert.Equal(new[] { 60, 62 }, notes.Select(n => (int)n.Key));
            Assert.Equal(480, notes[0].DeltaTime);
            var off = Assert.Single(all.OfType<NoteOffEvent>());
            Assert.Equal((60, 1.25), (off.Key, Math.Round(off.AtTime, 4)));
            Assert.Equal(new[] { 500000, 250000 }, all.OfType<TempoEvent>().Select(t => t.MicrosPerQn));
            Assert.Equal("hi", all.OfType<TextEvent>().Single().Text);
            Assert.Equal(new byte[] { 0x7E, 0x7F }, all.OfType<SysexEvent>().Single().Data.Take(2));
            Assert.Equal(1.5, file.Duration, 4);
        }
    }

    [Fact]
    public void ShippedTrackParsesIntoTimedTracksAndMetaEvents()
    {
        // The shipped file has a tempo track and a note track. Its notes start at 1 s, come in
        // time order, and end before the 24 s duration.
        var file = MidiFile.FromBytes(File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Resources", "Midi", "track1.mid")));
        Assert.Equal(2, file.Tracks.Count);
        var all = file.Tracks.SelectMany(t => t.Messages).ToList();
        Assert.Equal(new[] { "Tempo", "track1" }, all.OfType<TrackName>().Select(t => t.Text));
        Assert.Contains(all.OfType<MetaTextEvent>(), m => m.MetaType == MetaEventType.CopyrightNotice);
        Assert.Contains(all.OfType<MetaTextEvent>(), m => m is Marker && m.Text == "middle");
        Assert.Equal(500000, all.OfType<TempoEvent>().First().MicrosPerQn);
        Assert.NotEmpty(all.OfType<SysexEvent>());
        var times = all.OfType<NoteOnEvent>().Select(n => n.AtTime).ToList();
        Assert.Equal(1.0, times[0], 4);
        Assert.Equal(times.OrderBy(t => t), times);
        Assert.True(times.Last() < file.Duration);
        Assert.Equal(24, file.Duration, 3);
    }
}
