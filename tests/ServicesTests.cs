/*
 * Checks how the game reaches outside services through Host.WebServices, which records leaderboard
 * requests and analytics hits, and through the plugins' static flags for ads, purchases and
 * Facebook. Leaderboard calls are the recorded requests under /v1/, named by the path after that
 * prefix. Requests are answered on other threads, so waits go through Answered. It runs frames and
 * sleeps in real time for up to 15 seconds, rather than counting game time alone.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using IngameStatus = IngameManager.Status;
using KGui;
using Plugins.Scoreoid;
using UnityEngine;
using Xunit;

/// <summary>Jobs 1, 6, 12, 14, 15, 16: the leaderboard, store, ads, Facebook and analytics as the game reaches them.</summary>
public class ServicesTests
{
    [Fact]
    public void ANewDeviceIsCreatedOnTheLeaderboardThenLookedUpAndItsSkillLevelsRead()
    {
        Host.StartWebServices();
        Play.Start();
        Answered(() => Calls().Contains("getPlayerData"), "the skill levels to be read");

        // A new device asks for its player, creates it when it is missing, asks again and reads
        // its data, all four calls under one username.
        Assert.Equal(new[] { "getPlayer", "createPlayer", "getPlayer", "getPlayerData" }, Calls());
        var requests = Leaderboard();
        Assert.Single(requests.Select(r => r.Fields["username"]).Distinct());
        Assert.NotNull(Host.WebServices.FindPlayer(requests[0].Fields["username"]));
        Assert.Equal("skills", requests.Last().Fields["key"]);
    }

    [Fact]
    public void AReachedLevelBecomesTheBestLevelAndAShopUpgradeIsStoredOnTheLeaderboard()
    {
        Host.StartWebServices();
        string dir = TestData.NewDir();
        EngineHost.Reset(dir);
        // 1000 coins saved beforehand so that the shop upgrade can be bought.
        CoinManager.Add(1000);
        Play.ToMainMenu(dir);
        Answered(() => Calls().Contains("getPlayerData"), "the player to be read");
        string user = Leaderboard()[0].Fields["username"];

        SolravioUser.ReachLevel(7);
        Answered(() => SolravioUser.BestLevel() == 7, "the best level to be 7");
        Assert.Equal(7, Host.WebServices.FindPlayer(user).BestScore);

        Play.Tap("btn_start");
        Play.Tap("btn_menu_shop");
        Play.Tap("btnUpgrade");
        Answered(() => Host.WebServices.FindPlayer(user).Data.ContainsKey("skills.BasicSkill"), "the level to be stored");
        // The first upgrade stores BasicSkill level "2" under skills.BasicSkill.
        Assert.Equal("2", Host.WebServices.FindPlayer(user).Data["skills.BasicSkill"]);

        // When the reload after a saved score fails, the user that was there stays.
        SolravioUser.ReachLevel(9);
        // Waits up to 15 real seconds for the server to hold score 9, then 300 ms more before
        // stopping it, so the reload that follows the save fails.
        var clock = Stopwatch.StartNew();
        while (Host.WebServices.FindPlayer(user).BestScore != 9 && clock.Elapsed.TotalSeconds < 15) Thread.Sleep(2);
        Thread.Sleep(300);
        Host.WebServices.Stop();
        try
        {
            bool reloading = false;
            // reloading latches once the best level reads 0 during the reload; the wait then needs
            // it back at 7, the user held before the failed reload.
            Answered(() => (reloading |= SolravioUser.BestLevel() == 0) && SolravioUser.BestLevel() == 7, "the user to be kept");
        }
        finally
        {
            // Restarted in finally so the following tests still have the services.
            Host.StartWebServices();
        }
    }

    [Fact]
    public void TheCoinPageShowsTheStorePackagesAndAddsCoinsOnlyForAPaidPurchaseOrAWatchedAd()
    {
        Play.ToMainMenu();
        Play.Tap("btn_start");
        Play.Tap("btn_menu_coin");
        // Both packages must be listed and buyable.
        Play.Until(() => Items().Length == 2 && Items().All(i => i.buyButton.canBuy), "the packages");
        var first = Items().Single(i => i.id.EndsWith("package1"));
        var second = Items().Single(i => i.id.EndsWith("package2"));
        Assert.Equal(new[] { "Coin + 1000", "$0.99", "Coin + 3000", "$2.99" },
                     new[] { first.textCoin.text, Price(first), second.textCoin.text, Price(second) });

        int coins = CoinManager.Current();
        // With PayNextPurchases off, the purchase adds nothing; with it on, package 1 adds 1000.
        TapOn(first.buyButton);
        Assert.Equal(coins, CoinManager.Current());

        com.pelsalix.unityiap.Main.PayNextPurchases = true;
        TapOn(first.buyButton);
        Assert.Equal(coins + 1000, CoinManager.Current());

        Play.Tap("btn_FreeCoin");
        // A watched free-coin ad adds AdColony.RewardAmount.
        Assert.Equal(coins + 1000 + AdColony.RewardAmount, CoinManager.Current());
    }

    [Fact]
    public void AfterAWinTheShareLogsInAndPostsAndABoxPaysTheDrawnMultipleOfTheRoundsCoins()
    {
        Play.ToStage(1);
        int before = CoinManager.Current();
        Play.ClearStage();
        // The coins earned by clearing stage 1.
        int round = CoinManager.Current() - before;
        Play.Tap("btnClose");
        Play.Tap("btn_FbShare");
        Assert.True(Facebook.FB.IsLoggedIn);
        Assert.Single(Facebook.FB.PostedFeeds);

        int coins = CoinManager.Current();
        Play.Tap("Box2");
        var result = Play.Find<PopUpMessage.LuckyDrawResultPopManager>();
        Play.Until(() => result.textMesh.text != "", "the drawn multiple");
        // The first character of the result text is dropped before parsing the multiple.
        float multiple = float.Parse(result.textMesh.text.Substring(1));
        Assert.Contains(multiple, new[] { 1.5f, 2f, 3f, 4f, 5f });
        // The box adds the round's coins times (multiple − 1), rounded up: a round of 101 with
        // multiple 1.5 pays ceil(50.5) = 51.
        Assert.Equal(coins + Mathf.CeilToInt(round * (multiple - 1)), CoinManager.Current());
    }

    [Fact]
    public void AButtonPressAndEveryTenthPlayedMinuteReachTheCollector()
    {
        string dir = TestData.NewDir();
        EngineHost.Reset(dir);
        // Nine saved minutes, so the next one makes 10, a multiple of ten, and sends the Time hit.
        Prefs.SetInt("played time", 9);
        Prefs.Save();
        Play.ToMainMenu(dir);
        Play.Tap("btn_credit");

        Answered(() => Hit("Button Event", "MainMenu", "btn_credit"), "the button hit");
        Answered(() => Hit("Time", "Played Minutes", "10"), "the played-minute hit");
    }

    [Fact]
    public void TheBannerShowsOnTheMenuAndThePausePopupAndHidesWhilePlayingAndAStagePlayedIsOneAnalyticsSession()
    {
        Host.StartWebServices();
        Play.ToMainMenu();
        // The banner shows on the menu, hides while playing, and shows again on the pause popup.
        Assert.True(com.pelsalix.unityadmob.Main.Shown);
        Play.Tap("btn_start");
        Play.Tap("btn_stage(Clone)");
        Play.Until(() => NormalIngameManager.instance != null && NormalIngameManager.instance.statusCurrent == IngameStatus.Playing, "stage 1");
        Assert.False(com.pelsalix.unityadmob.Main.Shown);

        Play.Tap("IngamePause");
        Assert.True(com.pelsalix.unityadmob.Main.Shown);
        Play.Tap("Pause_Resume");
        Play.Until(() => NormalIngameManager.instance.statusCurrent == IngameStatus.Playing, "play to resume");
        Assert.False(com.pelsalix.unityadmob.Main.Shown);

        // One stage played is one session: Start is sent once while playing, and End only after
        // the stage is lost.
        Answered(() => Sessions("Start") == 1, "the session start");
        Assert.Equal(0, Sessions("End"));
        Play.Until(() => NormalIngameManager.instance.statusCurrent == IngameStatus.Lose, "the stage to be lost", 120);
        Answered(() => Sessions("End") == 1, "the session end");
        Assert.Equal(1, Sessions("Start"));
    }

    // Runs frames until the condition holds, in real time too: web requests are answered on other threads.
    static void Answered(Func<bool> condition, string what)
    {
        var clock = Stopwatch.StartNew();
        while (!condition() && clock.Elapsed.TotalSeconds < 15)
        {
            Host.Frame();
            Thread.Sleep(2);
        }
        // Checked once more after the loop so a failure reflects the condition's last state.
        Assert.True(condition(), "timed out waiting for " + what);
    }

    static WebServices.RecordedRequest[] Leaderboard()
    {
        return Host.WebServices.Requests.Where(r => r.Path.StartsWith("/v1/")).ToArray();
    }

    static string[] Calls()
    {
        // Substring(4) drops "/v1/", leaving the call name.
        return Leaderboard().Select(r => r.Path.Substring(4)).ToArray();
    }

    static bool Hit(string category, string action, string label)
    {
        // ec, ea and el are the analytics event's category, action and label fields.
        return Host.WebServices.AnalyticsHits.Any(h => h["ec"] == category && h["ea"] == action && h["el"] == label);
    }

    static int Sessions(string action)
    {
        return Host.WebServices.AnalyticsHits.Count(h => h["ec"] == "Session" && h["ea"] == action);
    }

    static BuyCoinItem[] Items()
    {
        return Find.AllTypeOf<BuyCoinItem>();
    }

    static string Price(BuyCoinItem item)
    {
        return item.buyButton.transform.Find("Price").GetComponent<TextMesh>().text;
    }

    static void TapOn(KUIButton button)
    {
        Play.Until(() => button.currentStatus == KUIButton.Status.Normal, button.name + " to be tappable");
        // Taps the button's collider centre through the main menu camera once the button is
        // Normal.
        Host.Tap((Vector2)Play.Find<MainMenuManager>().camera.WorldToScreenPoint(button.collider.bounds.center));
    }
}
