/*
 * Drives the settings buttons and UIManager's static helpers, each on a fresh Game, and checks the
 * results in the captured log, the data folder and UIManager's static state. Links, calls, sharing
 * and quitting appear only as log lines, so exact logged text is compared. Sounds and MIDI come
 * from Resources first and from the data folder second, and loading finishes over frames.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class HelperTests
{
    [Fact]
    public void SettingsButtonsShareRateMailCallOpenAndQuit()
    {
        var game = new Game();
        // ShareGame writes screenshot.png into the data folder and logs an Android chooser that
        // carries the file's path. Each link button logs one OpenURL, and Quit logs
        // Application.Quit.
        game.Do("click Settings", "wait 0.5", "click ShareGame", "wait 0.1", "click Rate", "click Feedback", "click Call", "click Website", "click Quit");
        var shot = Application.persistentDataPath + "/screenshot.png";
        var store = "http://play.google.com/store/apps/details?id=com.example.rhythm";
        Assert.True(File.Exists(shot));
        Assert.True(game.Saw("[Android] startActivity chooser \"RhythmGame - Are you better than me at this game? Download now:\n" + store +
            "\" action=ACTION_SEND type=image/png EXTRA_STREAM=file://" + shot));
        foreach (var url in new[] { store,
            "mailto:support@mail.example?cc=team@mail.example&subject=Feedback%20from%20RhythmGame&body=Please%20enter", "tel://0123456789", "http://www.example.com" })
            Assert.True(game.Saw("[Application.OpenURL] " + url), url);
        Assert.True(game.Saw("[Application.Quit]"));
    }

    [Fact]
    public void CallAndOpenUrlSkipEmptyInputAndKeepAGivenScheme()
    {
        var game = new Game();
        int before = game.Log.Length;
        UIManager.Call(null);
        UIManager.Call("");
        UIManager.OpenURL(null);
        UIManager.OpenURL("");
        UIManager.OpenURL("https://example.com/a");
        UIManager.Call(42);
        Assert.Equal(new[] { "[Application.OpenURL] https://example.com/a", "[Application.OpenURL] tel://42" }, game.Log.Skip(before));
    }

    [Fact]
    public void UiResetHidesAllButToastsAndOrientationFollowsTheScreen()
    {
        var game = new Game();
        var ui = UIManager.instance;
        game.Do("click Settings", "wait 2");
        GameUIManager.Toast.ShowNotice("stay");
        ui.StartCoroutine(ui.DoResetAllUIAnimation());
        game.Do("wait 0.5");
        var groups = UIManager.listNavigation.Values.Concat(UIManager.listPopup.Values).Concat(UIManager.listMenu.Values).ToList();
        Assert.Contains(groups, a => a.name == "SettingsPopup");
        // Every navigation, popup and menu group, including the open settings popup, must end
        // inactive and in IsHide. The toast shown before the reset stays in IsShow.
        Assert.All(groups, a => Assert.False(a.gameObject.activeSelf || a.state != UIAnimation.State.IsHide, a.name));
        Assert.Equal(UIAnimation.State.IsShow, UIManager.listToast["Toast"].state);

        try
        {
            // AutoRotation is reported as landscape.
            foreach (var (screen, seen) in new[] { (ScreenOrientation.LandscapeLeft, UIManager.Orientation.Landscape),
                (ScreenOrientation.PortraitUpsideDown, UIManager.Orientation.Portrait), (ScreenOrientation.AutoRotation, UIManager.Orientation.Landscape) })
            {
                Screen.orientation = screen;
                UIManager.CheckDeviceOrientation();
                Assert.Equal(seen, UIManager.currentOrientation);
            }
        }
        finally
        {
            // Screen.orientation is static, so it is set back to portrait even after a failed
            // assertion.
            Screen.orientation = ScreenOrientation.Portrait;
        }
    }

    [Fact]
    public void SizeChangeOfTheContainerIsReported()
    {
        var game = new Game();
        int changes = 0;
        UIManager.instance.OnSizeChanged += () => changes++;
        // The first wait reports nothing, so only the resize counts, and uiScreenRect takes the
        // new 1920x1080 size.
        game.Do("wait 0.1");
        Game.Find<RectTransform>("Container").sizeDelta = new Vector2(1920, 1080);
        game.Do("wait 0.1");
        Assert.Equal((1, new Vector2(1920, 1080)), (changes, UIManager.uiScreenRect.size));
    }

    [Fact]
    public void SoundsAndMidiLoadFromResourcesThenTheDataFolder()
    {
        var game = new Game();
        var ui = UIManager.instance;
        ui.LoadAllSounds("Sounds");
        Assert.Equal(new[] { "Bombexplode", "click" }, ui.allSounds.Keys.OrderBy(k => k));
        var clip = ui.allSounds["click"];
        var source = UIManager.PlayClipAt(clip, Vector3.one);
        Assert.Equal((true, clip, Vector3.one), (source.isPlaying, source.clip, source.transform.position));
        game.Do("wait " + (clip.length + 0.1f));
        // The source is destroyed once its clip has ended, and a destroyed Unity object compares
        // equal to null.
        Assert.True(source == null);

        File.WriteAllBytes(Application.persistentDataPath + "/local.mid", new byte[] { 1 });
        File.WriteAllBytes(Application.persistentDataPath + "/empty.mid", new byte[0]);
        // An empty file is not stored, and a missing one logs an error. Loading runs over frames,
        // which is why the map is read after a wait.
        foreach (var name in new[] { "Midi/track2", "local.mid", "empty.mid", "none.mid" })
            UIManager.LoadMidi(name);
        ui.LoadAllSounds("Nothing");
        game.Do("wait 0.1");
        Assert.Equal(File.ReadAllBytes("Resources/Midi/track2.mid"), ui.allMidis["Midi/track2"]);
        Assert.Equal(new byte[] { 1 }, ui.allMidis["local.mid"]);
        Assert.False(ui.allMidis.ContainsKey("empty.mid") || ui.allMidis.ContainsKey("none.mid"));
        Assert.True(game.Saw("[error] [DoLoadMidi] There is no [none.mid]"));
        Assert.True(game.Saw("[error] LoadAllSounds: at Nothing is not correct!?"));
    }
}
