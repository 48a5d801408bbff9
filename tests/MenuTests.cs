/*
 * Checks the settings toggles (sound, music, volume, camera effects), the hidden debug mode behind
 * taps on the version, and how swiping the card list previews each card's track. Each check drives
 * the UI through Game commands and reads UIManager's audio source, components and static flags.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    [Fact]
    public void SettingsSwitchSoundMusicAndCameraEffects()
    {
        var game = new Game();
        var ui = UIManager.instance;
        // Counts exact click lines. An empty sound name still plays the click, and with Sound off
        // PlaySound logs nothing.
        int Clicks() => game.Log.Count(l => l == "[audio] play click");
        ui.PlaySound("");
        Assert.Equal(1, Clicks());
        game.Do("click Settings", "click Sound");
        ui.PlaySound("click");
        Assert.Equal(1, Clicks());
        game.Do("click Sound");
        ui.PlaySound("click");
        Assert.Equal(2, Clicks());

        game.Do("wait 1", "click Music");
        Assert.True(ui.musicAudioSource.mute);
        // Muted music hides the Volume slider, so sliding fails until Music is turned back on.
        game.Do("slide Volume 0.3");
        Assert.True(game.Saw("Volume is not on screen"));
        game.Do("click Music", "slide Volume 0.3");
        Assert.Equal((false, 0.3f), (ui.musicAudioSource.mute, ui.musicAudioSource.volume));
        // The 0.3 volume is kept when the preview changes to track2, and again when track1 plays
        // in a run.
        game.Do("click SettingsClose", "swipe 1", "wait 3");
        Assert.Equal(("track2", 0.3f), (ui.musicAudioSource.clip.name, ui.musicAudioSource.volume));
        game.Do("click Settings");

        Assert.False(ui.bloomOptimized.enabled || ui.bloomAndFlares.enabled);
        // CameraFX switches both bloom components on and off together.
        game.Do("click CameraFX");
        Assert.True(ui.bloomOptimized.enabled && ui.bloomAndFlares.enabled);
        game.Do("click CameraFX");
        Assert.False(ui.bloomOptimized.enabled || ui.bloomAndFlares.enabled);

        game.Do("click SettingsClose", "swipe -1", "wait 3", "click card", "wait 6", "touch", "wait 1");
        Assert.Equal(("track1", true, 0.3f), (ui.musicAudioSource.clip.name, ui.musicAudioSource.isPlaying, ui.musicAudioSource.volume));
    }

    [Fact]
    public void ElevenTapsOnTheVersionUnlockDebugMode()
    {
        var game = new Game();
        var log = Game.Find<Text>("Log");
        void Tap(int n)
        {
            for (int i = 0; i < n; i++)
                game.Do("click Version");
        }
        game.Do("click Settings");
        // Ten taps only announce the last tap needed. Reopening settings restarts the count, since
        // one tap after reopening does nothing and eleven more unlock the mode. Both sessions
        // together show eight Click notices.
        Tap(10);
        Assert.True(game.Saw("Click 1 to turn on Debug mode!"));
        game.Do("click SettingsClose", "wait 1", "click Settings");
        Tap(1);
        Assert.False(game.Saw("Debug mode is show"));
        Tap(10);
        Assert.True(game.Saw("Toast Notice: Debug mode is show...!"));
        Assert.Equal(8, game.Log.Count(l => l.StartsWith("Toast Notice: Click")));
        // While debug mode is off, UILogView writes nothing to the Log text.
        UILogView.Log("hidden line");
        Assert.Equal("", log.text);

        game.Do("click Debug");
        var ui = UIManager.instance;
        Assert.True(UIManager.isDebugMode && ui.debugGroup.activeInHierarchy && ui.autoPlayToggle.isOn);
        Assert.Equal("Toast Notice: Debug mode is turn ON", log.text);
        UILogView.LogError("shown line");
        UILogView.Log("kept off screen", false);
        // The Log text holds the newest shown line; Log with false keeps its line off screen.
        Assert.Equal("shown line", log.text);

        game.Do("click Debug");
        // Turning debug off also turns auto play off and hides the debug toggle.
        Assert.False(UIManager.isDebugMode || ui.debugGroup.activeInHierarchy || ui.autoPlayToggle.isOn || ui.debugToggle.gameObject.activeSelf);
        Assert.DoesNotContain("[Log]", game.Look());
    }

    [Fact]
    public void SwipingFadesTheMusicAndPreviewsTheCardsTrack()
    {
        var game = new Game();
        game.Do("wait 1.5");
        var music = UIManager.instance.musicAudioSource;
        game.Do("swipe 1", "wait 0.1");
        // Just after the swipe, track1 still plays at a lowered volume. After the fade, track2
        // plays once and t2 is current.
        Assert.True(music.volume < 1 && music.clip.name == "track1");
        game.Do("wait 3");
        Assert.Equal(("track2", "t2", true), (music.clip.name, GameUIManager.curTrack.id, music.isPlaying));
        Assert.Equal(1, game.Log.Count(l => l == "[audio] play track2"));

        // A second after FillData(false), the list holds 4 cards again, back on page 0.
        StageListView.instance.FillData(false);
        game.Do("wait 1");
        Assert.Equal(4, Game.Cards);
        Assert.Equal(0, StageListView.instance.uiListView.CurrentPage);

        StageListView.ResetView();
        Assert.Equal((0, 0), (Game.Cards, StageListView.instance.uiListView.CurrentPage));
        // After ResetView empties the list, FillData(true) has all 4 cards with no frame run.
        StageListView.instance.FillData(true);
        Assert.Equal(4, Game.Cards);
    }
}
