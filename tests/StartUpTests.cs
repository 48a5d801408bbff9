/*
 * Checks what a fresh start produces, both from the bundled database and from saved data. That
 * covers the stage cards and their locks, the lives text, the menu and track music, the settings
 * that survive a restart without a database, the progress rules in GameUIManager, and the defaults
 * for fields a database leaves out. Game.WithDatabase starts a game from the given database text,
 * or from none when passed null. The restart test uses its callback to point persistentDataPath
 * back at the first game's folder.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class StartUpTests
{
    [Fact]
    public void StartUpReadsTheDatabaseAndDrawsTheCards()
    {
        var game = new Game();
        var screen = game.Look();
        Assert.Contains("[CardTitle] First Steps", screen);
        Assert.Contains("[CardTitle] get more...", screen);
        Assert.Contains("[Lives] 15/15", screen);
        // There are four cards. Only the first shows its number, and the other three show the
        // lock.
        Assert.Equal(4, Game.Cards);
        var cards = StageListView.instance.uiListView.content.GetComponentsInChildren<StageView>(true);
        Assert.Equal(new[] { true, false, false, false }, cards.Select(c => c.numbText.gameObject.activeSelf));
        Assert.Equal(new[] { false, true, true, true }, cards.Select(c => c.isLocked.gameObject.activeSelf));
        Assert.Equal(60, GameUIManager.userData.gameConfig.lifeBySeconds);
        Assert.Equal(4, ((UserData)StorageHelper.LoadData<UserData>("userData")).stages.Count);
        game.Do("wait 2");
        var music = UIManager.instance.musicAudioSource;
        // After two seconds the menu music has given way to track1, which plays without looping at
        // full volume.
        Assert.Equal(new[] { "[audio] play menu", "[audio] play track1" }, game.Log.Where(l => l.StartsWith("[audio]")));
        Assert.True(music.isPlaying && !music.loop && music.volume == 1 && GameUIManager.curTrack.id == "t1");
    }

    [Fact]
    public void SettingsAndRecordComeBackAfterARestartWithoutTheDatabase()
    {
        var game = new Game();
        game.Do("click Settings", "slide Volume 0.4", "click Sound", "click Music", "click CameraFX");
        // Eleven clicks on Version come before the Debug click, and the restart later finds debug
        // mode and auto play switched on.
        for (int i = 0; i < 11; i++)
            game.Do("click Version");
        game.Do("click Debug");
        var stages = GameUIManager.userData.stages;
        stages[1].unlock = 1;
        GameUIManager.curStage = stages[1];
        // After the restart, SaveUserData(7, 2, 80) shows up as rank 2 and process 80 on stage 1,
        // with the list opened on page 1.
        GameUIManager.SaveUserData(7, 2, 80);
        string dir = Application.persistentDataPath;

        // The second game reuses the first game's data folder so the saved file is read back. With
        // no database the content fetch logs IsFaulted, and the saved record supplies the stages.
        game = Game.WithDatabase(null, _ => Application.persistentDataPath = dir);
        game.Do("wait 2");
        var ui = UIManager.instance;
        Assert.False(ui.soundToggle.isOn);
        Assert.True(!ui.musicToggle.isOn && ui.musicAudioSource.mute && !ui.musicVolume.interactable);
        Assert.Equal(0.4f, ui.musicVolume.value);
        Assert.True(ui.cameraFXToggle.isOn && ui.bloomOptimized.enabled && ui.bloomAndFlares.enabled);
        Assert.True(UIManager.isDebugMode && ui.debugGroup.activeSelf && ui.autoPlayToggle.isOn);
        Assert.True(game.Saw("GetGameContent: IsFaulted"));
        Assert.Contains("[CardNumber] 2", game.Look());
        Assert.Equal((2, 80, 1), (GameUIManager.userData.stages[1].rank, GameUIManager.userData.stages[1].process, StageListView.instance.uiListView.CurrentPage));
        Assert.Equal("track2", ui.musicAudioSource.clip.name);
    }

    [Fact]
    public void ConfigRules()
    {
        new Game();
        var player = MapRegenaration.instance.player;
        // A save point is granted from process 40 (0.4) up to a cap of 0.7 at 100. isNew is false
        // when the point found is not above the player's current savePoint, as 69 with 0.4 shows.
        Assert.Equal((0f, false), (GameUIManager.GetSavePointByProcess(39, out bool isNew), isNew));
        Assert.Equal((0.4f, true), (GameUIManager.GetSavePointByProcess(40, out isNew), isNew));
        Assert.Equal((0.7f, true), (GameUIManager.GetSavePointByProcess(100, out isNew), isNew));
        player.savePoint = 0.4f;
        Assert.Equal((0.4f, false), (GameUIManager.GetSavePointByProcess(69, out isNew), isNew));
        // 0.5 still falls in the first bonus range, and 0.51 gives 0.
        Assert.Equal((1, 0), (GameUIManager.GetBonusByRange(0.5f), GameUIManager.GetBonusByRange(0.51f)));
        // Stars: below 40 gives none, 40 up to 70 gives one, 70 gives two and 100 gives three.
        Assert.Equal(new[] { 0, 1, 1, 2, 3 }, new[] { 39, 40, 69.9f, 70, 100 }.Select(GameUIManager.GetStarByProcess));
        Assert.Equal((40, 70), (GameUIManager.GetMinSavePoint(), GameUIManager.GetMaxSavePoint()));
        var stages = GameUIManager.userData.stages;
        // The first stage is unlocked here. The second unlocks once the first reaches rank 2, and
        // the third stays locked while the second has rank 0.
        Assert.Equal(1, GameUIManager.CheckTrackUnlock(stages[0]).unlock);
        stages[0].rank = 1;
        Assert.Equal(0, GameUIManager.CheckTrackUnlock(stages[1]).unlock);
        stages[0].rank = 2;
        Assert.Equal(1, GameUIManager.CheckTrackUnlock(stages[1]).unlock);
        Assert.Equal(0, GameUIManager.CheckTrackUnlock(stages[2]).unlock);
    }

    [Fact]
    public void FieldsMissingFromTheDatabaseKeepTheirDefaults()
    {
        var game = Game.WithDatabase("""
            { "config": { "lifeMax": 5, "pointSave": [0, 50] },
              "contents": { "a": { "index": 0, "id": "a", "name": "Only", "source": "Musics/track1", "note": "Midi/track1" }, "b": { "index": 1 } } }
            """);
        var config = GameUIManager.userData.gameConfig;
        // Only lifeMax and pointSave come from the database; every other config field checked here
        // keeps its default.
        Assert.Equal((5, 120, 20, 2, 1), (config.lifeMax, config.lifeBySeconds, config.countDieToRate, config.starToUnlockNewStage, config.unlockDefault));
        Assert.Equal(new[] { 0, 50 }, config.pointSave);
        Assert.Equal(new[] { 40, 70, 100 }, config.pointStar);
        Assert.Equal(0.35f, config.pointBonus[0].range);
        // Entry "b" gives only an index, so it gets an empty id, the "coming soon..." name and
        // isPublished true.
        var soon = GameUIManager.userData.tracks[1];
        Assert.Equal(("", "coming soon...", true), (soon.id, soon.name, soon.isPublished));
        Assert.Contains("[CardTitle] coming soon...", game.Look());
    }
}
