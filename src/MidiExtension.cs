using System.Collections.Generic;
using System.Linq;
using MidiCS;
using MidiCS.Events;

public static class MidiExtension
{
    /// <summary>
    /// Onsets closer than this many units of travel share one tap piece: a tap piece is about one
    /// unit long and a straight between two taps needs more than one unit.
    /// </summary>
    private const float MergeDistance = 1.5f;

    /// <summary>
    /// Units of travel a jump needs before the next onset: the jump itself (4), the 2.5 that
    /// GenarateMapAtIndex skips after a jump, and a straight of at least one unit after that.
    /// </summary>
    private const float JumpDistance = 4f + 2.5f + 1f;

    /// <summary>
    /// Two codes per onset: a NORMAL code (the straight since the last tap) and a tap code (UP,
    /// LEFTUP or RIGHTUP), both at the onset's time in seconds. The heading starts as UP, turns to
    /// LEFTUP (even key) or RIGHTUP (odd key) and back to UP on the next tap. A tap with room for a
    /// jump before the next onset is a jump and keeps its heading. Example at speed 0.1 (6 units a
    /// second): onsets under 0.25 s apart merge, a gap over 1.25 s gives a jump.
    /// </summary>
    public static List<PlayerState> midiToStepsCode(this MidiTrack track, float speed)
    {
        var unitsPerSecond = speed * 60;
        var onsets = new List<NoteOnEvent>();
        // The start piece stands at time 0, so onsets too close to it are dropped as well.
        double lastTime = 0;
        foreach (var note in track.Messages.OfType<NoteOnEvent>())
        {
            if ((note.AtTime - lastTime) * unitsPerSecond < MergeDistance)
            {
                continue;
            }

            onsets.Add(note);
            lastTime = note.AtTime;
        }

        var codes = new List<PlayerState>();
        var heading = MapType.UP;
        for (var i = 0; i < onsets.Count; i++)
        {
            var atTime = (float)onsets[i].AtTime;
            var isJump = i < onsets.Count - 1 && (onsets[i + 1].AtTime - onsets[i].AtTime) * unitsPerSecond > JumpDistance;
            if (!isJump)
            {
                if (heading == MapType.UP)
                {
                    heading = onsets[i].Key % 2 == 0 ? MapType.LEFTUP : MapType.RIGHTUP;
                }
                else
                {
                    heading = MapType.UP;
                }
            }

            codes.Add(new PlayerState {atTime = atTime});
            codes.Add(new PlayerState {mapType = heading, isJump = isJump, atTime = atTime});
        }

        return codes;
    }
}
