/*
 * Plays stages end to end, as the player does, and checks the game's rules from the screen: saucer
 * waves, taps, coins, lives, skills, pause, the win and lose popups, retry, looping sounds and the
 * best-stage rule. Most tests enter play through Play.ToStage, which starts from the splash and
 * goes through the main menu's stage select. They then move frames along with Play.Until,
 * Host.Wait and taps at screen points taken from cameras. Tests that need saved state first call
 * EngineHost.Reset on a new directory, write Prefs or SkillManager levels, and pass that directory
 * on so the start reads them. The private helpers at the end find a saucer a tap can reach, map
 * world positions to the screen, and go from the win popup into another stage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using KGui;
using SkillGroup;
using UnityEngine;
using Xunit;
using Status = IngameManager.Status;

/// <summary>Jobs 7–11: playing a stage, skills, pause, win, lose; and the rules the play rests on.</summary>
public class IngameTests
{
    [Fact]
    public void AStageSendsSaucersThatTapsHurtPaysTheirCoinsAndLosesOneLifePerPersonTaken()
    {
        // A new device, so the final coin check can expect exactly one saucer's payout.
        Play.ToStage(1);
        var game = NormalIngameManager.instance;
        // Unity names an instantiated prefab with a "(Clone)" suffix, so every shown saucer's name
        // must be one of wave 1's kinds written that way.
        var waveKinds = new WaveData(1).ufoTypes.Select(t => "ufo" + t.type + "(Clone)").ToArray();
        Play.Until(() => Play.Saucers().Length >= 3, "wave 1's saucers");
        Assert.All(Play.Saucers(), ufo => Assert.Contains(ufo.name, waveKinds));
        // FindObjectsOfType finds only active objects, so eight people must be standing on stage
        // 1.
        Assert.Equal(8, UnityEngine.Object.FindObjectsOfType(typeof(Models.Human)).Length);
        // A person walks 0.03 of the screen width a second: 0.2 world units in half a second.
        var people = Find.AllTypeOf<Models.Human>();
        var startX = people.Select(p => p.transform.position.x).ToArray();
        Host.Wait(0.5f);
        var walked = people.Select((p, i) => Math.Abs(p.transform.position.x - startX[i])).ToArray();
        // The bounds around the expected 0.2 allow for timing: every person stays under 0.25, and
        // at least one must pass 0.15, so a person who stands still does not fail the check but
        // nobody walking does.
        Assert.All(walked, x => Assert.True(x < 0.25f, "walked " + x));
        Assert.Contains(walked, x => x > 0.15f);
        var life = Host.FindActive("Life").GetComponent<TextMesh>();
        Assert.Equal("x5", life.text);

        // A saucer no other saucer overlaps, so the tap's hit lands on this one.
        var target = FreeSaucer();
        float hp = target.hp;
        TapOn(target);
        // One tap takes exactly the basic attack's current damage.
        Assert.Equal(hp - BasicAttackData.CurrentDamage(), target.hp);
        // Ten further taps at most; if they do not finish the saucer, the coin wait below times
        // out.
        for (int i = 0; i < 10 && target.hp > 0; i++) TapOn(target);
        // The expected payout is max hp rounded to whole coins: a max hp of 12.6 would show "13".
        string coins = Mathf.RoundToInt(target.GetMaxHp()).ToString();
        var money = Host.FindActive("Money").GetComponent<TextMesh>();
        Play.Until(() => money.text == coins, "the saucer's coins to reach the counter");

        // Only a person first seen alive and later at zero hp counts as taken, so the life text is
        // checked against lives lost while this loop watched.
        var seenAlive = new HashSet<Models.Human>();
        var taken = new HashSet<Models.Human>();
        int wave = 1;
        Play.Until(() =>
        {
            foreach (Models.Human person in UnityEngine.Object.FindObjectsOfType(typeof(Models.Human)))
                if (person.hp > 0) seenAlive.Add(person);
                else if (seenAlive.Contains(person)) taken.Add(person);
            // Lives shown are five minus those taken, held at zero: with 6 taken it still reads
            // "x0".
            Assert.Equal("x" + Math.Max(0, 5 - taken.Count), life.text);
            // The wave number is read from the text inside the wave message popup; the highest one
            // seen is kept, starting from 1.
            foreach (TextMesh text in UnityEngine.Object.FindObjectsOfType(typeof(TextMesh)))
                if (text.transform.parent != null && text.transform.parent.name == "IngameMessageWave(Clone)") wave = Math.Max(wave, int.Parse(text.text));
            return game.statusCurrent == Status.Lose;
        }, "the last life to be lost", 60);
        // Only the tapped saucer was hurt, so the saved coins equal its payout alone.
        Assert.Equal(int.Parse(coins), CoinManager.Current());
        // The highest wave shown must be the wave saved when the stage is lost.
        Assert.Equal(wave, Prefs.GetInt(ResourcesManager.SaveKey.WaveData));
    }

    [Fact]
    public void ASwitchSaucerHitForItsLastHpBeforeItHasATargetDiesAndPaysItsCoins()
    {
        string dir = TestData.NewDir();
        EngineHost.Reset(dir);
        // The basic skill level is saved before the start so that stage 7 begins with that damage.
        Prefs.SetInt(ResourcesManager.SaveKey.BasicSkill, 8);
        Prefs.Save();
        // ToStage saves wave (7 − 1) × 10 + 1 = 61, which unlocks stage 7, and then starts from
        // this directory.
        Play.ToStage(7, dir);
        Play.Until(() => Play.Saucers().Length > 0, "the first saucer");
        var ufo = Play.Saucers().Single();
        // The switch-and-suck feature has not yet picked a target, and a single basic hit is
        // enough to kill this saucer.
        Assert.Null(((Models.UfoSwitchSuck)ufo.getFeature<Models.UfoSwitchSuck>()).target);
        Assert.True(ufo.hp <= BasicAttackData.CurrentDamage());

        string coins = Mathf.RoundToInt(ufo.GetMaxHp()).ToString();
        // The hit goes straight to the touch shooter's hit receiver as a touch in its Began phase,
        // with no screen point, so it lands while the target is still null.
        Play.Find<TouchShooter>().hitReceiver(TouchPhase.Began, ufo);
        var money = Host.FindActive("Money").GetComponent<TextMesh>();
        // !ufo is Unity's destroyed-object test: the saucer must be gone and its coins must show
        // on the counter.
        Play.Until(() => !ufo && money.text == coins, "the saucer to die and pay");
    }

    [Fact]
    public void MachineGunStickerAndFlashlightWorkAndAUsedSkillWaitsForItsCooldown()
    {
        string dir = TestData.NewDir();
        EngineHost.Reset(dir);
        var saved = new SkillManager();
        // Every skill is upgraded once and all of them are selected, saved before the stage starts
        // so their buttons appear.
        foreach (var type in saved.AllSkill()) saved.Upgrade(type);
        saved.ChangeSkillSelected(saved.AllSkill());
        Play.ToStage(1, dir);
        var game = NormalIngameManager.instance;

        Play.Tap("MachineGun");
        // The time of use, for the cooldown check at the end.
        float used = Time.time;
        var mg = Play.Find<SkillButton>("MachineGun");
        Assert.Equal(KUIButton.Status.Disabled, mg.currentStatus);
        var shot = FreeSaucer();
        float hp = shot.hp;
        // Holding a finger for 0.3 seconds must take more than one basic hit's damage.
        Host.Hold(ScreenPoint(shot), 0.3f);
        Assert.True(hp - shot.hp > BasicAttackData.CurrentDamage(), "the held finger should fire the machine gun");

        var held = FreeSaucer();
        Play.Tap("Sticker");
        Assert.Equal(Status.Skilling, game.statusCurrent);
        // Both taps are at mid-screen, at the saucer's height; after the first, the sticker's
        // world width is 12.8 to three decimals, and after the second, play goes on.
        Vector2 across = new Vector2(Host.Width / 2, ScreenPoint(held).y);
        Host.Tap(across);
        Assert.Equal(12.8f, Host.FindActive("Sticker(Clone)").transform.lossyScale.x, 3);
        Host.Tap(across);
        Play.Until(() => game.statusCurrent == Status.Playing, "the play to go on");
        // The stuck saucer has every feature disabled and stays in place for half a second.
        Assert.All(held.getAllFeatures(), feature => Assert.False(feature.enabled));
        Vector3 at = held.position;
        Host.Wait(0.5f);
        Assert.Equal(at, held.position);

        Play.Tap("FlashLight");
        hp = held.hp;
        Host.Tap(ScreenPoint(held));
        Play.Until(() => game.statusCurrent == Status.Playing, "the play to go on");
        Assert.Equal(hp, held.hp);
        // The flashlight tap does no damage at once; the saucer's hp must reach zero within five
        // seconds afterwards.
        Play.Until(() => held.hp == 0, "the flashlight to fire", 5);

        // Defend keeps play going by hurting every saucer each frame until the machine gun button
        // is Normal again, for up to 40 seconds.
        Play.Defend(() => mg.currentStatus == KUIButton.Status.Normal, "the machine gun's cooldown", 40);
        // The button came back no sooner than the machine gun's cooldown time after it was used.
        Assert.True(Time.time - used >= saved.CurrentPowerOf(Skill.Type.MachineGun).coolDownTime);
    }

    [Fact]
    public void PauseButtonAndEscapeStopThePlayResumeGoesOnAndThePopupSavesMusicAndOpensTheShop()
    {
        // The save directory is kept so that what the pause popup saved can be read at the end.
        string dir = Play.ToStage(1);
        var game = NormalIngameManager.instance;
        Play.Tap("IngamePause");
        Assert.Equal(Status.Pause, game.statusCurrent);
        // The highest saucer is watched; during a second of pause its position must not change.
        var ufo = Play.Saucers().OrderByDescending(u => u.position.y).First();
        Vector3 at = ufo.position;
        Host.Wait(1);
        Assert.Equal(at, ufo.position);

        Play.Tap("Pause_Resume");
        Play.Until(() => game.statusCurrent == Status.Playing, "the play to resume");
        Host.Wait(0.5f);
        // Half a second after resuming, it has moved.
        Assert.NotEqual(at, ufo.position);

        Host.Key(KeyCode.Escape);
        Assert.Equal(Status.Pause, game.statusCurrent);
        // Pause_Sound switches the music off, and Pause_Shop leads to the select menu showing the
        // shop material.
        Play.Tap("Pause_Sound");
        Play.Tap("Pause_Shop");
        Play.Until(() => Play.Find<SelectMenu.SelectMenuManager>() != null
                         && Play.Find<SelectMenu.SelectMenuManager>().renderer.sharedMaterial.name == "Materials/SelectMenu/Shop", "the shop page");

        EngineHost.Reset(dir);
        // After a reset on the same directory, the music switch still reads off, so the pause
        // popup's choice was saved.
        Assert.False(AudioPlayer.GetBGMSwitch());
    }

    [Fact]
    public void WinningUnlocksTheMachineGunAtStage1PaysStage2sBonusOnceAndTheStageButtonOpensTheStages()
    {
        Play.ToStage(1);
        // ClearStage defends through every wave and reports whether the boss notice showed the
        // boss.
        bool bossNoticed = Play.ClearStage();
        Assert.True(bossNoticed);
        int paid = CoinManager.Current();
        Assert.True(paid > 0);
        Assert.Equal(Host.FindActive("Money").GetComponent<TextMesh>().text, paid.ToString());
        // Clearing stage 1 saves wave 11, and that makes 2 the best stage.
        Assert.Equal(11, Prefs.GetInt(ResourcesManager.SaveKey.WaveData));
        Assert.Equal(2, WaveData.GetBestStage());
        Play.Until(() => Play.Find<PopUpMessage.UnlockPopMessageManager>() != null, "the unlock popup");
        var skills = new SkillManager();
        // The machine gun is unlocked at level 1 and is the only selected skill.
        Assert.Equal(1, skills.CurrentLevelOf(Skill.Type.MachineGun));
        Assert.Equal(new[] { Skill.Type.MachineGun }, skills.SkillSelected());
        Play.Tap("btnClose");

        // First clear of stage 2: total = before + the coins collected on the counter + 3000, so
        // 500 before and 800 collected give 4300.
        int before = CoinManager.Current();
        ToStageFromWinPopup(2);
        Play.ClearStage();
        int collected = int.Parse(Host.FindActive("Money").GetComponent<TextMesh>().text);
        Play.Until(() => Play.Find<PopUpMessage.UnlockBonusPopMessageManager>() != null
                         && Play.Find<PopUpMessage.UnlockBonusPopMessageManager>().textMesh.text == "+3000", "the 3000 bonus");
        Assert.Equal(before + collected + 3000, CoinManager.Current());
        Play.Tap("btnClose");

        // A second clear of stage 2 passes the unlock step with no bonus popup and pays only the
        // collected coins.
        before = CoinManager.Current();
        ToStageFromWinPopup(2);
        Play.ClearStage();
        Play.Until(() => NormalIngameManager.instance.statusPrevious == Status.Unlock, "the win popup past the unlock step");
        Assert.Null(Play.Find<PopUpMessage.UnlockBonusPopMessageManager>());
        Assert.Equal(before + int.Parse(Host.FindActive("Money").GetComponent<TextMesh>().text), CoinManager.Current());
    }

    [Fact]
    public void RetryStartsTheSameStageAgainAndEscapeGoesBackToTheMainMenu()
    {
        Play.ToStage(1);
        var first = NormalIngameManager.instance;
        // With no taps, the saucers take every life within 60 seconds.
        Play.Until(() => first.statusCurrent == Status.Lose, "the stage to be lost", 60);
        Play.Tap("Lose_Retry");
        // A new manager instance on the stage 1 scene, in Playing, shows the stage was loaded
        // again rather than resumed.
        Play.Until(() => NormalIngameManager.instance != first && Application.loadedLevelName == "Ingame_stage1"
                         && NormalIngameManager.instance.statusCurrent == Status.Playing, "stage 1 again", 20);
        var again = NormalIngameManager.instance;
        Assert.Equal("x5", Host.FindActive("Life").GetComponent<TextMesh>().text);

        Play.Until(() => again.statusCurrent == Status.Lose, "the stage to be lost again", 60);
        // Escape on the lose screen goes back to the main menu.
        Host.Key(KeyCode.Escape);
        Play.Until(() => Application.loadedLevelName == "MainMenu" && Play.Shows("btn_start"), "the main menu", 20);
    }

    [Fact]
    public void AnActiveSkillCannotBeActivatedAgainButACoolingOneCan()
    {
        EngineHost.Reset(TestData.NewDir());
        var skills = new SkillManager();
        skills.Upgrade(Skill.Type.MachineGun);
        float coolingLeft = 0;
        // The callback keeps the time left while the skill is cooling, and zero once it is ready.
        skills.ReactiveSkill = (ready, type, left) => coolingLeft = ready ? 0 : left;

        // While the machine gun is active it cannot be started again, but another skill still can.
        skills.ActivateSkill(Skill.Type.MachineGun);
        Assert.False(skills.CanSkillBeActivated(Skill.Type.MachineGun));
        Assert.True(skills.CanSkillBeActivated(Skill.Type.Sticker));

        // Advancing exactly the maintain time ends the active phase: cooling time is now left, yet
        // activation is allowed again.
        skills.Update(skills.CurrentPowerOf(Skill.Type.MachineGun).maintainTime);
        Assert.True(coolingLeft > 0);
        Assert.True(skills.CanSkillBeActivated(Skill.Type.MachineGun));
    }

    [Fact]
    public void ALoopStoppedAndAskedForAgainPlaysOnAsOneLoop()
    {
        EngineHost.Reset(TestData.NewDir());
        // A looping warning is started, stopped and asked for again; three seconds later only one
        // loop coroutine may remain.
        AudioPlayer.PlaySFX(AudioPlayer.Clip.MessageWarning, true);
        Host.Wait(0.5f);
        AudioPlayer.StopSFX(AudioPlayer.Clip.MessageWarning);
        AudioPlayer.PlaySFX(AudioPlayer.Clip.MessageWarning, true);
        Host.Wait(3);
        Assert.Equal(1, PendingLoops());

        // Same check with StopAllSFX in between.
        AudioPlayer.StopAllSFX();
        AudioPlayer.PlaySFX(AudioPlayer.Clip.MessageWarning, true);
        Host.Wait(3);
        Assert.Equal(1, PendingLoops());
    }

    /// <summary>The audio player's loop coroutines that will replay their clip, read from the engine's coroutine list.</summary>
    static int PendingLoops()
    {
        // Reads the engine's non-public coroutine list and each coroutine's non-public routine
        // field by reflection; a coroutine counts when its iterator's type name contains
        // LoopPlaySFX.
        const BindingFlags internals = BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
        var coroutines = (System.Collections.IList)typeof(Coroutine).Assembly.GetType("UnityEngine.Engine").GetField("coroutines", internals).GetValue(null);
        return coroutines.Cast<Coroutine>().Count(co => typeof(Coroutine).GetField("routine", internals).GetValue(co).GetType().Name.Contains("LoopPlaySFX"));
    }

    [Fact]
    public void TheBestStageFollowsTheBestWaveAndAStageStartsAtItsFirstWave()
    {
        EngineHost.Reset(TestData.NewDir());
        Assert.Equal(1, WaveData.GetBestStage());
        // Each pair is a saved wave and the expected best stage: wave 10 is still stage 1, 11 to
        // 20 give stage 2, and from 81 on the stage stays at 9, even at 200.
        foreach (var (wave, stage) in new[] { (10, 1), (11, 2), (20, 2), (81, 9), (200, 9) })
        {
            Prefs.SetInt(ResourcesManager.SaveKey.WaveData, wave);
            Assert.Equal(stage, WaveData.GetBestStage());
        }

        // Stage 2 starts at wave 11: its first saucer is wave 11's first kind, with the finger hint of a stage's first wave.
        Play.ToStage(2);
        Play.Until(() => Play.Saucers().Length > 0, "the first saucer");
        var first = Play.Saucers().Single();
        Assert.Equal("ufo" + new WaveData(11).ufoTypes[0].type + "(Clone)", first.name);
        // The finger hint hangs under the saucer's Body child.
        Assert.NotNull(first.transform.Find("Body/Finger(Clone)"));
    }

    /// <summary>A saucer below the top bar that no other saucer overlaps, so a tap on it reaches it.</summary>
    static Models.Ufo FreeSaucer()
    {
        Models.Ufo free = null;
        // Polled every frame: a living saucer below y 2.5 whose collider bounds meet no other
        // living saucer's bounds.
        Play.Until(() => (free = Play.Saucers().FirstOrDefault(u => u.position.y < 2.5f && !Play.Saucers().Any(o => o != u
                          && o.collider.bounds.Intersects(u.collider.bounds)))) != null, "a saucer to tap");
        return free;
    }

    static Vector2 ScreenPoint(Models.Ufo ufo)
    {
        // World position to screen pixels through the touch shooter's camera.
        return Play.Find<TouchShooter>().camera.WorldToScreenPoint(ufo.position);
    }

    static void TapOn(Models.Ufo ufo)
    {
        Host.Tap(ScreenPoint(ufo));
    }

    /// <summary>From the win popup's stage button, through the stage page, into the given stage.</summary>
    static void ToStageFromWinPopup(int stage)
    {
        Play.Tap("btn_Win_Stage");
        Play.Until(() => Play.Find<SelectMenu.SelectMenuManager>() != null
                         && Play.Find<SelectMenu.SelectMenuManager>().renderer.sharedMaterial.name == "Materials/SelectMenu/Stage", "the stage page");
        // The lookup runs again on every use, so it always finds the wanted stage's current button
        // object.
        Func<StageButton> button = () => Find.AllTypeOf<StageButton>().FirstOrDefault(b => b.stage == stage);
        // If the button does not appear within two seconds, btnStageUp is tapped once.
        if (!Host.WaitFor(() => button() != null, 2)) Play.Tap("btnStageUp");
        var gui = Play.Find<NormalIngameGUIManager>().camera;
        Play.Until(() =>
        {
            // The button must be Normal and stay at the same screen point across one frame, so the
            // tap does not miss a button that is still moving.
            if (button() == null || button().currentStatus != KUIButton.Status.Normal) return false;
            Vector2 before = gui.WorldToScreenPoint(button().collider.bounds.center);
            Host.Frame();
            return before == (Vector2)gui.WorldToScreenPoint(button().collider.bounds.center);
        }, "stage " + stage + " on the stage page");
        // The current manager is kept, so a different instance in Playing marks the new stage as
        // loaded.
        var last = NormalIngameManager.instance;
        Host.Tap((Vector2)gui.WorldToScreenPoint(button().collider.bounds.center));
        Play.Until(() => NormalIngameManager.instance != last && NormalIngameManager.instance.statusCurrent == Status.Playing
                         && Application.loadedLevelName == SceneManager.Names.Ingame + stage, "stage " + stage, 20);
    }
}
