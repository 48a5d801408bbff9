/*
 * Follows a track pick from the card through loading, downloading and caching to gameplay, and
 * covers the cases where the pick is diverted: download errors, the rate prompt, no lives and the
 * card that reloads content. Database builds a db.json that Game.WithDatabase puts in the data
 * folder, and Server stands in for both the download host and the proxy that the connection check
 * goes through. HttpClient.DefaultProxy and the data folder are process-wide, so they are set per
 * game and restored.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using UnityEngine;
using Xunit;

public class LoadingTests
{
    static byte[] Asset(string path) => File.ReadAllBytes(Path.Combine(Resources.root, path));

    /// <summary>
    /// The $$ raw string makes single braces literal JSON, and {{...}} marks the holes. t1
    /// downloads dl.wav and dl.mid from the given URLs, and t2 has only an optional audio URL.
    /// </summary>
    static string Database(string t1Audio, string t1Midi, string t2Audio = "") => $$"""
        { "config": { "unlockDefault": 2 },
          "contents": {
            "t1": { "index": 0, "id": "t1", "name": "Online", "source": "dl.wav", "note": "dl.mid", "urlAudio": "{{t1Audio}}", "urlMidi": "{{t1Midi}}" },
            "t2": { "index": 1, "id": "t2", "name": "Lost", "source": "lost.wav", "note": "lost.mid", "urlAudio": "{{t2Audio}}", "urlMidi": "" } } }
        """;

    /// <summary>
    /// The card on the list's current page.
    /// </summary>
    static StageView Card => StageListView.instance.uiListView.GetCurrentView<StageView>();

    [Fact]
    public void PickingATrackFillsTheBarAndOpensGamePlay()
    {
        var game = new Game();
        game.Do("click card", "wait 0.2");
        float bar = Card.imageLoad.fillAmount;
        // After 0.2 s the bar is partly filled, the status reads Loading, and gameplay is still
        // hidden.
        Assert.True(bar > 0 && bar < 1);
        Assert.StartsWith("Loading ", GameUIManager.instance.status.text);
        Assert.False(GameUIManager.instance.gameContent.activeSelf);
        var card = Card;
        // 300 frames is about five seconds at 60 frames a second. The highest fill seen must reach
        // 1, and the bar is back at 0 once gameplay opens with the track list hidden.
        for (int i = 0; i < 300; i++)
        {
            Engine.Step();
            bar = Math.Max(bar, card.imageLoad.fillAmount);
        }
        Assert.Equal((1f, 0f), (bar, card.imageLoad.fillAmount));
        Assert.Equal(UIAnimation.State.IsHide, GameUIManager.instance.stagesCanvas.state);
        Assert.Equal("Have a relaxing time!", GameUIManager.instance.status.text);
        Assert.True(GameUIManager.instance.gameContent.activeSelf && GameUIManager.instance.touchPanel.activeSelf);
        Assert.True(MapRegenaration.instance.mapCodes.Count > 0);
    }

    [Fact]
    public void TrackContentIsDownloadedCachedAndReadBack()
    {
        var wav = Asset("Musics/track1.wav");
        var mid = Asset("Midi/track1.mid");
        using var server = new Server { Files = { ["a.wav"] = wav, ["a.mid"] = mid } };
        var game = Game.WithDatabase(Database(server.Url + "a.wav", server.Url + "a.mid"));
        // The first game fetches the wav and then the mid, once each, and stores them under the
        // track's source and note names. The clip's sample count is the wav's length less its 44
        // header bytes.
        game.Do("wait 5", "click card", "wait 3");
        Assert.True(GameUIManager.instance.gameContent.activeSelf);
        Assert.Equal(new[] { "/a.wav", "/a.mid" }, server.Asked);
        Assert.Equal(wav, File.ReadAllBytes(Path.Combine(Application.persistentDataPath, "dl.wav")));
        Assert.Equal(mid, File.ReadAllBytes(Path.Combine(Application.persistentDataPath, "dl.mid")));
        Assert.Equal(wav.Length - 44, UIManager.instance.allMusics["dl.wav"].samples);
        Assert.Equal(mid, UIManager.instance.allMidis["dl.mid"]);

        string dir = Application.persistentDataPath;
        // The second game is pointed at the same data folder, so both files are found locally. The
        // server gets no new request, and the log shows the local read.
        game = Game.WithDatabase(Database(server.Url + "a.wav", server.Url + "a.mid"), _ => Application.persistentDataPath = dir);
        game.Do("wait 5", "click card", "wait 3");
        Assert.True(GameUIManager.instance.gameContent.activeSelf);
        Assert.Equal(2, server.Asked.Count);
        Assert.True(game.Saw("DoGetContent Local: " + server.Url + "a.mid dl.mid"));
        Assert.Equal(mid, UIManager.instance.allMidis["dl.mid"]);
    }

    [Fact]
    public void DownloadErrorsRollBackWithTheirMessage()
    {
        using var server = new Server { Files = { ["a.wav"] = Asset("Musics/track1.wav") } };
        // t1's MIDI is missing on the server (404), and t2's audio is on the reserved .invalid
        // domain, which never resolves.
        var game = Game.WithDatabase(Database(server.Url + "a.wav", server.Url + "missing.mid", "http://no-such-host.invalid/a.wav"));
        game.Do("click card", "wait 4");
        // A failed download empties the bar and the status, leaves no dl.mid behind, and shows the
        // error toast.
        Assert.True(game.Saw("Toast Error: Unable to load game...\nError 404 Not Found!"));
        Assert.Equal(0, Card.imageLoad.fillAmount);
        Assert.Equal("", GameUIManager.instance.status.text);
        Assert.False(GameUIManager.instance.gameContent.activeSelf || GameUIManager.Toast.deActiveObject.activeSelf);
        Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "dl.mid")));

        game.Do("swipe 1", "wait 3", "click card", "wait 4");
        Assert.True(game.Saw("Toast Error: Unable to load game...\nCheck your internet connection..."));
        Assert.False(GameUIManager.instance.gameContent.activeSelf);
    }

    [Fact]
    public void TheRatePromptComesEveryFifthPlayUntilRated()
    {
        var game = new Game();
        // Each play loads, starts on touch, reaches the game over note, and goes back to the list,
        // where track1's preview plays again.
        for (int play = 0; play < 4; play++)
        {
            game.Do("click card", "wait 6", "touch", "wait 5");
            Assert.Contains("[GameOverNote] Do it again!", game.Look());
            game.Do("click Back", "wait 1");
            Assert.Equal(("track1", true), (UIManager.instance.musicAudioSource.clip.name, UIManager.instance.musicAudioSource.isPlaying));
        }
        Assert.Equal(4, GameUIManager.userData.stages[0].totalPlay);
        // The fifth pick shows the rate prompt instead of loading. Accepting it marks the user
        // rated and opens the store page, and the next pick loads.
        game.Do("click card", "wait 1");
        Assert.Contains("[MesTitle] LOVE IT...!?", game.Look());
        Assert.Equal(0, Card.imageLoad.fillAmount);
        game.Do("click MesOk", "wait 1");
        Assert.True(GameUIManager.userData.isRated);
        Assert.True(game.Saw("[Application.OpenURL] http://play.google.com/store/apps/details?id=com.example.rhythm"));
        game.Do("click card", "wait 0.2");
        Assert.True(Card.imageLoad.fillAmount > 0);
    }

    [Fact]
    public void WithoutLivesPickingATrackOpensTheShopInsteadOfLoading()
    {
        var game = new Game();
        GameUIManager.userData.currentLife = 0;
        game.Do("click card", "wait 0.5");
        Assert.Contains("[IAPTitle] Thank you for playing our game!", game.Look());
        Assert.Equal(0, Card.imageLoad.fillAmount);
        Assert.False(GameUIManager.Toast.deActiveObject.activeSelf);
    }

    [Fact]
    public void TheGetMoreCardReloadsContentOnlyWhenConnected()
    {
        // DefaultProxy is static, so the finally block puts it back.
        var proxy = HttpClient.DefaultProxy;
        try
        {
            using var server = new Server();
            string db = File.ReadAllText(Scene.DatabasePath);
            var game = Game.WithDatabase(db);
            // The database is rewritten after the build, so Brand New can only come from a reload;
            // swipe 3 reaches the card that triggers it.
            File.WriteAllText(Path.Combine(Application.persistentDataPath, "db.json"), db.Replace("Far Away", "Brand New"));
            HttpClient.DefaultProxy = new WebProxy(server.Url);
            game.Do("swipe 3", "wait 3", "click card", "wait 2");
            // Through the proxy the connection check arrives as "/", answered with 200 by the
            // Files entry for the empty name.
            Assert.Equal(new[] { "/" }, server.Asked);
            Assert.Contains("[CardTitle] Brand New", game.Look());

            // With the server stopped, the check fails and the reload gives way to a connection
            // error toast.
            server.Dispose();
            game.Do("swipe 3", "wait 3", "click card", "wait 1");
            Assert.True(game.Saw("Toast Error: Oops...!\nCheck your internet connection..."));
        }
        finally
        {
            HttpClient.DefaultProxy = proxy;
        }
    }
}
