/*
 * Drives the in-game HUD and popups of a stage, reacting to each status change passed to
 * StatusChange by building or tearing down GUI prefabs and popups. Each live piece of GUI is
 * stored in tranUsing under a TranKey, and later steps look it up there to re-enable its buttons,
 * attach children or destroy it. Button events come back through ButtonHandler into ButtonRelease,
 * and most of them just set NormalIngameManager.instance.statusCurrent, which loops back into
 * StatusChange. Coins move from screen hits to sparks, then stars, then CoinReachCoinCollected,
 * and are added to CoinManager once the stage reaches ToBeEnd and all star animations have ended.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using PopUpMessage;
using KGui;
using SkillGroup;

public class NormalIngameGUIManager : IngameGUIManager
{
	// special transform which is already in use
	private enum TranKey
	{
		IngameSkill,
		IngameSkilling,
		IngameMoneyLife,
		PopUp,
		IngameLose,
		IngameWin,
		IngamePause,
		IngameUnlock,
		IngameLuckyDraw,
		IngameBossNotice,
		SelectMenu,
	}
	
	// reserve the key with the using transform
	private Dictionary<TranKey, Transform> _tranUsing;
	/// <summary>
	/// Created on first read, so callers never see null; indexing a key that was never stored still
	/// throws KeyNotFoundException.
	/// </summary>
	private Dictionary<TranKey, Transform> tranUsing
	{
		get
		{
			if (_tranUsing == null) {
				_tranUsing = new Dictionary<TranKey, Transform>();
			}
			return _tranUsing;
		}
		set {
			_tranUsing = value;
		}
	}
	
	// special transform needed to operate
	private Transform tranCoinCollected;
	/// <summary>
	/// Stops a new squash animation from starting while one is running; coins that arrive meanwhile
	/// still add to the count.
	/// </summary>
	private bool isTranCoinCollectedAnimating = false;
	
	// special text needed to operate
	private TextMesh textCoinCollected;
	private float coinCollected {
		get {
			return _coinCollected;
		}
		// Requires textCoinCollected, which is only found when the IngameMoneyLife set is built in
		// the Ready step. The shown value is rounded, so 12.6 shows as "13".
		set {
			_coinCollected = value;
			textCoinCollected.text = Mathf.RoundToInt(_coinCollected).ToString();
		}
	}
	
	private TextMesh textLife;
	private int lifeNumber {
		// Reads the count back from the label, which has the form "x3": the "x" is stripped and
		// the rest parsed. It returns 0 when the label is missing or cannot be parsed.
		get {
			int life = 0;
			if (textLife != null) {
				int.TryParse(textLife.text.Replace("x", string.Empty), out life);
			}
			return life;
		}
		set {
			textLife.text = 'x' + value.ToString();
		}
	}
	
	// variable
	private IngameMessageBoxManger messageBox;
	private float _coinCollected;
	
	#region status relative
	/// <summary>
	/// Ready builds the money/life HUD and a fresh message box; Update uses messageBox while
	/// Playing, so Ready must come first.
	/// </summary>
	private void StatusChangeToReady ()
	{
		AddButtonSet(TranKey.IngameMoneyLife);
		messageBox = new IngameMessageBoxManger();
	}
	
	private void StatusChangeToPause ()
	{
		KUIButtonManager.DisableAllButton();
		// Closing the pause popup sets Playing, and StatusChangeToPlaying then removes the
		// IngamePause entry and re-enables every button.
		var popup = PausePopMessageManager.Create(camera, (KUIButton sender, KUIButton.Event response) => {
			ButtonHandler(sender, response);
		}, tranPopup => {
			NormalIngameManager.instance.statusCurrent = IngameManager.Status.Playing;
		});
		// Every child is moved onto this manager's layer so the popup matches the rest of this
		// GUI; the same loop follows each popup created here.
		var tranAll = popup.transform.GetComponentsInChildren<Transform>();
		foreach (var tran in tranAll) {
			tran.gameObject.layer = gameObject.layer;
		}
		tranUsing[TranKey.IngamePause] = popup.transform;
	}
	
	private void StatusChangeToPlaying (IngameManager.Status fromStatus)
	{
		// From Ready, the skill bar is built only once, and the skill manager is handed
		// ReactiveSkillButton to update its cooldowns. Leaving Skilling, Pause or BossNotice
		// removes that overlay and re-enables all buttons that were disabled on entry.
		switch (fromStatus) {
		case IngameManager.Status.Ready:
			if (!tranUsing.ContainsKey(TranKey.IngameSkill)) {
				NormalIngameManager.instance.skillManager.ReactiveSkill = ReactiveSkillButton;
				AddButtonSet(TranKey.IngameSkill);
			}
			break;
		case IngameManager.Status.SkillingToPlay:
			RemoveButtonSet(TranKey.IngameSkilling);
			KUIButtonManager.EnableAllButton();
			break;
		case IngameManager.Status.Pause:
			RemoveButtonSet(TranKey.IngamePause);
			KUIButtonManager.EnableAllButton();
			break;
		case IngameManager.Status.BossNotice:
			RemoveButtonSet(TranKey.IngameBossNotice);
			KUIButtonManager.EnableAllButton();
			break;
		}
	}
	
	private void StatusChangeToWin (IngameManager.Status fromStatus)
	{
		// Win is entered twice: first from play, which creates the popup whose appearance moves to
		// Unlock; then again from Unlock, when the popup already exists and only its buttons need
		// to be turned back on.
		if (fromStatus == IngameManager.Status.Unlock) {
			KUIButtonManager.EnableAllButtonUnder(tranUsing[TranKey.IngameWin]);
		} else {
			KUIButtonManager.DisableAllButton();
			var popup = WinPopMessageManager.Create(camera, (KUIButton sender, KUIButton.Event response) => {
				ButtonHandler(sender, response);
			}, tranAppeared => {
				NormalIngameManager.instance.statusCurrent = IngameManager.Status.Unlock;
			}, tranPopup => {
			});
			var tranAll = popup.transform.GetComponentsInChildren<Transform>();
			foreach (var tran in tranAll) {
				tran.gameObject.layer = gameObject.layer;
			}
			tranUsing[TranKey.IngameWin] = popup.transform;
		}
	}
	
	private void StatusChangeToLose ()
	{
		KUIButtonManager.DisableAllButton();
		var popup = LosePopMessageManager.Create(camera, (KUIButton sender, KUIButton.Event response) => {
			ButtonHandler(sender, response);
		}, tranPopup => {
		});
		var tranAll = popup.transform.GetComponentsInChildren<Transform>();
		foreach (var tran in tranAll) {
			tran.gameObject.layer = gameObject.layer;
		}
		tranUsing[TranKey.IngameLose] = popup.transform;
	}
	
	private void StatusChangeToUnlock ()
	{
		// Odd stages 1, 3 and 5 unlock one skill if it is still at level 0. Stages 2, 4 and 6 to 9
		// give a coin bonus instead, for example 10000 on stage 4. Any other stage gives nothing.
		var skillUnlocking = Skill.Type.Empty;
		var bonusWon = 0;
		switch (NormalIngameManager.instance.stage) {
		case 1:
			if (NormalIngameManager.instance.skillManager.CurrentLevelOf(Skill.Type.MachineGun) == 0) {
				skillUnlocking = Skill.Type.MachineGun;
			}
			break;
		case 3:
			if (NormalIngameManager.instance.skillManager.CurrentLevelOf(Skill.Type.Sticker) == 0) {
				skillUnlocking = Skill.Type.Sticker;
			}
			break;
		case 5:
			if (NormalIngameManager.instance.skillManager.CurrentLevelOf(Skill.Type.FlashLight) == 0) {
				skillUnlocking = Skill.Type.FlashLight;
			}
			break;
		case 2:
			bonusWon = 3000;
			break;
		case 4:
			bonusWon = 10000;
			break;
		case 6:
			bonusWon = 30000;
			break;
		case 7:
			bonusWon = 60000;
			break;
		case 8:
			bonusWon = 100000;
			break;
		case 9:
			bonusWon = 150000;
			break;
		default:
			break;
		}
		
		// if there is something to unlock, it gets the first priority to proceed.
		if (skillUnlocking != Skill.Type.Empty) {
			KUIButtonManager.DisableAllButton();
			NormalIngameManager.instance.skillManager.Upgrade(skillUnlocking);
			// Slots are fixed: 0 machine gun, 1 sticker, 2 flash light. A skill still at level 0
			// leaves its slot at the enum's default value.
			var skillSelecting = new Skill.Type[3];
			if (NormalIngameManager.instance.skillManager.CurrentLevelOf(Skill.Type.MachineGun) > 0) {
				skillSelecting[0] = Skill.Type.MachineGun;
			}
			if (NormalIngameManager.instance.skillManager.CurrentLevelOf(Skill.Type.Sticker) > 0) {
				skillSelecting[1] = Skill.Type.Sticker;
			}
			if (NormalIngameManager.instance.skillManager.CurrentLevelOf(Skill.Type.FlashLight) > 0) {
				skillSelecting[2] = Skill.Type.FlashLight;
			}
			NormalIngameManager.instance.skillManager.ChangeSkillSelected(skillSelecting);
			
			// Closing the unlock popup removes it and returns to Win, which then re-enables the
			// win popup's buttons.
			var popup = UnlockPopMessageManager.Create(camera, skillUnlocking, tranPopup => {
				RemoveButtonSet(TranKey.IngameUnlock);
				NormalIngameManager.instance.statusCurrent = IngameManager.Status.Win;
			});
			var tranAll = popup.transform.GetComponentsInChildren<Transform>();
			foreach (var tran in tranAll) {
				tran.gameObject.layer = gameObject.layer;
			}
			tranUsing[TranKey.IngameUnlock] = popup.transform;
		}
		else if (!Prefs.HasKey(string.Format("win stage {0}", NormalIngameManager.instance.stage)) && bonusWon > 0) {
			KUIButtonManager.DisableAllButton();
			CoinManager.Add(bonusWon);
			var popup = UnlockBonusPopMessageManager.Create(camera, bonusWon, tranPopup => {
				RemoveButtonSet(TranKey.IngameUnlock);
				NormalIngameManager.instance.statusCurrent = IngameManager.Status.Win;
			});
			var tranAll = popup.transform.GetComponentsInChildren<Transform>();
			foreach (var tran in tranAll) {
				tran.gameObject.layer = gameObject.layer;
			}
			tranUsing[TranKey.IngameUnlock] = popup.transform;
		}
		else {
			// With nothing to show, Win is set straight away, which re-enables the win popup's
			// buttons through StatusChangeToWin.
			NormalIngameManager.instance.statusCurrent = IngameManager.Status.Win;
		}
		
		// On stage 9 the ending video plays on top of whichever popup is up. When it finishes,
		// buttons come back under the unlock popup if it is still stored, otherwise under the win
		// popup.
		if (NormalIngameManager.instance.stage == 9) {
			KUIButtonManager.DisableAllButton();
			var videoPath = Application.streamingAssetsPath + "/Video/Ending.mp4";
			Plugins.UnityVideo.Play (videoPath, false, Plugins.UnityVideo.InterfaceOrientation.InterfaceOrientationLandscape, () => {
				if (tranUsing.ContainsKey(TranKey.IngameUnlock)) {
					KUIButtonManager.EnableAllButtonUnder(tranUsing[TranKey.IngameUnlock]);
				} else {
					KUIButtonManager.EnableAllButtonUnder(tranUsing[TranKey.IngameWin]);
				}
			});
		}
		
		Prefs.SetBool(string.Format("win stage {0}", NormalIngameManager.instance.stage), true);
		Prefs.Save();
	}
	#endregion
	
	#region private func
	/// <summary>
	/// Loads the prefab "Prefabs/GUI/GUI" plus the key name, for example
	/// "Prefabs/GUI/GUIIngameSkill", and stores it before the per-key setup so later lookups find
	/// it. Its buttons are then registered with ButtonHandler.
	/// </summary>
	private void AddButtonSet (TranKey key)
	{
		// add to the game		
		var prefab = ResourcesManager.Load<Transform>("Prefabs/GUI/GUI" + key);
		var popup = Instantiate(prefab) as Transform;
		tranUsing[key] = popup;
		
		// some are special and needs to get the control
		switch (key) {
		case TranKey.IngameSkill:
			var buttonSkill = ResourcesManager.Load<Transform>("Prefabs/GUI/IngameSkillButton");
			// Each selected skill gets a button offset by i/5 (0, 0.2, 0.4 for three skills). Each
			// button is named after its skill type, which is how ButtonRelease's switch and
			// ReactiveSkillButton's Find locate it.
			for (int i = 0; i < NormalIngameManager.instance.skillManager.SkillSelected().Length; i++) {
				var skillType = NormalIngameManager.instance.skillManager.SkillSelected()[i];
				var tranSkill = Instantiate(buttonSkill) as Transform;
				var skillButton = tranSkill.GetComponent<SkillButton>();
				skillButton.offsetX = ((float)i)/5;
				skillButton.skillIndex = (int)skillType;
				tranSkill.parent = popup;
				tranSkill.name = skillType.ToString();
			}
			break;
		case TranKey.IngameMoneyLife:
			textCoinCollected = popup.Find("Money").GetComponent<TextMesh>();
			tranCoinCollected = popup.Find("Coin");
			textLife = popup.Find("Life").GetComponent<TextMesh>();
			coinCollected = 0;
			break;
		case TranKey.IngamePause:
			// The sound toggle's look follows the current BGM switch: 0 when music is on, 1 when
			// it is off, matching what the Pause_Sound release sets.
			var buttonSound = System.Array.Find(popup.GetComponentsInChildren<KUIButton>(), obj => obj.name == "Pause_Sound");
			if (AudioPlayer.GetBGMSwitch()) {
				buttonSound.currentSituation = 0;
			} else {
				buttonSound.currentSituation = 1;
			}
			break;
		default:
			break;
		}
		
		popup.parent = transform;
		KGuiBase.InitUnder(camera, popup);
		
		var buttons = popup.GetComponentsInChildren<KUIButton>();
		foreach (var button in buttons) {
			KUIButtonManager.AddButton(button, ButtonHandler);
		}
		
		var tranAll = popup.GetComponentsInChildren<Transform>();
		foreach (var tran in tranAll) {
			tran.gameObject.layer = gameObject.layer;
		}
	}
	
	/// <summary>
	/// The key must be present, or the indexer throws. Buttons are unregistered from
	/// KUIButtonManager before the object is destroyed, so no destroyed button stays registered.
	/// </summary>
	private void RemoveButtonSet (TranKey key)
	{
		var tran = tranUsing[key];
		var buttons = tran.GetComponentsInChildren<KUIButton>();
		foreach (var button in buttons) {
			KUIButtonManager.RemoveButton(button);
		}
		
		tranUsing.Remove(key);
		Destroy(tran.gameObject);
	}
	
	/// <summary>
	/// Re-enables only the popup that matches the current status. Any other status leaves buttons
	/// as they are.
	/// </summary>
	private void BackToWinLosePopup ()
	{
		switch (NormalIngameManager.instance.statusCurrent) {
		case IngameManager.Status.Win:
			KUIButtonManager.EnableAllButtonUnder(tranUsing[TranKey.IngameWin]);
			break;
		case IngameManager.Status.Lose:
			KUIButtonManager.EnableAllButtonUnder(tranUsing[TranKey.IngameLose]);
			break;
		}
	}
	
	private void ButtonRelease (KUIButton sender)
	{
		switch (sender.name) {
		#region pause
		// Clears sparks, stars and sound before reloading the current level through MainMenu.
		// Setting shouldBack to false is passed to SceneManager with the scene.
		case "Lose_Retry":
			// clean all spark
			SparkManager.DeleteAll();
			StarGuiManager.DeleteAll();
			AudioPlayer.StopAllSFX();
			
			var nextScene = new Scene(Application.loadedLevelName);
			nextScene.shouldBack = false;
			SceneManager.BackToAndGoTo("MainMenu", nextScene);
			break;
		case "IngamePause":
			NormalIngameManager.instance.statusCurrent = IngameManager.Status.Pause;
			break;
		case "Pause_Resume" :
			NormalIngameManager.instance.statusCurrent = IngameManager.Status.Playing;
			break;
		// The menu is parented under this manager and pushed to local z 2.5. OnMenuDestroy later
		// re-enables the popup underneath and clears the SelectMenu key.
		case "btn_Win_Stage" :
			KUIButtonManager.DisableAllButton();
			var stageMenu = SelectMenu.SelectMenuManager.CreateWithInitPage(camera, SelectMenu.SelectMenuManager.Page.Stage, OnMenuDestroy);
			tranUsing[TranKey.SelectMenu] = stageMenu.transform;
			stageMenu.transform.parent = transform;
			var tempPos = stageMenu.transform.localPosition;
			tempPos.z = 2.5f;
			stageMenu.transform.localPosition = tempPos;
			break;
		case "btn_Unlock_Shop":
		case "Pause_Shop" :
		case "Lose_Shop" :
			KUIButtonManager.DisableAllButton();
			var shopMenu = SelectMenu.SelectMenuManager.CreateWithInitPage(camera, SelectMenu.SelectMenuManager.Page.Shop, OnMenuDestroy);
			tranUsing[TranKey.SelectMenu] = shopMenu.transform;
			shopMenu.transform.parent = transform;
			var tempPos2 = shopMenu.transform.localPosition;
			tempPos2.z = 2.5f;
			shopMenu.transform.localPosition = tempPos2;
			break;
		case "Pause_Sound":
			AudioPlayer.SetBGMSwitch(!AudioPlayer.GetBGMSwitch(), AudioPlayer.Clip.IngameBG);
			if(AudioPlayer.GetBGMSwitch())
			{
				sender.currentSituation = 0;
			}
			else
			{
				sender.currentSituation = 1;
			}
			break;
		#endregion
		#region Skill
		case "MachineGun" :
		    // A skill fires only while Playing and when the skill manager allows it. The button is
		    // disabled until ReactiveSkillButton brings it back. Machine gun keeps play going,
		    // while Sticker and FlashLight switch to Skilling.
		    if (NormalIngameManager.instance.skillManager.CanSkillBeActivated((Skill.Type)Enum.Parse(typeof(Skill.Type), sender.name)) && (NormalIngameManager.instance.statusCurrent == IngameManager.Status.Playing)) {
			    sender.currentStatus = KUIButton.Status.Disabled;
				NormalIngameManager.instance.skillManager.ActivateSkill(Skill.Type.MachineGun);
				SolroLor.SkillUsed((Skill.Type)Enum.Parse(typeof(Skill.Type), sender.name));
			}
			break;
		case "Sticker" :
		    if (NormalIngameManager.instance.skillManager.CanSkillBeActivated((Skill.Type)Enum.Parse(typeof(Skill.Type), sender.name)) && (NormalIngameManager.instance.statusCurrent == IngameManager.Status.Playing)) {
			    // Setting the timer to 100 shows a full cooldown. ReactiveSkillButton later lowers
			    // it to the manager's percentage and resets it to 0 when the skill is ready.
			    sender.GetComponent<SkillButton>().timer.percent = 100;
			    sender.currentStatus = KUIButton.Status.Disabled;
				NormalIngameManager.instance.skillManager.ActivateSkill(Skill.Type.Sticker);
				NormalIngameManager.instance.statusCurrent = IngameManager.Status.Skilling;
				SolroLor.SkillUsed((Skill.Type)Enum.Parse(typeof(Skill.Type), sender.name));
			}
			break;
		case "FlashLight" :
		    if (NormalIngameManager.instance.skillManager.CanSkillBeActivated((Skill.Type)Enum.Parse(typeof(Skill.Type), sender.name)) && (NormalIngameManager.instance.statusCurrent == IngameManager.Status.Playing)) {
			    sender.GetComponent<SkillButton>().timer.percent = 100;
			    sender.currentStatus = KUIButton.Status.Disabled;
				NormalIngameManager.instance.skillManager.ActivateSkill(Skill.Type.FlashLight);
				NormalIngameManager.instance.statusCurrent = IngameManager.Status.Skilling;
				SolroLor.SkillUsed((Skill.Type)Enum.Parse(typeof(Skill.Type), sender.name));
			}
			break;
		#endregion
		#region fb share	
		case "btn_FbShare" :
			KUIButtonManager.DisableAllButton();
			// All buttons stay disabled across the login and feed callbacks. Any failure returns
			// to the win or lose popup. On success the share button is hidden, so the lucky draw
			// is offered once per popup.
			Plugins.FBInterface.FBCaller.Login(success => {
				Debug.Log("Facebook login : " + success);
				if (success) {
					Plugins.FBInterface.FBCaller.Feed(resultFeed => {
						if (resultFeed) {
							// button removed
							sender.isVisible = false;
							// popup
							KUIButtonManager.DisableAllButton();
							// The lucky draw gets the collected coins rounded to an int. When it
							// closes, its key is dropped and the win or lose buttons come back.
							var popup = LuckyDrawPopManager.Create(camera, Mathf.RoundToInt(coinCollected), tran => {
								tranUsing.Remove(TranKey.IngameLuckyDraw);
								BackToWinLosePopup();
							});
							var tranAll = popup.transform.GetComponentsInChildren<Transform>();
							foreach (var tran in tranAll) {
								tran.gameObject.layer = gameObject.layer;
							}
							tranUsing[TranKey.IngameLuckyDraw] = popup.transform;
						} else {
							BackToWinLosePopup();
						}
					});
				} else {
					BackToWinLosePopup();
				}
			});
			break;
		#endregion
		default:
			break;
		}
	}
	
	private void CoinReachCoinCollected (float amount)
	{
		coinCollected += amount;
		
		// Squash and stretch: the coin icon goes to 0.8x width and 1.8x height, then 1.5x and
		// 0.8x, then back. The last callback restores the saved scale and position and clears the
		// flag.
		if (!isTranCoinCollectedAnimating) {
			isTranCoinCollectedAnimating = true;
			var originalScale = tranCoinCollected.localScale;
			var originalPosition = tranCoinCollected.localPosition;
			var newScale = originalScale;
			newScale.x *= 0.8f;
			newScale.y *= 1.8f;
			StartCoroutine(ScaleAndMove(tranCoinCollected, originalScale, originalPosition, newScale, originalPosition, tranBack => {
				newScale.x = originalScale.x * 1.5f;
				newScale.y = originalScale.y * 0.8f;
				StartCoroutine(ScaleAndMove(tranCoinCollected, tranCoinCollected.localScale, originalPosition, newScale, originalPosition, tranBack2 => {
					StartCoroutine(ScaleAndMove(tranCoinCollected, tranCoinCollected.localScale, originalPosition, originalScale, originalPosition, tranBack3 => {
						tranCoinCollected.localScale = originalScale;
						tranCoinCollected.localPosition = originalPosition;
						isTranCoinCollectedAnimating = false;
					}));
				}));
			}));
		}
	}
	
	/// <summary>
	/// Chooses which popup gets its buttons back from the status at the moment the menu closes.
	/// SelectMenu is cleared so Escape in Win or Lose works again.
	/// </summary>
	private void OnMenuDestroy ()
	{
		switch (NormalIngameManager.instance.statusCurrent) {
		case IngameManager.Status.Win:
			KUIButtonManager.EnableAllButtonUnder(tranUsing[TranKey.IngameWin]);
			break;
		case IngameManager.Status.Lose:
			KUIButtonManager.EnableAllButtonUnder(tranUsing[TranKey.IngameLose]);
			break;
		case IngameManager.Status.Pause:
			KUIButtonManager.EnableAllButtonUnder(tranUsing[TranKey.IngamePause]);
			break;
		case IngameManager.Status.Unlock:
			KUIButtonManager.EnableAllButtonUnder(tranUsing[TranKey.IngameUnlock]);
			break;
		}
		tranUsing.Remove(TranKey.SelectMenu);
	}
	#endregion
	
	#region unity func
	protected override void Start ()
	{
		base.Start();
	}
	
	protected void Update ()
	{
		switch (NormalIngameManager.instance.statusCurrent) {
		// Waits until every flying star has landed, so each coin amount has reached coinCollected
		// before the total is added once. Moving to End stops this branch repeating.
		case IngameManager.Status.ToBeEnd:
			if (StarGuiManager.IsAllAnimationEnd()) {
				CoinManager.Add(Mathf.RoundToInt(coinCollected));
            	NormalIngameManager.instance.statusCurrent = IngameManager.Status.End;
			}
			break;
		case IngameManager.Status.Playing:
			if (Input.GetKeyDown(KeyCode.Escape)) {
				NormalIngameManager.instance.statusCurrent = IngameManager.Status.Pause;
            } else {
				messageBox.Update();
			}
			break;
		case IngameManager.Status.Lose:
		case IngameManager.Status.Win:
			// Escape leaves the scene only when no select menu is open over the win or lose popup.
			if (Input.GetKeyDown(KeyCode.Escape)) {
				if (!tranUsing.ContainsKey(TranKey.SelectMenu)) {
					SceneManager.Back();
				}
			}
			break;
		}
	}

	protected override void ButtonHandler (KUIButton sender, KUIButton.Event status)
	{
		// Only Released events do anything: they play the click sound and dispatch on the button's
		// name.
		switch (status) {
		case KUIButton.Event.Released:
			AudioPlayer.PlaySFX(AudioPlayer.Clip.Button, false);
			ButtonRelease(sender);
			break;
		}
	}
	
	public override void StatusChange (IngameManager.Status fromStatus, IngameManager.Status toStatus)
	{
		switch (toStatus) {
		case IngameManager.Status.Ready:
			StatusChangeToReady();
			break;
		case IngameManager.Status.Playing:
			StatusChangeToPlaying(fromStatus);
			break;
		case IngameManager.Status.Skilling:
			// Skilling blocks all buttons and adds the overlay that HoldSkillAtScreen attaches
			// hold images to. Returning to Playing removes it.
			KUIButtonManager.DisableAllButton();
			AddButtonSet(TranKey.IngameSkilling);
			break;
		case IngameManager.Status.End:
			StarGuiManager.DeleteAll();
			SparkManager.DeleteAll();
			break;
		case IngameManager.Status.Lose:
			StatusChangeToLose();
			break;
		case IngameManager.Status.Win:
			StatusChangeToWin(fromStatus);
			break;
		case IngameManager.Status.Pause:
			StatusChangeToPause();
			break;
		case IngameManager.Status.Unlock:
			StatusChangeToUnlock();
			break;
		}
		// Called on every change, with true only for Pause, Win and Lose.
		Plugins.Ad.UnityAdmob.Show(toStatus == IngameManager.Status.Pause || toStatus == IngameManager.Status.Win || toStatus == IngameManager.Status.Lose);
	}
	
	#endregion
	
	public void ReactiveSkillButton (bool reactive, Skill.Type type, float coolDownPercent)
	{
		// Requires the skill bar built in the Ready-to-Playing step. A skill with no button there
		// is ignored.
		Transform skills = tranUsing[TranKey.IngameSkill];
		var buttonSkill = skills.Find(type.ToString());
		if (buttonSkill != null) {
			var skillButton = buttonSkill.GetComponent<SkillButton>();
			if (reactive) {
				skillButton.timer.percent = 0;
				skillButton.currentStatus = KUIButton.Status.Normal;
			} else {
				skillButton.timer.percent = coolDownPercent * 100;
			}
		}
	}
	
	public void HoldSkillAtScreen (Vector2 pos)
	{
		var viewportPos = (Vector2)camera.ScreenToViewportPoint(pos);
		// Touches in the bottom 11% of the viewport, below the ground line, are ignored.
		if (viewportPos.x >= 0 && viewportPos.x <= 1
			&& viewportPos.y >= 0.11f && viewportPos.y <= 1) {
			var tranHoldImage = ResourcesManager.Load<Transform>("Prefabs/GUI/IngameSkillingHoldImage");
			// The hold image is placed at depth 3 with a random spin around z, and parented to the
			// Skilling overlay so it goes away with it.
			var tranHold = Instantiate(tranHoldImage, camera.ScreenToWorldPoint(new Vector3(pos.x, pos.y, 3)), Quaternion.Euler(new Vector3(0.0f, -180.0f, UnityEngine.Random.value * 360.0f))) as Transform;
			tranHold.parent = tranUsing[TranKey.IngameSkilling];
		}
	}
	
	public void HitAtScreen (Vector2 pos, TouchPhase touchPhase)
	{
		var viewportPos = (Vector2)camera.ScreenToViewportPoint(pos);
		// Uses the same bottom band exclusion as HoldSkillAtScreen.
		if (viewportPos.x >= 0 && viewportPos.x <= 1
			&& viewportPos.y >= 0.11f && viewportPos.y <= 1) {
			switch (touchPhase) {
			case TouchPhase.Began:
				// Sparks are placed halfway between the camera and the world origin in z, using
				// -camera z / 2.
				var worldPos = camera.ScreenToWorldPoint(new Vector3(pos.x, pos.y, -camera.transform.position.z / 2));
				SparkManager.AddSpark(worldPos, this);
				break;
			case TouchPhase.Moved:
				// A touch that moves only fires again while the machine gun is among the active
				// skills; otherwise only touch begins create sparks.
				if (System.Array.Exists(NormalIngameManager.instance.skillManager.CurrentActivatedSkill(), obj => obj.type == Skill.Type.MachineGun)) {
					// applying machine gun, so you can fire continuously
					worldPos = camera.ScreenToWorldPoint(new Vector3(pos.x, pos.y, -camera.transform.position.z / 2));
					SparkManager.AddSpark(worldPos, this);
				}
				break;
			}
		}
	}
	
	public void SqueezeCoin (Vector2 pos, int num)
	{
		StartCoroutine(SqueezeSequenceCoin(pos, num));
		AudioPlayer.PlaySFX(AudioPlayer.Clip.UfoDie, false);
	}
	
	IEnumerator SqueezeSequenceCoin (Vector2 pos, int num)
	{
		// pos is a viewport point here, unlike the screen points used by the hit handlers.
		var worldPos = camera.ViewportToWorldPoint(new Vector3(pos.x, pos.y, -camera.transform.position.z / 2));
		var targetPos = tranCoinCollected.position;
		var scatter = camera.orthographicSize / 10;
		// The star count grows as num^(2/3), capped at 60, and each star carries an equal share.
		// For example, num 100 gives 21 stars of about 4.76 each, and num 1000 gives 60 stars of
		// about 16.67. For num 0 the loop never runs.
		var starCount = Mathf.Min(Mathf.FloorToInt(Mathf.Pow(num, 2f/3f)), 60);
		var amount = (float)num / starCount;
		for (int i = 0; i < starCount; i++) {
			var tempPos = worldPos;
			tempPos.x += UnityEngine.Random.Range(-scatter, scatter);
			tempPos.y += UnityEngine.Random.Range(-scatter, scatter);
			StarGuiManager.AddStar(tempPos, targetPos, amount, this.CoinReachCoinCollected, this);
			// Stars are spawned one per 1/30 second, so they leave in a stream rather than all at
			// once.
			yield return new WaitForSeconds (0.033333333333f);
		}
	}

	public void LifeCurrent (int life, int lifeMax)
	{
		// lifeMax is not used; only the current count is shown.
		lifeNumber = life;
	}
	
	public void DisplayMessageWave (int wave)
	{
		messageBox.DisplayWave(wave, camera);
		AudioPlayer.PlaySFX(AudioPlayer.Clip.MessageWave, 0.2f);
	}
	
	public void DisplayMessageWarning (bool shouldDisplay)
	{
		if (shouldDisplay) {
			messageBox.DisplayWarning(camera);
			AudioPlayer.PlaySFX(AudioPlayer.Clip.MessageWarning, true);
		} else {
			messageBox.RemoveWarning();
			AudioPlayer.StopSFX(AudioPlayer.Clip.MessageWarning);
		}
	}

    public void DisplayBossNotice(int index)
    {
        // Status is set before the popup is created. Closing it sets Playing, which removes the
        // IngameBossNotice entry and re-enables buttons.
        NormalIngameManager.instance.statusCurrent = IngameManager.Status.BossNotice;
        var popup = BossPopMessageManager.Create(camera, index, tran => {
            NormalIngameManager.instance.statusCurrent = IngameManager.Status.Playing;
        });
        var tranAll = popup.transform.GetComponentsInChildren<Transform>();
        foreach (var tran in tranAll)
        {
            tran.gameObject.layer = gameObject.layer;
        }
        tranUsing[TranKey.IngameBossNotice] = popup.transform;
    }
    
    /// <summary>
    /// Interpolates scale and local position linearly over 0.05 s in 1/60 s steps, then snaps
    /// exactly to the targets so rounding cannot leave the transform short. The callback, if given,
    /// runs after the snap.
    /// </summary>
    protected IEnumerator ScaleAndMove (Transform tran, Vector3 fromScale, Vector3 fromLocPos, Vector3 toScale, Vector3 toLocPos, System.Action<Transform> callback)
    {
    	var scaleDiff = toScale - fromScale;
    	var posDiff = toLocPos - fromLocPos;
		float time = 0.0f;
    	float percent = time / 0.05f;
    	while (time < 0.05f) {
	    	tran.localScale = fromScale + scaleDiff * percent;
        	tran.localPosition = fromLocPos + posDiff * percent;
    		yield return new WaitForSeconds (0.016666666667f);
    		time += 0.016666666667f;
	    	percent = time / 0.05f;
    	}
    	tran.localScale = toScale;
        tran.localPosition = toLocPos;
    	if (callback != null) {
    		callback (tran);
    	}
    }
}
