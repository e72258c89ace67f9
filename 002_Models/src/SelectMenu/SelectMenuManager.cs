/*
 * Runs an animated, three-page select menu (coin packages, stage list and skill shop) on top of a
 * camera, built by CreateWithInitPage. Switching pages plays stacked slide animations on every
 * page between the old and new one; when the last one ends, AnimationMoveEndCallback loads that
 * page's content into a container named by MidValue. Inside a page, up/down buttons scroll the
 * content by growing a new item in from one edge while the outgoing item shrinks away, all through
 * the ScaleAndMove coroutine. All buttons are disabled while anything animates and re-enabled from
 * the animation's completion callback. The currPage/prevPage pair is the shared state that drives
 * which animation counts as "finished".
 */
using UnityEngine;
using System.Collections;
using KGui;
using System;

namespace SelectMenu
{
	public class SelectMenuManager : MonoBehaviour
	{
		/// <summary>
		/// Name given to the page's live content container, so SwitchToPage, SwitchShopSkill,
		/// SwitchStageSelect and SwitchMoreCoin can find and replace it with Transform.Find.
		/// </summary>
		private const string MidValue = "MidValue()";
		private const float MoveTime = 0.2f;
		private const float FrameTime = 1f/60f;

		/// <summary>
		/// The numeric values (Coin 0, Stage 1, Shop 2) index tranPages and switchButtons and set
		/// the stacking order, so a "higher" page is one that needs lower pages slid up out of the
		/// way.
		/// </summary>
		public enum Page
		{
			Coin,
			Stage,
			Shop,
		}

		public Transform tranStagePage;
		public Transform tranCoinPage;
		public Transform tranShopPage;
		public KUIButton switchStage;
		public KUIButton switchCoin;
		public KUIButton switchShop;
		public KUIButton btnClose;
		public KUIButton btnFreeCoin;
		public KUITexture noticeGetMoreCoin;

		public TextMesh[] textCoins;

		/// <summary>
		/// Filled in Awake and indexed by the Page value.
		/// </summary>
		private Transform[] tranPages = new Transform[3];
		private KUIButton[] switchButtons = new KUIButton[3];
		private Camera camMain;
		private Page prevPage;
		private Page _currPage;
		/// <summary>
		/// Every assignment records the old value in prevPage, which AnimationMoveEndCallback and
		/// GetMoreCoinButtonPositionRefresh use to tell which direction the last switch went.
		/// </summary>
		private Page currPage
		{
			get
			{
				return _currPage;
			}
			set
			{
				prevPage = _currPage;
				_currPage = value;
			}
		}
		/// <summary>
		/// Reads the first TextMesh only but writes the same text to all of them, so textCoins must
		/// hold at least one element.
		/// </summary>
		private string coinText
		{
			get
			{
				return textCoins[0].text;
			}
			set
			{
				Array.ForEach(textCoins, delegate(TextMesh obj) {
					obj.text = value;
				});
			}
		}
		/// <summary>
		/// Invoked from OnDestroy; set by CreateWithInitPage.
		/// </summary>
		private Action OnManagerDestroy;
		/// <summary>
		/// Slide animations on the menu root itself ("Down" to enter, "Up" to close), as opposed to
		/// the per-page animations found under each page.
		/// </summary>
		private KGuiAnimationMove[] animates;
		/// <summary>
		/// Stage index of the top visible stage button minus one, so the top, center and bottom
		/// buttons show stages index+1, index+2 and index+3.
		/// </summary>
		private int stageSelectCurrentIndex;
		/// <summary>
		/// 0 means the basic-skill menu; 1..AllSkill().Length maps to AllSkill()[index-1].
		/// </summary>
		private int shopCurrentSkillIndex;
		/// <summary>
		/// Index in PackageSet of the upper of the two visible coin packages; the lower one is this
		/// plus one.
		/// </summary>
		private int moreCoinCurrentIndex;
		/// <summary>
		/// Awake runs during Instantiate in CreateWithInitPage, before currPage is set there, so it
		/// only wires callbacks and arrays and must not depend on the page.
		/// </summary>
		void Awake()
		{
			switchButtons[(int)Page.Stage] = switchStage;
			switchButtons[(int)Page.Coin] = switchCoin;
			switchButtons[(int)Page.Shop] = switchShop;

			tranPages[(int)Page.Stage] = tranStagePage;
			tranPages[(int)Page.Coin] = tranCoinPage;
			tranPages[(int)Page.Shop] = tranShopPage;

			foreach(Transform tranPage in tranPages)
			{
				KGuiAnimationMove[] animateInPages = tranPage.GetComponentsInChildren<KGuiAnimationMove>();
				foreach(KGuiAnimationMove animate in animateInPages)
				{
					animate.AnimationEndCallback = AnimationMoveEndCallback;
				}
			}
			
			animates = GetComponents<KGuiAnimationMove>();
			foreach(KGuiAnimationMove animate in animates)
			{
				animate.AnimationEndCallback = MenuAnimationMoveEndCallback;
			}
		}

		/// <summary>
		/// Start runs after CreateWithInitPage has set currPage, so the tab highlight and the
		/// slid-away pages reflect the requested initial page.
		/// </summary>
		void Start()
		{
			for(int i=0; i< switchButtons.Length;i++)
			{
				if(i == (int)currPage)
					switchButtons[i].currentSituation = (int)KUIButton.Status.Pressed;
				else
					switchButtons[i].currentSituation = (int)KUIButton.Status.Normal;
			}
			
			// Plays the menu's entrance; Array.Find returns null if no "Down" animation exists on
			// the root.
			KGuiAnimationMove animate = Array.Find(animates, obj => obj.animationName == "Down");
			animate.move = true;
			// Slides up every page below the initial one, stopping at the first index that is not
			// below it; for an initial Shop page, pages 0 and 1 move and the last of these
			// finishing triggers LoadPage.
			for(int i=0; i< tranPages.Length;i++)
			{
				Transform tran = tranPages[i];
				if(i < (int)currPage)
				{
					KGuiAnimationMove[] animatePage = tran.GetComponentsInChildren<KGuiAnimationMove>();
					KGuiAnimationMove a = Array.Find(animatePage,obj => obj.animationName == "Up");
					
					if(a != null)
					{
						a.move = true;
					}
				}
				else
				{
					break;
				}
			}
			// With prevPage equal to currPage at this point, this raises the free-coin button only
			// when the initial page is not Coin, and lowers it for Coin.
			GetMoreCoinButtonPositionRefresh();
			// Buttons stay disabled until the page content finishes animating in and re-enables
			// them.
			KUIButtonManager.DisableAllButton ();
			noticeGetMoreCoin.isVisible = false;
		}

		protected void Update()
		{
			if(Input.GetKeyDown(KeyCode.Escape))
			{
				// Escape acts as the close button only when that button is in Normal status, so it
				// is ignored while buttons are disabled during animations.
				if(btnClose.currentStatus == KUIButton.Status.Normal)
				{
					ButtonHandle(btnClose, KUIButton.Event.Released);
				}
			}
		}

		/// <summary>
		/// Fires when the menu object is destroyed, which happens after the closing "Up" animation
		/// in MenuAnimationMoveEndCallback.
		/// </summary>
		void OnDestroy()
		{
			if(OnManagerDestroy!=null)
				OnManagerDestroy();
		}

		/// <summary>
		/// Registered for every button in CreateWithInitPage; page tabs react on press, everything
		/// else on release.
		/// </summary>
		private void ButtonHandle(KGui.KUIButton sender, KGui.KUIButton.Event status)
		{
			switch (status)
			{
				case KGui.KUIButton.Event.Pressed:
					ButtonPresed(sender);
					break;
				case KGui.KUIButton.Event.Released:
					ButtonRelease(sender);
					break;
			}
		}
		
		private void ButtonPresed(KUIButton sender)
		{
			switch (sender.name)
			{
				case "btn_menu_stage":
					SwitchToPage(Page.Stage);
					AudioPlayer.PlaySFX(AudioPlayer.Clip.Button);
					break;
				case "btn_menu_coin":
					SwitchToPage(Page.Coin);
					AudioPlayer.PlaySFX(AudioPlayer.Clip.Button);
					break;
				case "btn_menu_shop":
					SwitchToPage(Page.Shop);
					AudioPlayer.PlaySFX(AudioPlayer.Clip.Button);
					break;

				default:
					break;
			}
		}

		private void ButtonRelease(KUIButton sender)
		{
			switch (sender.name)
			{
				case "":
					AudioPlayer.PlaySFX(AudioPlayer.Clip.Button);
					break;

				// Off the Coin page the free-coin button only acts as the Coin tab; on it, the
				// reward-video callbacks are set before the video is shown.
				case "btn_FreeCoin":
					if(currPage == Page.Coin)
					{
						Debug.Log("Play Free Coin Video");
						AdColony.OnVideoStarted = delegate () {
							Debug.Log( "Ad playing." );
						};
						
						AdColony.OnVideoFinished = delegate ( bool ad_shown ) {
							Debug.Log( "Ad finished." );
						};
						
						// On a reward, coins are added and the label refreshed; afterwards,
						// whatever the result, the button is set by current availability and an
						// availability listener re-enables it once a new video becomes available.
						AdColony.OnV4VCResult = delegate ( bool success, string name, int amount ) {
							if ( success )
							{
								Debug.Log( "Awarded " + amount + " " + name );
								Plugins.GoogleAnalytics.GATracking.TrackEvent("Purchase", "Free Coin", "Free Coin", 1);

								CoinManager.Add(amount);
								coinText = CoinManager.Current().ToString();
							}

							AdColony.OnAdAvailabilityChange = delegate ( bool available, string zone_id ) {
								if(available)
									btnFreeCoin.currentStatus = KUIButton.Status.Normal;
							};
							if(AdColony.IsV4VCAvailable())
							{
								btnFreeCoin.currentStatus = KUIButton.Status.Normal;
							}
							else
							{
								btnFreeCoin.currentStatus = KUIButton.Status.Disabled;
							}
						};
						
						AdColony.ShowV4VC(true);
					}
					else
					{
						ButtonHandle(switchCoin,KUIButton.Event.Pressed);
					}
					AudioPlayer.PlaySFX(AudioPlayer.Clip.Button);
					break;

				// Disables every button so no more input arrives, then plays the root "Up"; its
				// end destroys the menu.
				case "btn_menu_close":
					KUIButtonManager.DisableAllButton();
					Array.Find(animates,obj => obj.animationName == "Up").move = true;
					AudioPlayer.PlaySFX(AudioPlayer.Clip.Button);
					break;

				case "btnShopDown"://skill: down to next
					shopCurrentSkillIndex++;
					SkillManager skm = new SkillManager();
					// Wraps after the last skill: with 4 skills the index runs 0..4, and stepping
					// down from 4 gives 5, which resets to 0 (the basic menu).
					if(shopCurrentSkillIndex == skm.AllSkill().Length+1)
					{
						shopCurrentSkillIndex=0;
					}
					KUIButtonManager.DisableAllButton();
					SwitchShopSkill(false);
					AudioPlayer.PlaySFX(AudioPlayer.Clip.Button);
					break;

				case "btnShopUp"://skill: up to previous
					shopCurrentSkillIndex--;
					SkillManager skm1 = new SkillManager();
					// Stepping up from 0 wraps to AllSkill().Length, the last active skill.
					if(shopCurrentSkillIndex < 0)
					{
						shopCurrentSkillIndex = skm1.AllSkill().Length;

					}
					KUIButtonManager.DisableAllButton();
					SwitchShopSkill(true);
					AudioPlayer.PlaySFX(AudioPlayer.Clip.Button);
					break;
					
				case "btnCoinDown"://coin: toward saving rare
					SwitchMoreCoin(false);
					AudioPlayer.PlaySFX(AudioPlayer.Clip.Button);
					break;
					
				case "btnCoinUp"://coind: toward free coin
					SwitchMoreCoin(true);
					AudioPlayer.PlaySFX(AudioPlayer.Clip.Button);
					break;
					
				case "btnStageUp"://stage
					SwitchStageSelect(true);
					AudioPlayer.PlaySFX(AudioPlayer.Clip.Button);
					break;
					
				case "btnStageDown":// stage
					SwitchStageSelect(false);
					AudioPlayer.PlaySFX(AudioPlayer.Clip.Button);
					break;
					
				default:
					Debug.Log(sender);
					break;
			}
			

		}
		
		/// <summary>
		/// Instantiating the prefab runs Awake; material, camera, destroy callback and page are set
		/// afterwards, and prevPage is set equal to currPage so Start and AnimationMoveEndCallback
		/// treat it as an initial load, not a switch.
		/// </summary>
		public static SelectMenuManager CreateWithInitPage(Camera camMain, Page page, Action onManagerDestroy)
		{
			Transform tran = ResourcesManager.Load<Transform>("Prefabs/SelectMenu/SelectMenu");
			Transform newTran = Instantiate(tran) as Transform;
			SelectMenuManager manager = newTran.GetComponent<SelectMenuManager>();
			// The material path ends with the page enum's name, e.g. "Materials/SelectMenu/Stage";
			// LoadPage uses the same path when a page finishes loading.
			manager.renderer.material = ResourcesManager.Load<Material>("Materials/SelectMenu/"+page);
			KGuiBase.InitUnder(camMain, newTran);
			// The true argument includes inactive children, so buttons on hidden pages are
			// registered too.
			KUIButton[] buttons = newTran.GetComponentsInChildren<KUIButton>(true);
			foreach(KUIButton button in buttons)
			{
				if(button != null)
				{
					KUIButtonManager.AddButton(button, manager.ButtonHandle);
				}
			}
			
			manager.camMain = camMain;
			manager.OnManagerDestroy = onManagerDestroy;
			manager.currPage = page;
			manager.prevPage = page;
			
			return manager;
		}

		/// <summary>
		/// On the Coin page the free-coin button plays "Down"; on other pages it plays "Up" only
		/// when coming from Coin or on the initial load, so moving between Stage and Shop leaves it
		/// where it is.
		/// </summary>
		private void GetMoreCoinButtonPositionRefresh()
		{
			KGuiAnimationMove[] animatePage = btnFreeCoin.GetComponents<KGuiAnimationMove>();
			KGuiAnimationMove a = null;
			switch(currPage)
			{
			case Page.Coin:
				a = Array.Find(animatePage,obj => obj.animationName == "Down");
				if(a!=null)
				{
					a.move = true;
				}
				break;
			default:
				if(prevPage == Page.Coin || prevPage == currPage)
				{
					a = Array.Find(animatePage,obj => obj.animationName == "Up");
					if(a!=null)
					{
						a.move = true;
					}
				}
				break;
			}
		}

		/// <summary>
		/// Re-enables the page tabs, the close button and the free-coin button, then overrides the
		/// free-coin status with Disabled when no reward video is available.
		/// </summary>
		private void EnableGlobelButton()
		{
			foreach(KUIButton switchButton in switchButtons)
			{
				KUIButtonManager.EnableAllButtonUnder(switchButton.transform);
			}
			KUIButtonManager.EnableAllButtonUnder(btnClose.transform);
			KUIButtonManager.EnableAllButtonUnder(btnFreeCoin.transform);
			if(AdColony.IsV4VCAvailable())
			{
				btnFreeCoin.currentStatus = KUIButton.Status.Normal;
			}
			else
			{
				btnFreeCoin.currentStatus = KUIButton.Status.Disabled;
			}
		}

		// menu in
		private void MenuAnimationMoveEndCallback(KGuiAnimationMove animate)
		{
			// Only the closing "Up" animation has an effect; the entrance "Down" needs nothing
			// afterwards.
			switch(animate.animationName)
			{
			case "Up":
				Destroy(this.gameObject);
				break;
			case "Down":
				break;
			}
		}

		// the page in
		private void AnimationMoveEndCallback(KGuiAnimationMove animate)
		{
			// Loads the new page only when the last page of the switch finishes: moving to a
			// higher page that is page currPage-1 sliding "Up", moving lower it is page currPage
			// sliding "Down"; the equal case covers the initial load from Start.
			if(currPage > prevPage && animate.transform == tranPages[(int)currPage-1] && animate.animationName == "Up"
			   || currPage < prevPage && animate.transform == tranPages[(int)currPage] && animate.animationName == "Down"
			   || currPage == prevPage && animate.transform == tranPages[(int)currPage-1] && animate.animationName == "Up")
			   {
				LoadPage(currPage);
			   }
		}

		/// <summary>
		/// Removes the old page's live content at once, then starts the slide animations; the new
		/// content is built later by LoadPage from AnimationMoveEndCallback.
		/// </summary>
		private void SwitchToPage(Page page) 
		{
			if(currPage == page)
				return;
			Transform tranFrom = tranPages[(int)currPage];
			Transform tranRemove = tranFrom.Find(MidValue);
			if(tranRemove != null)
			{
				Destroy(tranRemove.gameObject);
			}


			KUIButtonManager.DisableAllButton();
			
			// Moving higher slides up the pages from the current one up to the target minus one;
			// e.g. Coin to Shop moves pages 0 and 1.
			if(page > currPage)
			{
				for(int i = (int)currPage ; i < (int)page ; i++)
				{
					Transform tran = tranPages[i];
					KGuiAnimationMove[] animatePage = tran.GetComponentsInChildren<KGuiAnimationMove>();
					KGuiAnimationMove a = Array.Find(animatePage,obj => obj.animationName == "Up");
					
					if(a!=null)
					{
						a.move = true;
					}
				}
			}
			else
			{
				// Moving lower slides back down the pages from the target up to the current minus
				// one; e.g. Shop to Coin moves pages 0 and 1, and page 0 finishing triggers the
				// load.
				for(int i = (int)page ; i < (int)currPage ; i++)
				{
					Transform tran = tranPages[i];
					KGuiAnimationMove[] animatePage = tran.GetComponentsInChildren<KGuiAnimationMove>();
					KGuiAnimationMove a = Array.Find(animatePage,obj => obj.animationName == "Down");
					
					if(a!=null)
					{
						a.move = true;
					}
				}
			}
			for(int i=0; i< switchButtons.Length;i++)
			{
				if(i == (int)page)
					switchButtons[i].currentSituation = (int)KUIButton.Status.Pressed;
				else
					switchButtons[i].currentSituation = (int)KUIButton.Status.Normal;
			}
			
			// Must come after the loops, which use the old page as a bound, and before the
			// refresh, which compares the new page against prevPage.
			currPage = page;

			GetMoreCoinButtonPositionRefresh();
		}

		/// <summary>
		/// Builds the page's content, then switches the menu material to the one named after the
		/// page.
		/// </summary>
		private void LoadPage(Page page)
		{
			switch(page)
			{
			case Page.Stage:
				LoadPageStage();
				break;
			case Page.Shop:
				LoadPageShop();
				break;
			case Page.Coin:
				LoadPageMoreCoin();
				break;
			}
			this.renderer.material = ResourcesManager.Load<Material>("Materials/SelectMenu/"+page);
		}

		/// <summary>
		/// Called with the new coin amount before coinText is updated, so it compares the old
		/// displayed amount with the new one and hides the close button when coins dropped while
		/// the game is paused.
		/// </summary>
		private void CheckInvisibleCloseButton(int val)
		{
			if(NormalIngameManager.instance !=null 
			   && NormalIngameManager.instance.statusCurrent == IngameManager.Status.Pause)
			{
				// int.Parse throws if the label text is not an integer.
				if(int.Parse(coinText) > val)
				{
					btnClose.isVisible = false;
				}
			}
		}

		/// <summary>
		/// Switchs the shop skill.
		/// </summary>
		/// <param name="isUp">If set to <c>true</c> is up.</param>
		private void SwitchShopSkill(bool isUp)
		{
			// The old content is looked up before the new manager is renamed to MidValue, so
			// tranRemove is the outgoing item and not the new one.
			Transform tranFrom = tranPages[(int)currPage];
			Transform tranRemove = tranFrom.Find(MidValue);
			Transform top = tranFrom.Find("Top");
			Transform mid = tranFrom.Find("Mid");
			Transform bot = tranFrom.Find("Bot");
			
			SkillMenuManager manager = null;
			// Both branches hand the manager two callbacks: one receiving the new coin amount, one
			// enabling or disabling buttons.
			if(shopCurrentSkillIndex == 0)
			{
				manager = BasicSkillMenuManager.Create((int obj)=>{
					CheckInvisibleCloseButton(obj);
					coinText = obj.ToString();
				},(bool enable)=>{
					if(enable)
					{
						KUIButtonManager.EnableAllButtonUnder(tranShopPage);
						EnableGlobelButton();
					}else{
						KUIButtonManager.DisableAllButton();
					}
				});
			}else{

				SkillManager tskm = new SkillManager();
				manager = ActiveSkillMenuManager.Create(camMain, tskm.AllSkill()[shopCurrentSkillIndex-1],(int obj)=>{
					CheckInvisibleCloseButton(obj);
					coinText = obj.ToString();
				},(bool enable)=>{
					if(enable)
					{
						KUIButtonManager.EnableAllButtonUnder(tranShopPage);
						EnableGlobelButton();
					}else{
						KUIButtonManager.DisableAllButton();
					}
				});
			}
			// The new manager is placed at the "Mid" marker with its parent, position and scale.
			Transform newTran = manager.transform;
			newTran.parent = mid.parent;
			newTran.position = mid.position;
			newTran.localScale = mid.localScale;
			
			newTran.name = MidValue;
			
			KGuiBase.InitUnder(camMain, newTran);
			KUIButtonManager.DisableAllButton();
			
			// In both directions the outgoing item shrinks to zero toward one marker and is
			// destroyed, while the new one grows from zero at the opposite marker to Mid's scale
			// and position; buttons return only when the new item arrives.
			if(isUp)
			{
				//Bot to Top
				StartCoroutine(ScaleAndMove(tranRemove, tranRemove.localScale, mid.localPosition, Vector3.zero, bot.localPosition, delegate(Transform tranBack) {
					Destroy(tranRemove.gameObject);
				}));
				StartCoroutine(ScaleAndMove(newTran, Vector3.zero, top.localPosition, mid.localScale,mid.localPosition, delegate(Transform tranBack) {
					KUIButtonManager.EnableAllButtonUnder(tranShopPage);
					EnableGlobelButton();
					manager.UpdateIcon();
				}));
			}
			else
			{
				//Top to Bot
				StartCoroutine(ScaleAndMove(tranRemove, tranRemove.localScale, mid.localPosition, Vector3.zero, top.localPosition, delegate(Transform tranBack) {
					Destroy(tranRemove.gameObject);
				}));
				StartCoroutine(ScaleAndMove(newTran, Vector3.zero, bot.localPosition, mid.localScale,mid.localPosition, delegate(Transform tranBack) {
					KUIButtonManager.EnableAllButtonUnder(tranShopPage);
					EnableGlobelButton();
					manager.UpdateIcon();
				}));
			}
		}

		/// <summary>
		/// First-time build of the shop content: it grows from zero scale in place at Mid, then
		/// updates the coin notice.
		/// </summary>
		private void LoadPageShop()
		{
			Transform tranFrom = tranPages[(int)currPage];
			Transform mid = tranFrom.Find("Mid");
			SkillMenuManager manager;
			if(shopCurrentSkillIndex == 0)
			{
				manager = BasicSkillMenuManager.Create((int obj)=>{
					CheckInvisibleCloseButton(obj);
					coinText = obj.ToString();
				},(bool enable)=>{
					if(enable)
					{
						KUIButtonManager.EnableAllButtonUnder(tranShopPage);
						EnableGlobelButton();
					}else{
						KUIButtonManager.DisableAllButton();
					}
				});
			}else{
				SkillManager skm = new SkillManager();
				manager = ActiveSkillMenuManager.Create(camMain, skm.AllSkill()[shopCurrentSkillIndex-1],(int obj)=>{
					CheckInvisibleCloseButton(obj);
					coinText = obj.ToString();
				},(bool enable)=>{
					if(enable)
					{
						KUIButtonManager.EnableAllButtonUnder(tranShopPage);
						EnableGlobelButton();
					}else{
						KUIButtonManager.DisableAllButton();
					}
				});
			}
			Transform newTran = manager.transform;
			newTran.parent = mid.parent;
			newTran.position = mid.position;
			newTran.localScale = mid.localScale;
			
			newTran.name = MidValue;
			
			KGuiBase.InitUnder(camMain, newTran);
			KUIButtonManager.DisableAllButton();
			
			StartCoroutine(ScaleAndMove(newTran, Vector3.zero, mid.localPosition, mid.localScale,mid.localPosition, delegate(Transform tranBack) {
				KUIButtonManager.EnableAllButtonUnder(tranShopPage);
				EnableGlobelButton();
				manager.UpdateIcon();
			}));

			CheckGetMoreVisible();

		}

		/// <summary>
		/// Shows the "get more coin" notice only when nothing is affordable: the next basic-attack
		/// price and every skill's next power price must all exceed current coins; skills with no
		/// next power are skipped.
		/// </summary>
		private void CheckGetMoreVisible()
		{
			bool isNotify = true;
			float currCoin = CoinManager.Current();
			
			SkillManager skm = new SkillManager();
			
			isNotify &= BasicAttackData.NextPrice() > currCoin;
			
			foreach(SkillGroup.Skill.Type skill in skm.AllSkill())
			{
				SkillData.Power pow = skm.NextPowerOf(skill);
				if(pow != null)
				{
					isNotify &= pow.price > currCoin;
				}
			}
			
			KGuiBase.InitUnder(camMain, noticeGetMoreCoin.transform);
			noticeGetMoreCoin.isVisible = isNotify;
		}
		
		/// <summary>
		/// Ignores Up at the first stage and Down once the index reaches GetMaxStage()-1.
		/// </summary>
		private void SwitchStageSelect(bool isUp)
		{
			if((isUp && stageSelectCurrentIndex == 0)
			   || (!isUp && stageSelectCurrentIndex == WaveData.GetMaxStage()-1))
			{
				return;
			}
			
			Transform tran = tranPages[(int)currPage];
			Transform tranRemove = tran.Find(MidValue);
			Transform tranTop = tran.Find("Top");
			Transform tranBot = tran.Find("Bot");
			Transform tranNext = null;
			
			Transform tranStage = ResourcesManager.Load<Transform>("Prefabs/SelectMenu/btn_stage");
			// Scrolling up adds stage stageSelectCurrentIndex (the one above the current top) in
			// the top slot; the index is only decremented in the completion callback.
			if(isUp)
			{
				Transform newTran = Instantiate(tranStage) as Transform;
				
				StageButton newButton = newTran.GetComponent<StageButton>();
				newButton.stage = stageSelectCurrentIndex;
				newButton.verticalAlign = KGuiBase.AlignVertical.Top;
				
				newTran.parent = tranRemove;
				
				tranNext = tranTop.parent;
				// Reparenting the top marker under the container before the coroutine starts makes
				// its localPosition, read when the arguments are evaluated, share the buttons'
				// coordinate space.
				tranTop.parent = tranRemove; // move top under mid
				
				KGuiBase.InitUnder(camMain, newTran); // transfrom top to mid
				KUIButtonManager.AddButton(newButton, ButtonStage);

				StartCoroutine(ScaleAndMove(newTran, Vector3.zero, tranTop.localPosition, newTran.localScale
				           , new Vector2(newTran.localPosition.x, newTran.localPosition.y)
					                        , delegate(Transform tranBack) {
					stageSelectCurrentIndex--;
					KUIButtonManager.EnableAllButtonUnder(tran);
					EnableGlobelButton();
					RefreshStageSelectUpDown();
					CheckStageButtonLock();
				}));

				tranTop.parent = tranNext; // return to parent, preventing Kgui error
				
				//move button
				StageButton[] buttons = tranRemove.GetComponentsInChildren<StageButton>();
				// Runs before the callback changes the index, so the comparisons use the old
				// index: top (index+1) moves to center, center (index+2 or an empty stage-0
				// center) moves to bottom, and bottom shrinks away.
				foreach(StageButton btn in buttons)
				{
					if(btn == newButton)
						continue;
					if(btn.stage == stageSelectCurrentIndex+1)
					{
						// The position is captured before InitUnder re-lays the button out with
						// its new alignment, then the button animates from that old position to
						// the one InitUnder leaves.
						Vector3 fromLocPos = btn.transform.localPosition;
						btn.verticalAlign = KGuiBase.AlignVertical.Center;
						KGuiBase.InitUnder(camMain, btn.transform);
						StartCoroutine(ScaleAndMove(btn.transform, btn.transform.localScale, fromLocPos
						                            , btn.transform.localScale, btn.transform.localPosition, null));
					}
					else if(btn.stage == stageSelectCurrentIndex+2
					        || (btn.stage == 0 && btn.verticalAlign == KGuiBase.AlignVertical.Center))
					{
						Vector3 fromLocPos = btn.transform.localPosition;
						btn.verticalAlign = KGuiBase.AlignVertical.Bottom;
						KGuiBase.InitUnder(camMain, btn.transform);
						StartCoroutine(ScaleAndMove(btn.transform, btn.transform.localScale, fromLocPos
						                            , btn.transform.localScale, btn.transform.localPosition, null));
					}
					else if(btn.stage == stageSelectCurrentIndex+3
					        || (btn.stage == 0 && btn.verticalAlign == KGuiBase.AlignVertical.Bottom))
					{
						// The bottom marker is borrowed the same way so the outgoing button
						// shrinks toward it before being destroyed.
						tranNext = tranBot.parent;
						tranBot.parent = tranRemove;
						StartCoroutine(ScaleAndMove(btn.transform, btn.transform.localScale, btn.transform.localPosition
						                            , Vector3.zero, tranBot.localPosition, delegate(Transform tranBack) {
							Destroy(tranBack.gameObject);
						}));
						tranBot.parent = tranNext; // return to parent, preventing Kgui error
					}
				}
			}else{
				Transform newTran = Instantiate(tranStage) as Transform;
				
				StageButton newButton = newTran.GetComponent<StageButton>();
				// Stage 0 stands for an empty slot past the last stage and is never registered as
				// a button; e.g. with 10 stages and index 7, the new bottom would be stage 11, so
				// it becomes 0.
				if(stageSelectCurrentIndex == WaveData.GetMaxStage()-1-2)
				{
					newButton.stage = 0;
				}else{
					// Otherwise the new bottom shows stage index+4, one below the current bottom
					// at index+3.
					newButton.stage = stageSelectCurrentIndex+3+1;
					KUIButtonManager.AddButton(newButton, ButtonStage);
				}
				newButton.verticalAlign = KGuiBase.AlignVertical.Bottom;
				
				newTran.parent = tranRemove;
				
				tranNext = tranBot.parent;
				tranBot.parent = tranRemove; // move bot under mid
				
				KGuiBase.InitUnder(camMain, newTran); // transfrom bot to mid
				
				StartCoroutine(ScaleAndMove(newTran, Vector3.zero, tranBot.localPosition, newTran.localScale
				                            , new Vector2(newTran.localPosition.x, newTran.localPosition.y)
				                            , delegate(Transform tranBack) {
					stageSelectCurrentIndex++;
					KUIButtonManager.EnableAllButtonUnder(tran);
					EnableGlobelButton();
					RefreshStageSelectUpDown();
					CheckStageButtonLock();

				}));
				tranBot.parent = tranNext; // return to parent, preventing Kgui error
				
				//move button
				StageButton[] buttons = tranRemove.GetComponentsInChildren<StageButton>();
				foreach(StageButton btn in buttons)
				{
					if(btn == newButton)
						continue;
					// With the old index, top (index+1) shrinks toward the top marker and is
					// destroyed, center moves to top, bottom moves to center.
					if(btn.stage == stageSelectCurrentIndex+1)
					{
						tranNext = tranTop.parent;
						tranTop.parent = tranRemove;
						StartCoroutine(ScaleAndMove(btn.transform, btn.transform.localScale, btn.transform.localPosition
						                            , Vector3.zero, tranTop.localPosition, delegate(Transform tranBack) {
							Destroy(tranBack.gameObject);
						}));
						tranTop.parent = tranNext; // return to parent, preventing Kgui error
					}
					else if(btn.stage == stageSelectCurrentIndex+2)
					{
						Vector3 fromLocPos = btn.transform.localPosition;
						btn.verticalAlign = KGuiBase.AlignVertical.Top;
						KGuiBase.InitUnder(camMain, btn.transform);
						StartCoroutine(ScaleAndMove(btn.transform, btn.transform.localScale, fromLocPos
						                            , btn.transform.localScale, btn.transform.localPosition, null));
					}
					else if(btn.stage == stageSelectCurrentIndex+3)
					{
						Vector3 fromLocPos = btn.transform.localPosition;
						btn.verticalAlign = KGuiBase.AlignVertical.Center;
						KGuiBase.InitUnder(camMain, btn.transform);
						StartCoroutine(ScaleAndMove(btn.transform, btn.transform.localScale, fromLocPos
						                            , btn.transform.localScale, btn.transform.localPosition, null));
					}
				}
				
			}
			KUIButtonManager.DisableAllButton();
		}

		/// <summary>
		/// The up arrow is hidden at the first stage and the down arrow once the index reaches
		/// GetMaxStage()-2, when the bottom slot already shows the last stage; e.g. 10 stages,
		/// index 8 shows stages 9, 10 and an empty slot.
		/// </summary>
		private void RefreshStageSelectUpDown()
		{
			Transform tran = tranPages[(int)currPage];
			KUIButton btnStageUp = tran.Find("btnStageUp").GetComponent<KUIButton>();
			KUIButton btnStageDown = tran.Find("btnStageDown").GetComponent<KUIButton>();
			if(stageSelectCurrentIndex == 0)
			{
				btnStageUp.isVisible = false;
				btnStageDown.isVisible = true;
			}else if(stageSelectCurrentIndex >= WaveData.GetMaxStage()-2){
				btnStageUp.isVisible = true;
				btnStageDown.isVisible = false;
			}else{
				btnStageUp.isVisible = true;
				btnStageDown.isVisible = true;
			}
		}

		/// <summary>
		/// Loads the page stage.
		/// </summary>

		private
		void LoadPageStage()
		{
			// Clones the "Mid" marker as the container for the stage buttons and names it MidValue
			// so later switches can find and replace it.
			Transform tran = tranPages[(int)currPage];
			Transform mid = tran.Find("Mid");
			Transform newMid = Instantiate(mid) as Transform;
			newMid.parent = mid.parent;
			newMid.position = mid.position;
			newMid.localScale = mid.localScale;
			newMid.name = MidValue;

			// The list starts at the best stage; e.g. best 4 and max 5 gives stages 4, 5 and 0,
			// where 0 is an empty slot.
			int startStage = WaveData.GetBestStage();
			int maxStage = WaveData.GetMaxStage();
			
			int[] stageSetValue = new int[3];
			for(int i=0;i < stageSetValue.Length;i++)
			{
				if(startStage+i <= maxStage)
					stageSetValue[i] = startStage+i;
			}
			
			Transform tranStage = ResourcesManager.Load<Transform>("Prefabs/SelectMenu/btn_stage");
			for(int i=0;i<stageSetValue.Length;i++)
			{
				Transform newTran = Instantiate(tranStage) as Transform;
				StageButton newButton = newTran.GetComponent<StageButton>();
				newButton.stage = stageSetValue[i];
				newButton.isLock = true;
				newTran.parent = newMid;
				newTran.localPosition = Vector3.zero;
				if(newButton.stage != 0)
					KUIButtonManager.AddButton(newButton ,ButtonStage);
				switch(i)
				{
				case 0:
					newButton.verticalAlign = KGuiBase.AlignVertical.Top;
					break;
				case 1:
					newButton.verticalAlign = KGuiBase.AlignVertical.Center;
					break;
				case 2:
					newButton.verticalAlign = KGuiBase.AlignVertical.Bottom;
					break;
				}
			}
			// Keeps the rule that the top button shows stage index+1.
			stageSelectCurrentIndex = startStage-1;
			KGuiBase.InitUnder(camMain, newMid);
			KUIButtonManager.DisableAllButton();
			// Buttons start locked and are only unlocked by CheckStageButtonLock once the
			// container has grown in.
			StartCoroutine(ScaleAndMove(newMid, Vector3.zero, mid.localPosition, mid.localScale,mid.localPosition, delegate(Transform tranBack) {
				KUIButtonManager.EnableAllButtonUnder(tran);
				EnableGlobelButton();
				RefreshStageSelectUpDown();
				CheckStageButtonLock();
			}));
			noticeGetMoreCoin.isVisible = false;
		}

		/// <summary>
		/// Locks every stage button above the best stage reached.
		/// </summary>
		private void CheckStageButtonLock()
		{
			Transform tranFrom = tranPages[(int)currPage];
			StageButton[] buttons = tranFrom.GetComponentsInChildren<StageButton>();
			foreach(StageButton btn in buttons)
			{
				btn.isLock = btn.stage > WaveData.GetBestStage();
			}
		}
		
		/// <summary>
		/// Starting a stage counts how many times it has been chosen: the stored value starts at 0
		/// and each later choice stores the previous value plus one.
		/// </summary>
		private void ButtonStage(KUIButton sender, KUIButton.Event status)
		{
			if(status != KUIButton.Event.Released)
				return;
			AudioPlayer.PlaySFX(AudioPlayer.Clip.Button);
			KUIButtonManager.DisableAllButton();
			StageButton stageButton = (StageButton)sender;
			Scene scene = new Scene("Ingame_stage"+stageButton.stage);
			scene.shouldBack = false;

			int retryTime = 0;
			
			if(Prefs.HasKey(string.Format("win stage {0} retry", stageButton.stage)))
				retryTime = Prefs.GetInt(string.Format("win stage {0} retry", stageButton.stage))+1;

			Prefs.SetInt(string.Format("win stage {0} retry", stageButton.stage),retryTime);
			Prefs.Save();
			// From the main menu scene the stage scene is loaded directly; from anywhere else it
			// returns to the main menu and continues to the stage.
			if(Application.loadedLevelName == "MainMenu")
			{
				SceneManager.Change(scene);
			}
			else
			{
				SceneManager.BackToAndGoTo("MainMenu", scene);
			}
		}

		/// <summary>
		/// Ignores Up at the first package and Down once the upper package is the second-to-last,
		/// e.g. with 5 packages Down stops at index 3, which shows packages 3 and 4.
		/// </summary>
		private void SwitchMoreCoin(bool isUp)
		{
			int itemCount = Plugins.Purchase.ProductKeys.GetTotalNumberOfPackage();
			if((isUp && moreCoinCurrentIndex == 0)
			   || (!isUp && moreCoinCurrentIndex == itemCount-2))
			{
				return;
			}
			Transform tranFrom = tranPages[(int)currPage];
			Transform tranRemove = tranFrom.Find(MidValue);
			Transform top = tranFrom.Find("Top");
			Transform bot = tranFrom.Find("Bot");
			Transform tranCoin = ResourcesManager.Load<Transform>("Prefabs/SelectMenu/BuyCoinItem");

			// remove transform id, alien transform id, new id
			int newId=0;
			float newOffsetY = 0;
			Transform alignTransform = null;
			Transform alignNextTranform = null;
			int nextMoreCoinCurrentIndex = 0; // next more coin current index, using to set moreCoinCurrentIndex after anim end
			int removeTransformId=0, moveTransformId=0, absoluteMultiple=0;
			// Up brings package index-1 in at the top (offset -0.25), removes the lower package
			// index+1 toward the bottom marker, and moves index down into the lower slot.
			if(isUp)
			{
				newId = moreCoinCurrentIndex - 1;
				alignTransform = top;
				newOffsetY = -50f/200f;
				nextMoreCoinCurrentIndex = moreCoinCurrentIndex - 1;
				alignNextTranform = bot;
				
				removeTransformId = moreCoinCurrentIndex + 1;
				moveTransformId = moreCoinCurrentIndex;
				absoluteMultiple = 1;
			}
			else
			{
				// Down brings package index+2 in at the bottom (offset +0.25), removes the upper
				// package index toward the top marker, and moves index+1 up into the upper slot.
				newId = moreCoinCurrentIndex + 2;
				alignTransform = bot;
				newOffsetY = 50f/200f;
				nextMoreCoinCurrentIndex = moreCoinCurrentIndex + 1;
				alignNextTranform = top;
				
				removeTransformId = moreCoinCurrentIndex;
				moveTransformId = moreCoinCurrentIndex+1;
				absoluteMultiple = -1;
			}

			MoveCoinItems(tranFrom, tranRemove, tranCoin, newId, newOffsetY, alignTransform
			              , nextMoreCoinCurrentIndex, alignNextTranform
			              , removeTransformId, moveTransformId, absoluteMultiple);

			KUIButtonManager.DisableAllButton();
		}

		/// <summary>
		/// Shared by both scroll directions; newAlignTransform is where the new item grows from and
		/// oldAlignTransform is where the removed one shrinks to, and moreCoinCurrentIndex is only
		/// set to moreCoinNext when the new item's animation ends.
		/// </summary>
		private void MoveCoinItems(Transform tran, Transform tranRemove, Transform prefButton, int newId
		                           , float newOffsetY, Transform newAlignTransform, int moreCoinNext, Transform oldAlignTransform, int removeTransformId, int moveTransformId, int absoluteMultiple)
		{
			int tempNewId = newId;

			//Add new coins
			Transform newTranBuyCoin = Instantiate(prefButton) as Transform;
			Transform tranNext = newAlignTransform.parent;
			
			BuyCoinItem coinItem = newTranBuyCoin.GetComponent<BuyCoinItem>();
			// newId is a PackageSet index; the GameObject is named after the package id.
			coinItem.id = Plugins.Purchase.ProductKeys.PackageSet[tempNewId];
			coinItem.offsetY = newOffsetY;
			coinItem.name = coinItem.id;
			KUIButtonManager.AddButton(coinItem.buyButton, ButtonBuyCoin);
			
			newTranBuyCoin.parent = tranRemove; // move new item under mid
			
			newTranBuyCoin.localScale = new Vector3(1,0.35f,newTranBuyCoin.localScale.z);
			newTranBuyCoin.localPosition = new Vector3(newTranBuyCoin.localPosition.x
			                                     , newTranBuyCoin.localPosition.y, 0f);
			
			// Borrowing the marker under the container puts its localPosition, read as the
			// coroutine's start position, in the items' coordinate space before it is restored.
			newAlignTransform.parent = tranRemove;
			
			KGuiBase.InitUnder(camMain, newTranBuyCoin);

			KUIButtonManager.DisableAllButton();
			
			StartCoroutine(ScaleAndMove(coinItem.transform, Vector3.zero, newAlignTransform.localPosition, newTranBuyCoin.localScale
			                            , newTranBuyCoin.localPosition, delegate(Transform tranBack) {
				moreCoinCurrentIndex = moreCoinNext;
				KUIButtonManager.EnableAllButtonUnder(tran);
				EnableGlobelButton();
				KGuiBase.InitUnder(camMain, tran);
				RefreshMoreCoinUpDown();
			}));
			
			newAlignTransform.parent = tranNext; // return to parent, preventing Kgui error
			
			
			//move button
			BuyCoinItem[] buttons = tranRemove.GetComponentsInChildren<BuyCoinItem>();
			foreach(BuyCoinItem btn in buttons)
			{
				// Items are matched by finding their id in PackageSet; an id not found gives -1
				// and matches neither case.
				int index = System.Array.IndexOf(Plugins.Purchase.ProductKeys.PackageSet, btn.id);
				if(removeTransformId == index)
				{
					tranNext = oldAlignTransform.parent;
					oldAlignTransform.parent = tranRemove;
					btn.verticalAlign = KGuiBase.AlignVertical.None;
					StartCoroutine(ScaleAndMove(btn.transform, btn.transform.localScale, btn.transform.localPosition
					                            , Vector3.zero, oldAlignTransform.localPosition, delegate(Transform tranBack) {
						Destroy(tranBack.gameObject);
					}));
					oldAlignTransform.parent = tranNext; // return to parent, preventing Kgui error
				}
				else if(moveTransformId == index)
				{
					Vector3 fromLocalPos = btn.transform.localPosition;
					btn.verticalAlign = KGuiBase.AlignVertical.Center;
					// The sign of absoluteMultiple picks the slot: +1 puts the moved item in the
					// lower slot, -1 in the upper slot, keeping the offset's size.
					btn.offsetY = Mathf.Abs(btn.offsetY)*absoluteMultiple;
					KGuiBase.InitUnder(camMain, btn.transform);
					StartCoroutine(ScaleAndMove(btn.transform, btn.transform.localScale, fromLocalPos
					                            , btn.transform.localScale, btn.transform.localPosition, null));
				}
			}
		}

		/// <summary>
		/// The up arrow is hidden at index 0 and the down arrow when the index is the
		/// second-to-last package, matching the limits in SwitchMoreCoin.
		/// </summary>
		private void RefreshMoreCoinUpDown()
		{
			Transform tran = tranPages[(int)currPage];
			KUIButton btnCoinUp = tran.Find("btnCoinUp").GetComponent<KUIButton>();
			KUIButton btnCoinDown = tran.Find("btnCoinDown").GetComponent<KUIButton>();
			if(moreCoinCurrentIndex == 0)
			{
				btnCoinUp.isVisible = false;
				btnCoinDown.isVisible = true;
			}else if(moreCoinCurrentIndex == Plugins.Purchase.ProductKeys.GetTotalNumberOfPackage() - 2){
				btnCoinUp.isVisible = true;
				btnCoinDown.isVisible = false;
			}else{
				btnCoinUp.isVisible = true;
				btnCoinDown.isVisible = true;
			}

		}

		/// <summary>
		/// Builds the two visible coin packages in a clone of "Mid", the first at offset -0.25
		/// (upper) and the second at +0.25 (lower).
		/// </summary>
		private void LoadPageMoreCoin()
		{
			Transform tranFrom = tranPages[(int)currPage];
			Transform mid = tranFrom.Find("Mid");
			
			Transform newMid = Instantiate(mid) as Transform;
			newMid.parent = mid.parent;
			newMid.position = mid.position;
			newMid.localScale = mid.localScale;
			newMid.name = MidValue;


			Transform tranCoin = ResourcesManager.Load<Transform>("Prefabs/SelectMenu/BuyCoinItem");

			for(int i=0;i<2;i++)
			{
				int packageIndex = moreCoinCurrentIndex+i;
				// A package index past the end wraps to the start; e.g. with 3 packages and index
				// 2 the second slot shows package 0.
				if(packageIndex >= Plugins.Purchase.ProductKeys.GetTotalNumberOfPackage())
				{
					packageIndex -= Plugins.Purchase.ProductKeys.GetTotalNumberOfPackage();
				}


				Transform newTranBuyCoin = Instantiate(tranCoin) as Transform;

				BuyCoinItem coinItem = newTranBuyCoin.GetComponent<BuyCoinItem>();
				coinItem.id = Plugins.Purchase.ProductKeys.PackageSet[packageIndex];
				coinItem.name = coinItem.id;
				switch(i)
				{
				case 0:
					coinItem.offsetY = -50f/200f;
					break;
				case 1:
					coinItem.offsetY = 50f/200f;
					break;
				}

				KUIButtonManager.AddButton(coinItem.buyButton, ButtonBuyCoin);
				
				newTranBuyCoin.parent = newMid;

				newTranBuyCoin.localScale = new Vector3(1,0.35f,newTranBuyCoin.localScale.z);
				newTranBuyCoin.localPosition = new Vector3(newTranBuyCoin.localPosition.x
				                                           , newTranBuyCoin.localPosition.y, 0f);
			}
			KGuiBase.InitUnder(camMain, newMid);

			KUIButtonManager.DisableAllButton();
			// Buttons are re-enabled and the coin label refreshed only after the container has
			// grown in.
			StartCoroutine(ScaleAndMove(newMid, Vector3.zero, mid.localPosition, mid.localScale,mid.localPosition, delegate(Transform tranBack) {
				RefreshMoreCoinUpDown();
				KUIButtonManager.EnableAllButtonUnder(tranFrom);
				EnableGlobelButton();
				coinText = CoinManager.Current().ToString();
			}));

			noticeGetMoreCoin.isVisible = false;
		}

		/// <summary>
		/// Handles only releases of a button whose exact type is BuyButton; a button that cannot
		/// buy still plays the click sound but starts nothing.
		/// </summary>
		private void ButtonBuyCoin(KUIButton sender, KUIButton.Event status)
		{
			if(status != KUIButton.Event.Released)
				return;
			if(sender.GetType() != typeof(BuyButton))
				return;
			BuyButton button = (BuyButton)sender;
			AudioPlayer.PlaySFX(AudioPlayer.Clip.Button);
			if(button.canBuy)
			{
				KUIButtonManager.DisableAllButton();
						
				// Finds the coin item owning the pressed button among all BuyCoinItem objects in
				// the scene to get its package id and coin value.
				BuyCoinItem[] items = FindObjectsOfType(typeof(BuyCoinItem)) as BuyCoinItem[];
				BuyCoinItem item = Array.Find(items, temp=>temp.buyButton == button);
				Plugins.Purchase.UnityIAP.PurchaseItem(item.id,delegate(string productId, bool success) {
					if(success)
					{
						CoinManager.Add(item.coinValue);
						coinText = CoinManager.Current().ToString();
						
						
						Plugins.GoogleAnalytics.GATracking.TrackEvent("Purchase", "Package", item.id, 1);
						Debug.Log("purchase success: "+sender+";"+button.dollar+";"+ item.coinValue);
					}else{
						Debug.Log("purchase fail: "+sender+";"+button.dollar+";"+ item.coinValue);
					}

					// Buttons are re-enabled whether the purchase succeeded or failed.
					KUIButtonManager.EnableAllButtonUnder(tranCoinPage);
					EnableGlobelButton();
				});
			}
		}

		/// <summary>
		/// Animates a transform's local scale and position from one value to another over MoveTime,
		/// then snaps to the exact target and invokes the callback with the same transform.
		/// </summary>
		private IEnumerator ScaleAndMove(Transform tran, Vector3 fromScale, Vector3 fromLocPos, Vector3 toScale, Vector3 toLocPos, Action<Transform> callback)
		{
			Vector3 scaleDiff = toScale - fromScale;
			Vector3 posDiff = toLocPos - fromLocPos;
			float time = 0;
			// Starts at 0, so the first frame shows exactly the start values.
			float timePercent = time/MoveTime;
			float percent = timePercent;
			while(time < MoveTime)
			{
				tran.localScale = fromScale + scaleDiff*percent;
				tran.localPosition = fromLocPos + posDiff*percent;
				// Steps are fixed at 1/60 s rather than measured, so the animation runs about
				// twelve steps whatever the real frame time.
				yield return new WaitForSeconds(FrameTime);
				
				time += FrameTime;
				timePercent = time/MoveTime;
				// Cubic ease-out: at time 0.1 s, timePercent is 0.5 and percent is 1 - 0.5^3 =
				// 0.875, so most of the motion happens early.
				percent = 1-Mathf.Pow(1-timePercent,3);
			}
			tran.localScale = toScale;
			tran.localPosition = toLocPos;
			if(callback != null)
				callback(tran);
		}
	}
}
