/*
 * Drives a Game through the game-over popup and checks what it shows and does. Each test builds a
 * fresh Game with Ready, then reaches the popup either by letting a run end or by calling
 * PopupGameOver.Show directly, and presses buttons through Game.Do. The assertions read the
 * popup's texts, its active buttons, Game.Log lines, the player's position and the saved stage
 * data. Player and Over are looked up on each access, so they follow the Game built last.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameOverTests
{
    static PlayerController Player => MapRegenaration.instance.player;
    static PopupGameOver Over => GameUIManager.instance.popupGameOver;

    /// <summary>
    /// Gives the names of the buttons whose own GameObject is active, space-separated and in this
    /// fixed order. For example, with only Restart, Share and Next active it gives "Restart Share
    /// Next".
    /// </summary>
    static string Shown => string.Join(" ", new[] { "Reborn", "WatchAdsToReborn", "Back", "Restart", "Share", "Next" }
        .Where(n => Game.Find<Button>(n).gameObject.activeSelf));

    static Game Ready()
    {
        var game = new Game();
        game.Do("click card", "wait 6");
        return game;
    }

    [Fact]
    public void PastACheckpointTheRunContinuesFromIt()
    {
        var game = Ready();
        // AutoPlay carries the run past the checkpoint. Switching it off lets the run end, after
        // which the popup is expected.
        Game.Find<Toggle>("AutoPlay").isOn = true;
        game.Do("touch", "wait 11");
        Game.Find<Toggle>("AutoPlay").isOn = false;
        game.Do("wait 6");
        var screen = game.Look();
        Assert.Contains("[GameOverTitle] First Steps | <size=32>Need more 51% to get 3 stars</size>", screen);
        Assert.Contains("[GameOverNote] Continue from last checkpoint?", screen);
        Assert.Equal("Reborn Back Restart Share", Shown);
        // The checkpoint is taken before Reborn so that the position and the music time can be
        // compared with it afterwards.
        var checkpoint = MapRegenaration.instance.GetStart(0.4f, out _);
        game.Do("click Reborn", "wait 1");
        Assert.False(Over.gameObject.activeSelf);
        Assert.Equal(checkpoint.transform.position, Player.transform.position);
        game.Do("touch", "wait 0.3");
        Assert.True(Player.isStart);
        Assert.InRange(UIManager.instance.musicAudioSource.time, checkpoint.playerState.atTime, checkpoint.playerState.atTime + 0.5f);
    }

    [Fact]
    public void DieAndContinueLayoutsCountDeathsAndContinuesForAds()
    {
        var game = Ready();
        // In these tests Show's first number appears as "N% perfect" and is saved as perfect, the
        // second is saved as rank, and the third is the progress text and is saved as process.
        Over.Show(80, 0, 5);
        Assert.Equal("First Steps\n<size=32>Need more 95% to get 3 stars</size>", Over.title.text);
        Assert.Equal(("Do it again!", "5<size=20></size>"), (Over.note.text, Over.processText.text));
        Assert.Equal("Back Restart Share", Shown);
        Over.Show(70, 1, 45);
        Assert.Equal("Continue from last checkpoint?", Over.note.text);
        Over.Show(60, 0, 30);
        Assert.EndsWith("Need 16% more for new best</size>", Over.title.text);
        Assert.Equal(("60% perfect", "30<size=20>%</size>"), (Over.note.text, Over.processText.text));
        // No ad is logged through the first three Show calls. The fourth logs one video ad and
        // leaves dieCount at 0.
        Assert.DoesNotContain("[ads]", string.Join("\n", game.Log));
        Over.Show(10, 0, 3);
        Assert.True(game.Saw("[ads] video zone=video"));
        Assert.Equal(0, Over.dieCount);

        Over.Show(70, 1, 50);
        Assert.Equal("Watch a video to continue from last checkpoint?", Over.note.text);
        Assert.Equal("WatchAdsToReborn", Shown);
        Assert.Equal(1, Over.rebornTimerImage.fillAmount);
        // The two skips take the full timer to about a quarter. After waiting 4.5, the popup falls
        // back to the plain layout.
        game.Do("click SkipCountdown", "click SkipCountdown");
        Assert.InRange(Over.rebornTimerImage.fillAmount, 0.24f, 0.25f);
        game.Do("wait 4.5");
        Assert.Equal("One more time!", Over.note.text);
        Assert.Equal("Back Restart Share", Shown);

        // With removedAds, Reborn replaces WatchAdsToReborn, and three more Show calls log no new
        // ad.
        GameUIManager.userData.removedAds = true;
        Over.Show(70, 1, 50);
        Assert.Equal("Reborn Back Restart Share", Shown);
        Over.Show(10, 0, 3);
        Over.Show(10, 0, 3);
        Over.Show(10, 0, 3);
        Assert.Single(game.Log, l => l.StartsWith("[ads]"));
    }

    [Fact]
    public void AWinUnlocksTheNextTrackOnceAndTheResultIsSaved()
    {
        var game = Ready();
        var dir = Application.persistentDataPath;
        Over.Show(95, 3, 100);
        Assert.Equal("Restart Share Next", Shown);
        Assert.Contains(Over.title.text.Split('\n')[1], Over.listString.Select(s => "<size=32>" + s + "</size>"));
        Assert.Equal(("95% perfect", "rank3"), (Over.note.text, Over.rankImage.sprite.name));
        Assert.Equal(1, GameUIManager.userData.stages[1].unlock);
        // A second win on the same stage logs no second unlock toast.
        Over.Show(90, 2, 100);
        Assert.Equal("Toast Unlock: Unlock “Second Wind”...", Assert.Single(game.Log, l => l.StartsWith("Toast Unlock")));

        GameUIManager.curStage = GameUIManager.userData.stages[2];
        GameUIManager.curTrack = GameUIManager.userData.tracks[2];
        Over.Show(88, 3, 100);
        Assert.Equal("Far Away", Over.title.text.Split('\n')[0]);
        Assert.Single(game.Log, l => l.StartsWith("Toast Unlock"));
        Assert.DoesNotContain(game.Log, l => l.StartsWith("[error] PopupGameOver"));
        Assert.Equal(0, GameUIManager.userData.stages[3].unlock);

        // The second Game is pointed at the first one's data folder, so the checks read what was
        // saved. Stage 0 keeps 95/3 rather than the later 90/2.
        new Game(_ => Application.persistentDataPath = dir);
        var stages = GameUIManager.userData.stages;
        Assert.Equal((95, 3, 100, 1), (stages[0].perfect, stages[0].rank, stages[0].process, stages[1].unlock));
        Assert.Equal((88, 3), (stages[2].perfect, stages[2].rank));
    }

    [Fact]
    public void TheButtonsRestartShareWatchToContinueAndGoToTheNextTrack()
    {
        using var net = new LocalNet();
        var game = Ready();
        Over.Show(50, 0, 5);
        game.Do("click Share");
        Assert.True(game.Saw("[Android]"));
        // savePoint is set before each button so that Restart, which goes to the origin with
        // savePoint 0, can be told apart from WatchAdsToReborn, which goes to GetStart(0.4f).
        Player.savePoint = 0.4f;
        game.Do("click Restart", "wait 0.5");
        Assert.False(Over.gameObject.activeSelf);
        Assert.Equal((Vector3.zero, 0f), (Player.transform.position, Player.savePoint));

        Over.rebornCount = 5;
        Over.Show(50, 1, 50);
        Player.savePoint = 0.4f;
        game.Do("click WatchAdsToReborn", "wait 0.5");
        Assert.True(game.Saw("[ads] video zone=rewardedVideo"));
        Assert.Equal(MapRegenaration.instance.GetStart(0.4f, out _).transform.position, Player.transform.position);
        Assert.Equal((0, 0f), (Over.rebornCount, Over.rebornTimerImage.fillAmount));

        // Next opens stage index 1 in the carousel and hides gameContent.
        Over.Show(95, 3, 100);
        game.Do("click Next");
        Assert.True(game.Saw("Stage Click: Second Wind"));
        Assert.Equal(1, GameUIManager.curStage.index);
        Assert.True(Game.Find<StageListView>("Carousel").isActiveAndEnabled);
        Assert.False(GameUIManager.instance.gameContent.activeSelf);
        Assert.Equal(0, Over.dieCount);
    }
}
