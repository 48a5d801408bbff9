/*
 * Checks how lives are spent, counted down, refilled and shown in the Lives label. The label reads
 * current/15, with a countdown on a smaller line below. The shared userData is changed directly
 * and the label is then read, or a run is played with the touch command. The shop and video paths
 * need LocalNet so that the connection check is answered locally.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LifeTests
{
    static UserData User => GameUIManager.userData;
    static string Lives => Game.Find<Text>("Lives").text;

    [Fact]
    public void OutOfLivesOpensTheShopAndAVideoGivesLives()
    {
        using var net = new LocalNet();
        var game = new Game();
        game.Do("click card", "wait 6");
        // The shop's watch button and the message box's button (reached by closing the shop) must
        // each refill to 15 and close both popups. Together they log two videos.
        foreach (var watch in new[] { "IAPWatch", "WatchAdsToGetLifes" })
        {
            User.currentLife = 0;
            game.Do("touch", "wait 0.5");
            Assert.False(MapRegenaration.instance.player.isStart);
            var screen = game.Look();
            Assert.Contains("[IAPTitle] Opss...! | You don’t have any life left to continue...", screen);
            Assert.Contains("[IAPWatchTitle] Get 15 lifes", screen);
            if (watch == "WatchAdsToGetLifes")
            {
                game.Do("click IAPClose", "wait 0.5");
                screen = game.Look();
                Assert.Contains("[MesTitle] OOPS...!", screen);
                Assert.Contains("[MesNote] Watch a video to get 15 lifes", screen);
            }
            game.Do("click " + watch, "wait 0.5");
            Assert.Equal(15, User.currentLife);
            Assert.StartsWith("15/15", Lives);
            Assert.False(Game.Find<PopupIAP>("IAP").gameObject.activeSelf || Game.Find<PopupMesBox>("MesBox").gameObject.activeSelf);
        }
        Assert.Equal(2, Array.FindAll(game.Log, l => l.StartsWith("[ads] video")).Length);
    }

    [Fact]
    public void ARunSpendsALifeThatRefillsAfterLifeBySeconds()
    {
        var game = new Game();
        game.Do("click card", "wait 6");
        var data = User;
        // Frames run for 1.5 s while userData is null, and then the same object is put back.
        GameUIManager.userData = null;
        game.Do("wait 1.5");
        GameUIManager.userData = data;
        User.gameConfig.lifeBySeconds = 2;
        game.Do("touch", "wait 0.3");
        // With lifeBySeconds at 2, the spent life starts a countdown under a minute. 2.5 s later
        // it has refilled to 15/15 with the countdown cleared.
        Assert.StartsWith("14/15\n<size=16>00:0", Lives);
        game.Do("wait 2.5");
        Assert.Equal("15/15", Lives);
        Assert.Equal(0, User.currentLifeCountDown);
    }

    [Fact]
    public void LivesAreCappedOnlyForSingleRefillsAndInfiniteLifeStacks()
    {
        var game = new Game();
        User.currentLife = 14;
        // A single life stops at the cap of 15. Adding 15 to 10 gives 25 and clears the countdown.
        LifeCountdownHelper.AddLife(1);
        LifeCountdownHelper.AddLife(1);
        Assert.Equal(15, User.currentLife);
        User.currentLife = 10;
        User.currentLifeCountDown = 30;
        LifeCountdownHelper.AddLife(15);
        Assert.Equal((25, 0), (User.currentLife, User.currentLifeCountDown));
        Assert.Equal("25/15", Lives);

        User.currentLife = 0;
        // Spending at 0 does nothing, and spending keeps a running countdown.
        LifeCountdownHelper.ReduceLife();
        Assert.Equal(0, User.currentLife);
        User.currentLife = 5;
        LifeCountdownHelper.ReduceLife();
        User.currentLifeCountDown = 42;
        LifeCountdownHelper.ReduceLife();
        Assert.Equal((3, 42), (User.currentLife, User.currentLifeCountDown));
        Assert.Equal("3/15\n<size=16>00:42</size>", Lives);

        // Two calls stack to 48 hours. The label then shows 999+, and spending a life leaves 15.
        LifeCountdownHelper.InfiniteLife();
        LifeCountdownHelper.InfiniteLife();
        LifeCountdownHelper.ReduceLife();
        Assert.Equal((15, 0, 48 * 3600L), (User.currentLife, User.currentLifeCountDown, User.infinityLifeCountDown));
        game.Do("wait 2.5");
        Assert.StartsWith("999+\n<size=16>47:59:5", Lives);
        Assert.Equal(0, User.currentLifeCountDown);

        User.infinityLifeCountDown = 0;
        User.currentLife = 3;
        game.Do("wait 1.5");
        // When infinite life ends below the cap, a countdown of about a minute starts again.
        Assert.InRange(User.currentLifeCountDown, 58, 60);
    }
}
