using System;
using System.Linq;
using System.Reflection;
using KGui;
using UnityEngine;
using Xunit;

/// <summary>Drives the game as the player does: scenes from the player's loader, frames, taps and keys.</summary>
static class Play
{
    /// <summary>Starts the app on a device whose saved progress is in dir (a new device when null), with the
    /// game's and the plugins' process state fresh, as when the app process starts.</summary>
    public static string Start(string dir = null, string scene = SceneManager.Names.Splash)
    {
        dir = dir ?? TestData.NewDir();
        SetStatic(typeof(SceneManager), "_currentScene", null);
        SetStatic(typeof(StarGuiManager), "starList", null);
        SetStatic(typeof(SparkManager), "sparkList", null);
        SetStatic(typeof(Plugins.Scoreoid.ScoreoidUser), "currentUser", null);
        com.pelsalix.unityadmob.Main.Initialized = com.pelsalix.unityadmob.Main.Shown = false;
        com.pelsalix.unityiap.Main.PayNextPurchases = false;
        Facebook.FB.PostedFeeds.Clear();
        AdColony.OnVideoStarted = null;
        AdColony.OnVideoFinished = null;
        AdColony.OnV4VCResult = null;
        AdColony.OnAdAvailabilityChange = null;
        Host.Start(dir, scene);
        return dir;
    }

    static void SetStatic(Type type, string field, object value)
    {
        type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, value);
    }

    /// <summary>Runs frames until the condition holds, failing the test when it does not within the time.</summary>
    public static void Until(Func<bool> condition, string what, float seconds = 30)
    {
        Assert.True(Host.WaitFor(condition, seconds), "timed out waiting for " + what + "\n" + Host.ScreenText());
    }

    public static T Find<T>(string name = null) where T : Component
    {
        return global::Find.AllTypeOf<T>().FirstOrDefault(c => name == null || c.name == name);
    }

    public static bool Shows(string name)
    {
        return Host.ScreenPointOf(name) != null;
    }

    /// <summary>Waits until the button can be tapped (shown, enabled, not moving), then taps it.</summary>
    public static void Tap(string name, float seconds = 10)
    {
        Until(() => Ready(name), name + " to be tappable", seconds);
        Assert.True(Host.Tap(name));
    }

    static bool Ready(string name)
    {
        var button = EngineHost.SceneObjects().Select(g => g.GetComponent<KUIButton>())
            .FirstOrDefault(b => b != null && b.name == name && b.gameObject.activeInHierarchy && b.currentStatus == KUIButton.Status.Normal);
        Vector2? before = button == null ? null : Host.ScreenPointOf(name);
        if (before == null) return false;
        Host.Frame();
        return Host.ScreenPointOf(name) == before;
    }

    /// <summary>From a fresh start through the splash and the loading screen to the main menu.</summary>
    public static string ToMainMenu(string dir = null)
    {
        dir = Start(dir);
        Until(() => Application.loadedLevelName == SceneManager.Names.MainMenu && Ready("btn_start"), "the main menu", 40);
        return dir;
    }

    /// <summary>From the main menu's stage select into the given stage (unlocked by saving the waves before it).</summary>
    public static string ToStage(int stage, string dir = null)
    {
        dir = dir ?? TestData.NewDir();
        if (stage > 1)
        {
            EngineHost.Reset(dir);
            Prefs.SetInt(ResourcesManager.SaveKey.WaveData, (stage - 1) * 10 + 1);
            Prefs.Save();
        }
        ToMainMenu(dir);
        Tap("btn_start");
        Until(() => Find<StageButton>() != null && Find<StageButton>().stage == stage, "the stage select");
        Tap("btn_stage(Clone)");
        Until(() => Application.loadedLevelName == SceneManager.Names.Ingame + stage && NormalIngameManager.instance != null
                    && NormalIngameManager.instance.statusCurrent == IngameManager.Status.Playing, "stage " + stage, 20);
        return dir;
    }

    public static Models.Ufo[] Saucers()
    {
        return global::Find.AllTypeOf<Models.Ufo>().Where(u => u.hp > 0).ToArray();
    }

    /// <summary>Plays on, hurting every saucer by the basic attack each frame as the game's hit code does and
    /// closing the boss notice, until the condition holds.</summary>
    public static void Defend(Func<bool> until, string what, float seconds)
    {
        var game = NormalIngameManager.instance;
        Play.Until(() =>
        {
            if (game.statusCurrent == IngameManager.Status.BossNotice) Host.Tap("btnClose");
            if (game.statusCurrent == IngameManager.Status.Playing)
                foreach (var ufo in Saucers()) ufo.hp -= BasicAttackData.CurrentDamage();
            return until();
        }, what, seconds);
    }

    /// <summary>Clears every wave up to the boss wave; true when the boss notice showed the boss.</summary>
    public static bool ClearStage()
    {
        var game = NormalIngameManager.instance;
        bool bossNoticed = false;
        Defend(() =>
        {
            var notice = Play.Find<PopUpMessage.BossPopMessageManager>();
            bossNoticed |= notice != null && notice.bossRenderer.sharedMaterial.name == "Materials/EnemyNotice/notice_ufo_13";
            return (game.statusCurrent & (IngameManager.Status.Win | IngameManager.Status.Unlock)) != 0;
        }, "the boss wave to be cleared", 400);
        return bossNoticed;
    }
}
