/*
 * Drives the basic attack upgrade panel. The currLv and nextLv setters ignore the assigned value
 * and refresh level, damage text and icon from BasicAttackData. UpdateIcon uses those setters,
 * hides the next-level side at max level and sets the upgrade button state from the price and
 * current coins. Upgrade spends coins, raises the level, animates the icons and calls UpdateIcon
 * again when the animation ends. Create instantiates the prefab and sets the coin display and
 * button callbacks, which Upgrade and UpdateIcon both call.
 */
using UnityEngine;
using System;

namespace SelectMenu
{
    public class BasicSkillMenuManager : SkillMenuManager
    {
        public TextMesh textCurrLv;
        public TextMesh textCurrPw;

        public TextMesh textNextLv;
        public TextMesh textNextPw;

        public Transform tranCurrIcon;
        public Transform tranNextIcon;


        protected override int currLv
        {
            get
            {
                return BasicAttackData.CurrentLevel();
            }
            // The assigned value is unused; every field is read from BasicAttackData.
            set
            {
                textCurrLv.text = BasicAttackData.CurrentLevel().ToString();
				// Prints up to five decimals without trailing zeros, so 12.5 shows as 12.5, not
				// 12.50000.
				textCurrPw.text = string.Format("{0:0.#####}", BasicAttackData.CurrentDamage());
                tranCurrIcon.renderer.material = ResourcesManager.Load<Material>("Materials/BasicSkill/Shop/lv" + BasicAttackData.CurrentLevel());
            }
        }
        protected override int nextLv
        {
            get
            {
                return BasicAttackData.NextLevel();
            }
            set
            {
                textNextLv.text = BasicAttackData.NextLevel().ToString();
				textNextPw.text = string.Format("{0:0.#####}", BasicAttackData.NextDamage());
                tranNextIcon.renderer.material = ResourcesManager.Load<Material>("Materials/BasicSkill/Shop/lv" + BasicAttackData.NextLevel());
            }
        }

        public override void UpdateIcon()
        {
            currLv = BasicAttackData.CurrentLevel();

            // NextLevel returns -1 at max level, so the upgrade button and the next icon's parent
            // are hidden.
            if (BasicAttackData.NextLevel() == -1)
            {
                btnUpgrade.isVisible = false;
                tranNextIcon.parent.gameObject.SetActive(false);
            }
            else
            {
                nextLv = BasicAttackData.NextLevel();

                btnUpgrade.coin = BasicAttackData.NextPrice();

                // Only a price above the current coins disables the button; an exact match stays
                // Normal.
                if (BasicAttackData.NextPrice() > CoinManager.Current()) btnUpgrade.currentStatus = KGui.KUIButton.Status.Disabled;
                else btnUpgrade.currentStatus = KGui.KUIButton.Status.Normal;
            }

            CoinDisplayUpdate(CoinManager.Current());
        }

        protected override void Start()
        {
            base.Start();
        }

        protected override void Upgrade()
        {
            // The price is checked again here, because this runs on every release of the upgrade
            // button.
            if (BasicAttackData.NextPrice() <= CoinManager.Current())
            {
                // Buttons stay disabled until the current icon's animation callback enables them
                // and rebuilds the display.
                ButtonEnDisable(false);



                // Coins are taken before the level changes, so NextPrice is still the price of the
                // level being bought.
                CoinDisplayUpdate(CoinManager.Reduce(BasicAttackData.NextPrice()));

                BasicAttackData.Upgrade();

                tranCurrIcon.renderer.material = ResourcesManager.Load<Material>("Materials/BasicSkill/Shop/lv" + BasicAttackData.CurrentLevel());
                // The current icon already shows the new level. ScaleAndMove gets the next icon's
                // position, converted into the current icon's parent space, and the current icon's
                // own local position.
                StartCoroutine(ScaleAndMove(tranCurrIcon, Vector3.one, tranCurrIcon.parent.InverseTransformPoint(tranNextIcon.position), Vector3.one, tranCurrIcon.localPosition, () =>
                {
                    ButtonEnDisable(true);
                    UpdateIcon();
                }));


                // At max level the next icon's materials are cleared instead of loading a new
                // level image.
                if (BasicAttackData.NextLevel() != -1)
                {
                    tranNextIcon.renderer.material = ResourcesManager.Load<Material>("Materials/BasicSkill/Shop/lv" + BasicAttackData.NextLevel());
                    StartCoroutine(ScaleAndMove(tranNextIcon, Vector3.zero, tranNextIcon.localPosition, Vector3.one, tranNextIcon.localPosition, null));
                }
                else tranNextIcon.renderer.materials = new Material[0];

                SolroLor.BasicSkillUpgrade(BasicAttackData.CurrentLevel());
            }
        }

        protected override void ButtonHandle(KGui.KUIButton button, KGui.KUIButton.Event thisEvent)
        {
            switch (thisEvent)
            {
                case KGui.KUIButton.Event.Released:
                    ButtonRelease(button);
                    break;
            }
        }

        void ButtonRelease(KGui.KUIButton button)
        {
            if (button == btnUpgrade)
            {
                AudioPlayer.PlaySFX(AudioPlayer.Clip.Button, false);
                Upgrade();
            }
        }


        /// <summary>
        /// Both callbacks are stored on the new instance before it is returned.
        /// </summary>
        public static BasicSkillMenuManager Create(Action<int> CoinChange, Action<bool> buttonEnDiable)
        {
            Transform tran = ResourcesManager.Load<Transform>("Prefabs/SelectMenu/BasicSkillMenu");
            
            Transform tran_SkillMenu = Instantiate(tran) as Transform;
            
            BasicSkillMenuManager basicSkillMenu_SkillMenu = tran_SkillMenu.GetComponent<BasicSkillMenuManager>();
            
            basicSkillMenu_SkillMenu.CoinDisplayUpdate = CoinChange;
            basicSkillMenu_SkillMenu.ButtonEnDisable = buttonEnDiable;

            return basicSkillMenu_SkillMenu;
        }
    }
}
