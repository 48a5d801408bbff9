/*
 * Checks the message box and the popups opened from cards and settings: which buttons each show
 * offers, which actions run and when, a timed unlock by video, resetting the user's record, and
 * the settings tab to open. Visibility is judged by activeInHierarchy, and stored state by
 * GameUIManager.userData and the saved copy.
 */
using UnityEngine;
using Xunit;

public class PopupTests
{
    /// <summary>
    /// Uses the hierarchy, so a button counts as hidden whenever its popup is.
    /// </summary>
    static bool Shown(string name) => Game.Find<Component>(name).gameObject.activeInHierarchy;

    [Fact]
    public void AMessageBoxRunsOnlyTheActionsOfItsLastShow()
    {
        var game = new Game();
        var box = GameUIManager.MesBox;
        string ran = "";
        box.Show("First", "one", "n", false, () => ran += "ok1", () => ran += "cancel1");
        // The second Show replaces the first one's actions. The title is upper-cased, with the
        // body below it in size 32.
        box.Show("Title", "body", "note", false, () => ran += "ok2", () => ran += "cancel2");
        Assert.Equal("TITLE\n<size=32>\nbody</size>", box.title.text);
        Assert.True(Shown("MesOk") && Shown("MesCancel") && !Shown("MesClose") && !Shown("WatchAdsToUnlock"));
        // OK runs its action only after the close animation, 0.5 s later.
        game.Do("click MesOk");
        Assert.Equal("", ran);
        game.Do("wait 0.5");
        Assert.Equal("ok2", ran);
        Assert.False(Shown("MesBox"));
        // A Show with no actions hides Cancel, and OK then runs no earlier action.
        box.Show("T", "m");
        Assert.False(Shown("MesCancel"));
        game.Do("click MesOk", "wait 0.5");
        Assert.Equal("ok2", ran);
        box.Show("T", "m", "", false, null, () => ran += "-cancel3");
        game.Do("click MesCancel", "wait 0.5");
        Assert.Equal("ok2-cancel3", ran);
    }

    [Fact]
    public void ALockedTrackAsksForTheUnlockAndAVideoOpensItForAnHour()
    {
        var game = new Game();
        // The second card is locked: it shows the unlock prompt with its watch button and Close,
        // and the bar stays empty.
        game.Do("swipe 1", "wait 2", "click card", "wait 0.5");
        Assert.Contains("\"FIRST STEPS\"", GameUIManager.MesBox.title.text);
        Assert.True(Shown("WatchAdsToUnlock") && Shown("MesClose") && !Shown("MesOk"));
        Assert.Equal(0, GameUIManager.curStageView.imageLoad.fillAmount);
        game.Do("click MesClose", "wait 0.5", "click card", "wait 0.5");
        // LocalNet answers the connection check made for the video.
        using (new LocalNet())
            game.Do("click WatchAdsToUnlock", "wait 0.5");
        var stage = GameUIManager.userData.stages[1];
        // unlockTemp holds, in ticks, one hour from now, to within a minute. The permanent unlock
        // stays 0, while the card shows its number and loads.
        Assert.InRange(stage.unlockTemp - System.DateTime.Now.AddHours(1).Ticks, -System.TimeSpan.TicksPerMinute, 0);
        Assert.False(Shown("MesBox"));
        Assert.Contains("[CardNumber] 2", game.Look());
        game.Do("click card", "wait 0.2");
        Assert.True(GameUIManager.curStageView.imageLoad.fillAmount > 0);
        Assert.Equal(0, stage.unlock);
    }

    [Fact]
    public void ResettingDataWipesTheRecordOnlyWhenConfirmed()
    {
        var game = new Game();
        // Opening and closing the locked prompt makes the second card current, so SaveUserData
        // records the rank 3 on it.
        game.Do("swipe 1", "wait 2", "click card", "wait 0.5", "click MesClose", "wait 0.5");
        var stages = GameUIManager.userData.stages;
        stages[1].unlock = 1;
        GameUIManager.curStage = stages[1];
        GameUIManager.SaveUserData(5, 3, 90);
        game.Do("click Settings", "click ResetData");
        Assert.True(Shown("MesCancel") && !Shown("MesClose"));
        // Cancel keeps the record; only OK wipes it.
        game.Do("click MesCancel", "wait 0.5");
        Assert.Equal(3, GameUIManager.userData.stages[1].rank);
        game.Do("click ResetData");
        Assert.Contains("RESET DATA", GameUIManager.MesBox.title.text);
        game.Do("click MesOk", "wait 2");
        Assert.True(game.Saw("Toast Notice: Your record is deleted!"));
        var saved = (UserData)StorageHelper.LoadData<UserData>("userData");
        // Both the live data and the copy stored as userData must hold four stages at zero, no
        // last stage, and stage 2 locked again, so card 2 shows no number.
        foreach (var data in new[] { GameUIManager.userData, saved })
        {
            Assert.Equal(4, data.stages.Count);
            Assert.All(data.stages, s => Assert.Equal((0, 0, 0), (s.rank, s.process, s.perfect)));
            Assert.Equal((0, 0), (data.lastPlayStage, data.stages[1].unlock));
        }
        Assert.Equal(4, Game.Cards);
        Assert.DoesNotContain("[CardNumber] 2", game.Look());
    }

    [Fact]
    public void TheSettingsPopupOpensOnTheAskedTab()
    {
        var game = new Game();
        var tabs = Game.Find<UIToggleGroup>("SettingsPopup").toggles;
        // About opens settings on the second tab, and Settings on the first.
        game.Do("click About");
        Assert.True(Shown("SettingsPopup") && !tabs[0].isOn && tabs[1].isOn);
        game.Do("click Settings");
        Assert.True(tabs[0].isOn && !tabs[1].isOn);
        game.Do("click SettingsClose", "wait 0.5");
        Assert.False(Shown("SettingsPopup"));
    }
}
