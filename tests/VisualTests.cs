/*
 * Checks the visual helpers: background colour cycling and trails, camera follow, zoom and tilt,
 * sound-driven particle rates, the perfect toast, pooled effects and trails, trash pieces and road
 * pieces. Tests advance time with Game.Do waits or single Engine.Step frames. Colours are compared
 * as joined strings through Show. Wav builds 16-bit mono PCM audio at 8000 Hz, and ServiceTests
 * also uses it for its downloads.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class VisualTests
{
    /// <summary>
    /// Colours are compared through their string form, so one Assert.Equal covers several values
    /// and a failure shows all of them.
    /// </summary>
    static string Show(params Color[] colors) => string.Join(" ", colors);

    /// <summary>
    /// Keeps the colour and replaces its alpha with the value GetColor is expected to give the
    /// light colour.
    /// </summary>
    static Color Faint(Color c) => new Color(c.r, c.g, c.b, 0.09803922f);

    [Fact]
    public void BackgroundCyclesItsColoursUntilStoppedAndTrailsTakeThem()
    {
        var game = new Game();
        var bg = Game.Find<BGColorHelper>("Background");
        Assert.Equal(Show(bg.bgColors[0], Faint(bg.lightColors[0])), Show(BGColorHelper.GetColor()));
        // With stopped set and 7 s waited, the colours sit at index 1. Trails spawned afterwards
        // take that background colour, with the faint light colour at their end.
        bg.stopped = true;
        game.Do("wait 7");
        Assert.Equal(Show(bg.bgColors[1], Faint(bg.lightColors[1])), Show(BGColorHelper.GetColor()));
        game.Do("click card", "wait 6", "touch", "wait 0.5");
        var trail = MapRegenaration.instance.player.currTrails.Last();
        Assert.Equal(Show(bg.bgColors[1], bg.bgColors[1], Faint(bg.lightColors[1])), Show(trail.sprite.color, trail.trail.startColor, trail.trail.endColor));

        // A helper with two colours and an animateTime of 0.5 reaches the second colour, blue,
        // within 1.2 s.
        var bare = new GameObject("Bare", typeof(SpriteRenderer)).AddComponent<BGColorHelper>();
        (bare.bgColors, bare.lightColors, bare.animateTime) = (new[] { new Color(1, 0, 0, 1), new Color(0, 0, 1, 1) }, bg.lightColors, 0.5f);
        game.Do("wait 1.2");
        Assert.Equal(new Color(0, 0, 1, 1), bare.GetComponent<SpriteRenderer>().color);
    }

    [Fact]
    public void CameraFollowsTheBallZoomsAndTilts()
    {
        var game = new Game();
        Assert.Equal(5, Camera.main.orthographicSize);
        var camera = CameraFollow.instance;
        var ball = MapRegenaration.instance.player.transform;
        // The camera keeps its offset from the ball: after the ball moves by (3, 4) and 0.5 s
        // passes, the camera sits at the new ball position plus the same offset.
        var offset = camera.transform.position - ball.position;
        ball.position += new Vector3(3, 4, 0);
        game.Do("wait 0.5");
        Assert.Equal(ball.position + offset, camera.transform.position);
        // SetZoom with no arguments settles between 8 and 13, and SetZoom(3, true) gives 8 to one
        // decimal place.
        camera.SetZoom();
        game.Do("wait 2");
        Assert.InRange(Camera.main.orthographicSize, 8, 13);
        camera.SetZoom(3, true);
        game.Do("wait 2");
        Assert.Equal(8, Camera.main.orthographicSize, 1);
        // A second SetRotate issued 0.05 s after the first is not followed. The camera ends at the
        // first angle, 30, and later at 0.
        camera.SetRotate(30);
        game.Do("wait 0.05");
        camera.SetRotate(60);
        game.Do("wait 2");
        Assert.Equal(30, camera.transform.GetRotation2D(), 0);
        camera.SetRotate(-30);
        game.Do("wait 0.05");
        camera.SetRotate(0);
        game.Do("wait 2");
        Assert.Equal(0, camera.transform.GetRotation2D(), 0);

        // The world reading adds the parent's 90 to the child's local 30, giving 120, while
        // Space.Self reads back 30.
        var child = new GameObject("Child").transform;
        child.SetParent(new GameObject("Tilted").transform);
        child.parent.SetRotation2D(90);
        child.SetRotation2D(30, Space.Self);
        Assert.Equal((120, 30), ((int)Math.Round(child.GetRotation2D()), (int)Math.Round(child.GetRotation2D(Space.Self))));
    }

    /// <summary>
    /// The header holds a RIFF size of 36 plus the data bytes, a 16-byte fmt chunk, PCM format 1,
    /// one channel, 8000 Hz, 16000 bytes per second, a block align of 2 and 16 bits per sample. It
    /// ends with a data chunk of n * 2 bytes. Each sample is cast to short, and the callers here
    /// keep their values between -20000 and 20000.
    /// </summary>
    internal static byte[] Wav(int n, Func<int, double> sample)
    {
        var b = new MemoryStream();
        var w = new BinaryWriter(b);
        w.Write("RIFF"u8); w.Write(36 + n * 2); w.Write("WAVEfmt "u8); w.Write(16); w.Write((short)1); w.Write((short)1);
        w.Write(8000); w.Write(16000); w.Write((short)2); w.Write((short)16); w.Write("data"u8); w.Write(n * 2);
        for (int i = 0; i < n; i++)
            w.Write((short)sample(i));
        return b.ToArray();
    }

    [Fact]
    public void LowNotesOfTheMusicRaiseTheParticleRates()
    {
        var game = new Game();
        game.Do("wait 2");
        var vis = Visulization.instance;
        // Writes one second of a sine at the given frequency and plays it. It then records the
        // highest emission rate over 30 frames, checking that both particle systems match on every
        // frame.
        float Peak(float hz)
        {
            var path = Path.Combine(Application.persistentDataPath, hz + ".wav");
            File.WriteAllBytes(path, Wav(8000, i => 20000 * Math.Sin(2 * Math.PI * hz * i / 8000)));
            vis.aSource.clip = new WWW("file:///" + path).GetAudioClip(false, false);
            vis.aSource.time = 0;
            vis.aSource.Play();
            float peak = 0;
            for (int i = 0; i < 30; i++)
            {
                Engine.Step();
                Assert.Equal(vis.particleOnMain.emissionRate, vis.particleOnPlayer.emissionRate);
                peak = Math.Max(peak, vis.particleOnMain.emissionRate);
            }
            return peak;
        }
        // A 37 Hz tone lifts the rate to between 100 and 505, while 2000 Hz keeps it at 5 to 10.
        // Once playback stops, the rate falls back to 5.
        Assert.InRange(Peak(37), 100, 505);
        Assert.InRange(Peak(2000), 5, 10);
        vis.aSource.Stop();
        Engine.Step();
        Assert.Equal(5, vis.particleOnMain.emissionRate);
    }

    [Fact]
    public void PerfectToastHidesItselfAndAnotherShowKeepsItUp()
    {
        var game = new Game();
        var toast = ToastPerfect.instance;
        // The second Show at 0.6 s restarts the 1 s timer. At 1.4 s the toast is still up with the
        // new text, and by 2 s it is gone.
        toast.Show("Amazing", 1);
        game.Do("wait 0.6");
        toast.Show("Awesome", 1);
        game.Do("wait 0.8");
        Assert.Equal((UIAnimation.State.IsShow, "Awesome"), (toast.anim.state, toast.message.text));
        game.Do("wait 0.6");
        Assert.False(toast.anim.gameObject.activeSelf);
    }

    [Fact]
    public void CircleEfxGrowsFadesAndGoesBackToItsPool()
    {
        var game = new Game();
        var prefab = MapRegenaration.instance.player.perfectEfxPrefab;
        var efx = prefab.Spawn();
        // After 0.4 s the effect stays where Run placed it, fully opaque and scaled between 1.3
        // and 2.2. By 1.1 s it is faded and inactive, and the next Spawn returns the same
        // instance.
        efx.Run(new Vector3(1, 2, 0));
        game.Do("wait 0.4");
        Assert.Equal((new Vector3(1, 2, 0), 1f), (efx.transform.position, efx.sprite.color.a));
        Assert.InRange(efx.transform.localScale.x, 1.3f, 2.2f);
        game.Do("wait 0.7");
        Assert.Equal((false, 0f), (efx.gameObject.activeSelf, efx.sprite.color.a));
        Assert.Same(efx, prefab.Spawn());
    }

    [Fact]
    public void KilledTrailStaysBehindThenIsRecycledOnce()
    {
        var game = new Game();
        var player = MapRegenaration.instance.player;
        var trail = player.trailPrefabs.Spawn(MapRegenaration.instance.transform);
        // Kill(true) after Kill unparents the trail. It stays active at 4.8 s and is recycled by
        // 5.1 s, and a later Kill(true) on the respawned trail turns it off at once.
        trail.Kill();
        trail.Kill(true);
        Assert.Null(trail.transform.parent);
        game.Do("wait 4.8");
        Assert.True(trail.gameObject.activeSelf);
        game.Do("wait 0.3");
        Assert.False(trail.gameObject.activeSelf);
        Assert.Same(trail, player.trailPrefabs.Spawn(MapRegenaration.instance.transform));
        trail.Kill(true);
        Assert.False(trail.gameObject.activeSelf);
    }

    [Fact]
    public void TrashShowsItsPiecesFlipsAndDropsItsOffsetWhenDisabled()
    {
        var game = new Game();
        var map = MapRegenaration.instance;
        var trash = map.trashObjPrefabs[2].Spawn();
        var light = map.player.dynLight;
        int before = light.colliders.Count;
        // SetSize(2) shows the first two pieces and appends only their colliders to the light's
        // list.
        trash.SetSize(2);
        Assert.Equal(new[] { true, true, false }, trash.trashes.Select(t => t.activeSelf));
        Assert.Equal(trash.trashes.Take(2).Select(t => t.GetComponent<Collider2D>()), light.colliders.Skip(before));
        trash.SetFlip(-1);
        Assert.Equal(new Vector3(-1, 1, 1), trash.transform.localScale);
        var at = trash.trashes.Select(t => t.transform.localPosition).ToArray();
        // The offset moves each piece, and disabling the object puts back the positions recorded
        // before the offset.
        trash.SetChildPositionOffset(Vector3.up);
        Assert.Equal(at[1] + Vector3.up, trash.trashes[1].transform.localPosition);
        trash.gameObject.SetActive(false);
        Assert.Equal(at, trash.trashes.Select(t => t.transform.localPosition));
    }

    [Fact]
    public void RoadPieceShowsTheShapeAndHeadingOfItsTurn()
    {
        var game = new Game();
        var piece = MapRegenaration.instance.mapPrefabs.Spawn();
        // Each row gives the type, the previous type, the single shape expected to be active and
        // the expected heading.
        foreach (var (type, pre, shape, angle) in new[] {
            (MapType.NORMAL, MapType.LEFTUP, "Normal", 45f), (MapType.NORMAL, MapType.RIGHTUP, "Normal", -45f),
            (MapType.UP, MapType.NORMAL, "Normal", 0f), (MapType.UP, MapType.LEFTUP, "LeftUp", 0f), (MapType.UP, MapType.RIGHTUP, "RightUp", 0f),
            (MapType.RIGHTUP, MapType.UP, "UpRight", 0f), (MapType.LEFTUP, MapType.NORMAL, "UpLeft", 0f),
            (MapType.LEFTUP, MapType.LEFTUP, "Normal", 45f),
            (MapType.START, MapType.UP, "Start", 0f), (MapType.END, MapType.LEFTUP, "End", 0f) })
        {
            piece.SetType(new PlayerState { mapType = type, atTime = 2 }, pre);
            var shapes = new[] { piece.normal, piece.upright, piece.upleft, piece.rightup, piece.leftup, piece.start, piece.end };
            Assert.Equal(new[] { shape }, shapes.Where(g => g.activeSelf).Select(g => g.name));
            // GetRotateByType is expected to equal the heading for Normal shapes and ±22.5 for the
            // others, positive for LeftUp and UpLeft. The action marker shows for types from UP
            // onward.
            float side = shape == "Normal" ? angle : shape is "LeftUp" or "UpLeft" ? 22.5f : -22.5f;
            Assert.Equal((angle, side, type >= MapType.UP, 2f), ((float)Math.Round(piece.transform.GetRotation2D()),
                (float)Math.Round(piece.GetRotateByType(), 1), piece.action.activeSelf, piece.playerState.atTime));
        }
    }
}
