/*
 * Drives the select menu from a fresh save holding 8500 coins into its shop page, taps through it
 * like a player, and checks coins, prices, locks and the notice against the game's own data. The
 * shop test buys the basic attack upgrade and sees the machine gun panel locked and its
 * description open and close. It then unlocks the gun directly through SkillManager, buys its next
 * level and reopens the shop. Panel waits for each page to settle before reading it.
 * CoinCountsShown keeps only counters whose text the host prints at their screen position.
 */
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using SelectMenu;
using SkillGroup;
using UnityEngine;
using Xunit;

/// <summary>Job 5: the shop page of the select menu.</summary>
public class ShopTests
{
    [Fact]
    public void UpgradesCostTheirPriceLockedSkillsWaitTheNoticeAsksForCoinsAndEachCountShownIsTheSavedCoins()
    {
        string dir = TestData.NewDir();
        EngineHost.Reset(dir);
        CoinManager.Add(8500);
        Play.ToMainMenu(dir);
        Play.Tap("btn_start");
        Host.Wait(1);
        // Every coin counter the player can see, however many, must read the saved total.
        Assert.All(CoinCountsShown(), count => Assert.Equal("8500", count));
        Play.Tap("btn_menu_shop");
        var basic = Panel<BasicSkillMenuManager>();
        // On the shop page exactly one counter is visible.
        Assert.Equal(new[] { "8500" }, CoinCountsShown());
        Assert.False(Notice());
        int price = BasicAttackData.NextPrice();
        float damage = BasicAttackData.CurrentDamage();
        Assert.Equal(price, basic.btnUpgrade.coin);
        Play.Tap("btnUpgrade");
        Play.Until(() => CoinManager.Current() == 8500 - price && BasicAttackData.CurrentDamage() > damage, "the basic attack upgrade");

        Play.Tap("btnShopDown");
        var gun = Panel<ActiveSkillMenuManager>();
        Assert.True(gun.tranSkillLock.renderer.enabled);
        Assert.Equal(KGui.KUIButton.Status.Disabled, gun.btnUpgrade.currentStatus);
        Play.Tap("btnQuestion");
        Play.Until(() => Play.Find<PopUpMessage.SkillDescPopMessageManager>() != null, "the skill description");
        Play.Tap("btnClose");
        Play.Until(() => Play.Find<PopUpMessage.SkillDescPopMessageManager>() == null, "the description to close");

        // The skill is upgraded outside the menu, so the shop is paged up and back down to make
        // the gun panel read its new state.
        new SkillManager().Upgrade(Skill.Type.MachineGun);
        Play.Tap("btnShopUp");
        Panel<BasicSkillMenuManager>();
        Play.Tap("btnShopDown");
        gun = Panel<ActiveSkillMenuManager>();
        Assert.False(gun.tranSkillLock.renderer.enabled);
        price = new SkillManager().NextPowerOf(Skill.Type.MachineGun).price;
        Assert.Equal(price, gun.btnUpgrade.coin);
        Play.Tap("btnUpgrade");
        // After the direct upgrade, buying once must reach level 2.
        Play.Until(() => new SkillManager().CurrentLevelOf(Skill.Type.MachineGun) == 2, "the skill upgrade");
        Assert.Equal(8000 - price, CoinManager.Current());

        Play.Tap("btn_menu_stage");
        Play.Tap("btn_menu_shop");
        Panel<ActiveSkillMenuManager>();
        // The notice, hidden on the first visit, must show when the shop is reopened after these
        // purchases.
        Assert.True(Notice());
    }

    /// <summary>Waits for the shop's panel of that kind to settle with its buttons enabled.</summary>
    static T Panel<T>() where T : SkillMenuManager
    {
        // The panel counts as settled once its x scale passes 0.5 and btnShopDown is back to
        // Normal, so taps are not lost during the transition. The type name labels the wait.
        Play.Until(() => Play.Find<T>() != null && Play.Find<T>().transform.localScale.x > 0.5f
                         && Play.Find<KGui.KUIButton>("btnShopDown").currentStatus == KGui.KUIButton.Status.Normal, typeof(T).Name);
        return Play.Find<T>();
    }

    /// <summary>The coin counts on the screen the player prints: those of the counters' texts that it shows.</summary>
    static string[] CoinCountsShown()
    {
        string screen = Host.ScreenText();
        var cam = Play.Find<MainMenuManager>().camera;
        // Each counter under "Coins" is projected to screen pixels and looked up in the host's
        // screen text. Coordinates are rounded and right-aligned to width 4, and the invariant
        // culture keeps the separating comma unambiguous. For example, (640.3, 12.7) becomes "(
        // 640,  13)". Counters with no matching printed text are dropped.
        return Find.AllTypeOf<TextMesh>().Where(t => t.transform.parent != null && t.transform.parent.name == "Coins")
            .Select(t => cam.WorldToScreenPoint(t.transform.position))
            .Select(p => Regex.Match(screen, string.Format(CultureInfo.InvariantCulture, @"\({0,4:0},{1,4:0}\) Text  text ""(\d+)""", p.x, p.y)))
            .Where(m => m.Success).Select(m => m.Groups[1].Value).ToArray();
    }

    static bool Notice()
    {
        return Play.Find<SelectMenuManager>().noticeGetMoreCoin.renderer.enabled;
    }
}
