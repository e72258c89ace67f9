/*
 * Drives the menus from a fresh start: splash to main menu, the music switch surviving a restart,
 * the credits and exit popups, and stage select. Each test enters through Play.Start or
 * Play.ToMainMenu, taps named buttons with Play.Tap, and checks scenes, popups and saved prefs.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Jobs 1–4: splash, scene changes, main menu, stage select.</summary>
public class MenuTests
{
    [Fact]
    public void SplashFadesTheLogoThenReachesTheMainMenuThroughTheLoadingScreen()
    {
        Play.Start();
        SceneManager.Back();
        Assert.Null(SceneManager.currentScene);
        var logo = Play.Find<SplashManager>().logo;
        // The logo's alpha passing 0.5 shows the fade-in is under way.
        Play.Until(() => logo.material.color.a > 0.5f, "the logo to fade in");

        // The loading screen must show the splash-to-menu material before the main menu appears.
        Play.Until(() => Play.Find<LoadingManager>() != null
                         && Play.Find<LoadingManager>().tranLoading.renderer.sharedMaterial.name == "Materials/Loading/SplashScreen",
                   "the loading screen with the splash-to-menu image");
        Play.Until(() => Application.loadedLevelName == "MainMenu" && Play.Shows("btn_start"), "the main menu");

        // Once the menu shows, the splash and loading managers are gone, but each listed service
        // object carries over into the main menu scene.
        Assert.Null(Play.Find<SplashManager>());
        Assert.Null(Play.Find<LoadingManager>());
        foreach (var kept in new[] { "AudioPlayer", "GATracking", "UnityIAP", "ScoreoidConnector", "AdColony" })
            Assert.NotNull(GameObject.Find(kept));
    }

    [Fact]
    public void TheMusicSwitchIsSaved()
    {
        string dir = Play.ToMainMenu();
        Play.Tap("btn_sound");
        Host.Wait(0.2f);
        // After the tap the sound button is in situation 1, its look for music off.
        Assert.Equal(1, Play.Find<KGui.KUIButton>("btn_sound").currentSituation);

        // A fresh start on the same save must still show the music off, with the button in
        // situation 1.
        Play.ToMainMenu(dir);
        Assert.False(AudioPlayer.GetBGMSwitch());
        Assert.Equal(1, Play.Find<KGui.KUIButton>("btn_sound").currentSituation);
    }

    [Fact]
    public void CreditsShowTheCreditText()
    {
        Play.ToMainMenu();
        // A finger lifted elsewhere while another slides across the credits button does not release it.
        Vector2 credit = Host.ScreenPointOf("btn_credit").Value;
        // Finger 0 ends away from the button while finger 1 moves over it; after one frame the
        // touches clear, and a second later no credits popup may be open.
        EngineHost.SetTouches(new Touch(0, new Vector2(640, 500), Vector2.zero, TouchPhase.Ended), new Touch(1, credit, Vector2.right, TouchPhase.Moved));
        Host.Frame();
        EngineHost.SetTouches();
        Host.Wait(1);
        Assert.Null(Play.Find<PopUpMessage.CreditPopMessageManager>());

        Play.Tap("btn_credit");
        var credits = Play.Find<PopUpMessage.CreditPopMessageManager>();
        Play.Until(() => credits.textMesh.text.Length > 0, "the credit text");
        // The popup shows exactly the Data/Credit text asset.
        Assert.Equal(((TextAsset)Resources.Load("Data/Credit", typeof(TextAsset))).text, credits.textMesh.text);

        Play.Tap("btnClose");
        Play.Until(() => Play.Find<PopUpMessage.CreditPopMessageManager>() == null, "the credits to close");
        // After the popup closes, the start button must become Normal again.
        Play.Until(() => Play.Find<KGui.KUIButton>("btn_start").currentStatus == KGui.KUIButton.Status.Normal, "the menu buttons");
    }

    [Fact]
    public void EscapeOpensTheExitPopupWhoseCloseReturnsAndWhoseOkQuits()
    {
        Play.ToMainMenu();
        Host.Key(KeyCode.Escape);
        Play.Tap("btnClose");
        Play.Until(() => Play.Find<PopUpMessage.ExitPopMessageManager>() == null, "the exit popup to close");
        // Close leaves the app running; Ok asks it to quit.
        Assert.False(EngineHost.QuitRequested);

        Host.Key(KeyCode.Escape);
        Play.Tap("btnOk");
        Assert.True(EngineHost.QuitRequested);
    }

    [Fact]
    public void StageSelectStartsAnUnlockedStageAndCountsARetryButNotALockedOne()
    {
        Play.ToMainMenu();
        Play.Tap("btn_start");
        Play.Until(() => Play.Find<StageButton>() != null, "the stage page");
        Play.Until(() => Object.FindObjectsOfType(typeof(StageButton)).Length == 3, "three stages");
        var locked = Find.AllTypeOf<StageButton>().First(b => b.stage == 2);
        Play.Until(() => locked.isLock, "stage 2 to show locked");
        var cam = Play.Find<MainMenuManager>().camera;
        // A tap on locked stage 2 must neither leave the menu within 3 seconds nor write that
        // stage's retry key.
        Host.Tap((Vector2)cam.WorldToScreenPoint(locked.transform.position));
        Host.Wait(3);
        Assert.Equal("MainMenu", Application.loadedLevelName);
        Assert.False(Prefs.HasKey("win stage 2 retry"));

        // Tapping btn_stage(Clone) starts stage 1, whose retry key then reads 0.
        Play.Tap("btn_stage(Clone)");
        Play.Until(() => Application.loadedLevelName == "Ingame_stage1", "stage 1");
        Assert.Equal(0, Prefs.GetInt("win stage 1 retry"));
    }
}
