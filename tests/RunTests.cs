/*
 * Drives whole runs through the Game harness with scripted commands and single frame steps, then
 * checks the player, the audio, the lives text and the game-over note. Each test builds a fresh
 * Game and reads state through the static instances MapRegenaration.instance, UIManager.instance
 * and ToastPerfect.instance. Those values only hold after the Do commands that advance time have
 * run. The second test steps frame by frame and taps at the moment the ball reaches the next
 * action point.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class RunTests
{
    /// <summary>
    /// Looked up on each use rather than stored, so it reads the player of whichever Game the
    /// current test built.
    /// </summary>
    static PlayerController Player => MapRegenaration.instance.player;

    /// <summary>
    /// True while any active CircleEfx exists whose name starts with the given text; the match is a
    /// prefix match, not an exact one.
    /// </summary>
    static bool Efx(string name) => Engine.All<CircleEfx>().Any(e => e.name.StartsWith(name) && e.gameObject.activeInHierarchy);

    [Fact]
    public void TapStartsARunThatFallsOffAtTheFirstTurnWithoutTaps()
    {
        var game = new Game();
        // Six seconds pass after choosing the card before the first touch starts the run. The
        // checks that follow show the run began, one life was spent (14/15) and the ball rose
        // above y 1.
        game.Do("click card", "wait 6", "touch", "wait 0.5");
        Assert.True(Player.isStart);
        Assert.True(game.Saw("[audio] play track1") && UIManager.instance.musicAudioSource.isPlaying);
        Assert.StartsWith("14/15", Game.Find<UnityEngine.UI.Text>("Lives").text);
        Assert.True(Player.transform.position.y > 1);
        // With no further tap the ball misses the first turn: the run stops, the bomb sound plays,
        // and the pending action is the LEFTUP turn.
        game.Do("wait 1.5");
        Assert.False(Player.isStart);
        Assert.True(game.Saw("[audio] play Bombexplode"));
        Assert.Equal(MapType.LEFTUP, Player.nextAction.mapType);
        game.Do("wait 2.6");
        Assert.Contains("[GameOverNote] Do it again!", game.Look());
    }

    [Fact]
    public void TapsAtTurnsAreScoredPerfectOrMissedAndReachingTheEndCompletes()
    {
        var game = new Game();
        game.Do("click card", "wait 6", "touch");
        var toasts = new List<string>();
        bool missed = false, normalAfterMiss = false, perfectEfx = false;
        // The 1600-frame cap bounds the loop, and the f < 20 clause keeps the first frames running
        // even before isStart turns true.
        for (int f = 0; f < 1600 && (Player.isStart || f < 20); f++)
        {
            var next = Player.nextAction;
            // With no next action the distance is 99, far above both tap thresholds, so that frame
            // is only stepped.
            float dis = next == null ? 99 : (Player.transform.position - next.point).magnitude;
            // Exactly one jump turn is tapped early, within 0.65 but before reaching 0.1, which
            // produces a single miss. Every other tap waits until the ball is within 0.1 of the
            // point.
            bool miss = !missed && next != null && next.isJump && dis < 0.65f;
            if (dis < 0.1f || miss)
            {
                Assert.False(Efx("NormalEfx"));
                game.Do("touch");
                perfectEfx |= Efx("PerfectEfx");
                // A miss records the word "miss" instead of the toast text, and the check below
                // expects the toast's elapsedTime to be 999 after it.
                toasts.Add(miss ? "miss" : ToastPerfect.instance?.message.text);
                if (miss)
                {
                    missed = true;
                    normalAfterMiss = Efx("NormalEfx");
                    Assert.Equal(999, ToastPerfect.instance.elapsedTime);
                }
            }
            else
                Engine.Step();
        }
        Assert.True(game.Saw("Completed!!!"));
        Assert.True(missed && normalAfterMiss && perfectEfx);
        // The first four taps rise from GOOD to PERFECT. The fifth tap shows any upper-cased entry
        // of perfectMesList, and the sixth shows PERFECTx6. The miss then starts the chain again
        // at GOOD and GREAT.
        Assert.Equal(new[] { "GOOD...!", "GREAT...!", "EXCELLENT...!", "PERFECT...!" }, toasts.Take(4));
        Assert.Contains(toasts[4], Player.perfectMesList.Select(m => m.ToUpper()));
        Assert.Equal(new[] { "PERFECTx6", "miss", "GOOD...!", "GREAT...!" }, toasts.Skip(5).Take(4));
        // One entry is recorded per tap, so the count must equal the map's totalActions.
        Assert.Equal(MapRegenaration.instance.totalActions, toasts.Count);
        Assert.True(MapRegenaration.instance.GetEnd().gameObject.activeSelf);
        Assert.False(MapRegenaration.instance.GetStart(0, out _).gameObject.activeSelf);
        game.Do("wait 3");
        Assert.Contains("[GameOverNote] 96% perfect", game.Look());
    }

    [Fact]
    public void AutoPlayFromTheDebugTogglesPlaysTheTrackToItsEnd()
    {
        var game = new Game();
        game.Do("click Settings");
        game.Do(Enumerable.Repeat("click Version", 11).ToArray());
        game.Do("click Debug", "click SettingsClose", "wait 1", "click card", "wait 6", "touch", "wait 22");
        Assert.True(game.Saw("Auto play is turn ON"));
        Assert.True(game.Saw("Completed!!!"));
        game.Do("touch", "wait 2.6");
        Assert.Contains("[GameOverNote] 100% perfect", game.Look());
        Assert.Equal((false, 14, 1), (Player.isStart, GameUIManager.userData.currentLife, GameUIManager.curStage.totalPlay));
    }

    [Fact]
    public void PauseStopsTheBallAndTheMusicUntilResume()
    {
        var game = new Game();
        game.Do("click card", "wait 6", "touch", "wait 0.3", "click Pause");
        var music = UIManager.instance.musicAudioSource;
        var at = (Player.transform.position, music.time);
        game.Do("wait 2");
        Assert.Equal(at, (Player.transform.position, music.time));
        Assert.False(music.isPlaying);
        Assert.True(Game.Find<UIAnimation>("PauseMenu").gameObject.activeSelf);
        game.Do("click Resume", "wait 0.2");
        Assert.True(music.isPlaying && music.time > at.time);
        Assert.True(Player.transform.position.y > at.position.y);
        Assert.True(Player.isStart);

        // Calling TogglePause directly shows that pausing restores the time scale that was set
        // before it, 0.5 here, rather than 1. The scale is put back to 1 afterwards so later tests
        // run at normal speed.
        UIManager.gamePaused = false;
        Time.timeScale = 0.5f;
        UIManager.TogglePause();
        Assert.Equal(0, Time.timeScale);
        UIManager.TogglePause();
        Assert.Equal(0.5f, Time.timeScale);
        Time.timeScale = 1;
    }
}
