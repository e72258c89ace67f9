/*
 * Shows one active skill's upgrade panel: the current-level and next-level texts, the skill icon
 * with its lock mark, the upgrade button with its price, and a question button for a description
 * popup. The level properties ignore the value assigned and rebuild their text from the panel's
 * own SkillManager, so assigning any number just refreshes the view. UpdateIcon refreshes
 * everything and runs again after an upgrade animation or when the description closes. Coin
 * display and the enabling of buttons go back to the caller through the delegates passed to
 * Create.
 */
using System;
using System.Collections.Generic;
using KGui;
using PopUpMessage;
using SkillGroup;
using UnityEngine;


namespace SelectMenu
{
    public class ActiveSkillMenuManager : SkillMenuManager
    {
        // desc of each staet ment of custom message
        #region Desc

        private struct Desc
        {
            // status
            public const string NOW = @"NOW";
            public const string NEXT = @"NEXT";


            // each skill
            public const string MACHINE_GUN = "{0}\nLV: {1}\nPW: {2}/s\nACTIVE: {3}s\nCD: {4}s";

            public const string STICKER = "{0}\nLV: {1}\nTARGET: {2}\nACTIVE: {3}s\nCD: {4}s";

            public const string FLASH_LIGHT = "{0}\nLV: {1}\nPW: {2}\nPREPARE: {3}s\nCD: {4}s";
        }
        #endregion


        // button of question mark
        public KUIButton btnQuestion;

        // text of next and current lv's desc
        public TextMesh textCurr;
        public TextMesh textNext;

        // icon and lock of skill
        public Transform tranSkillIcon;
        public Transform tranSkillLock;

        // camera to handle popup message mode
        private Camera camMain;

        // type of for this panel
        private Skill.Type skillType;

        // refer of skill mgr
        private SkillManager skillManager;


        // estabilished dictionary of button handler
        private Dictionary<KUIButton, Action> dictButtonAction;

        // refer of defined sub lv
        protected override int currLv
        {
            get
            {
                // Level 0 means the skill is still locked.
                return skillManager.CurrentLevelOf(skillType);
            }
            set
            {
                // The assigned value is never read; the getter's level decides the text, so a
                // locked skill leaves textCurr empty and shows the lock.
                string str = string.Empty;
                // if is more than zero then obtain power
                if (currLv > 0)
                {
                    var power = skillManager.CurrentPowerOf(skillType);
                    switch (skillType)
                    {
                        case Skill.Type.MachineGun:
                            str = Desc.MACHINE_GUN;
                            break;
                        case Skill.Type.Sticker:
                            str = Desc.STICKER;
                            break;
                        case Skill.Type.FlashLight:
                            str = Desc.FLASH_LIGHT;
                            break;
                    }
                    // A type outside the three cases leaves str empty, and formatting an empty
                    // string gives empty text.
                    str = string.Format(str, Desc.NOW,
                                        power.level, power.power, power.maintainTime, power.coolDownTime);

                    // hiden lock mark
                    tranSkillLock.renderer.enabled = false;
                }
                    // otherwise show lock mark
                else
                {
                    tranSkillLock.renderer.enabled = true;
                }

                // set command
                textCurr.text = str;
            }
        }

        // refer of defined sub lv
        protected override int nextLv
        {
            get
            {
                return skillManager.NextLevelOf(skillType);
            }
            set
            {
                string str = string.Empty;

                // Unlike the current-level text, this setter has no locked or top-level branch and
                // always reads NextPowerOf; both callers set it only after checking that a next
                // level exists.
                var power = skillManager.NextPowerOf(skillType);
                switch (skillType)
                {
                    case Skill.Type.MachineGun:
                        str = Desc.MACHINE_GUN;
                        break;
                    case Skill.Type.Sticker:
                        str = Desc.STICKER;
                        break;
                    case Skill.Type.FlashLight:
                        str = Desc.FLASH_LIGHT;
                        break;
                }

                str = string.Format(str, Desc.NEXT,
                                    power.level, power.power, power.maintainTime, power.coolDownTime);

                textNext.text = str;
            }
        }

        // update all icons
        public override void UpdateIcon()
        {
            currLv = skillManager.CurrentLevelOf(skillType);
            int n = skillManager.NextLevelOf(skillType);

            // no next lv -> hide message and button
            if (n == -1)
            {
                btnUpgrade.isVisible = false;
                textNext.transform.parent.gameObject.SetActive(false);
            }
                // next lv validated -> update price and available 
            else
            {
                nextLv = n;

                var power = skillManager.NextPowerOf(skillType);
                btnUpgrade.coin = power.price;

                // not enough coin or skill still locked -> disable upgrade
                if (power.price > CoinManager.Current() || currLv == 0)
                {
                    btnUpgrade.currentStatus = KUIButton.Status.Disabled;
                }
                else
                {
                    btnUpgrade.currentStatus = KUIButton.Status.Normal;
                }
            }

            // update view of coin
            CoinDisplayUpdate(CoinManager.Current());
        }

        // describ particular behavior when new scene is entered
        protected override void Start()
        {
            base.Start();

            // ButtonRelease looks up the pressed button in this dictionary, so only btnUpgrade and
            // btnQuestion run an action.
            KUIButtonManager.AddButton(btnQuestion, ButtonHandle);

            // estabilish dictionary with behavior
            dictButtonAction = new Dictionary<KUIButton, Action>()
                               {
                                   {btnUpgrade, Upgrade},
                                   {btnQuestion, ShowQuestionDialog}
                               };
        }


        #region            buttonHandle

        // callback of upgrade event
        protected override void Upgrade()
        {
            var nextPower = skillManager.NextPowerOf(skillType);

            // if have coin coin can spend
            if (nextPower.price <= CoinManager.Current())
            {
                // freeze button to avoid spam
                ButtonEnDisable(false);

                // update current num and coin
                CoinDisplayUpdate(CoinManager.Reduce(nextPower.price));             

                // perform upgrade
                skillManager.Upgrade(skillType);
                // The already formatted next text becomes the current text. It then slides from
                // textNext's position, converted into textCurr's parent space, back to textCurr's
                // own position at unchanged scale.
                textCurr.text = textNext.text;

                StartCoroutine(
                    ScaleAndMove(textCurr.transform, textCurr.transform.localScale,
                                 textCurr.transform.parent.InverseTransformPoint(textNext.transform.position),
                                 textCurr.transform.localScale, textCurr.transform.localPosition,
                                 () =>
                                 {
                                     ButtonEnDisable(true);
                                     UpdateIcon();
                                 }));

                if (skillManager.NextLevelOf(skillType) != -1)
                {
                    // Any value re-renders the next text, now for the level after the new one, and
                    // the text then grows from zero scale in place.
                    nextLv = 0;

                    StartCoroutine(
                        ScaleAndMove(textNext.transform, Vector3.zero, textNext.transform.localPosition,
                                     textNext.transform.localScale, textNext.transform.localPosition));
                }

                // perform tracking
                SolroLor.ActiveSkillUpgrade(skillType, skillManager.CurrentLevelOf(skillType));
            }
        }


        protected override void ButtonHandle(KUIButton button, KUIButton.Event thisEvent)
        {
            switch (thisEvent)
            {
                case KUIButton.Event.Released:
                    ButtonRelease(button);
                    break;
            }
        }

        // behavior process when button is released
        void ButtonRelease(KUIButton button)
        {
            // invoke assoc handler
            if (dictButtonAction.ContainsKey(button))
            {
                AudioPlayer.PlaySFX(AudioPlayer.Clip.Button);
                dictButtonAction[button]();
            }
        }
        
        // callback when player want to view desc. of skill
        private void ShowQuestionDialog()
        {
            KUIButtonManager.DisableAllButton();

            // The description popup opens on the main camera and is placed 0.5 units lower on z
            // than this panel. On close, buttons are re-enabled through the caller's delegate and
            // the panel is refreshed by UpdateIcon.
            var manager = SkillDescPopMessageManager.Create(camMain, skillType, tran =>
                                                                              {
                                                                                  // enable buttons again and refresh view
                                                                                  ButtonEnDisable(true);
                                                                                  UpdateIcon();
                                                                              });

            Vector3 pos = transform.position;
            pos.z -= 0.5f;
            manager.transform.position = pos;
        }
        #endregion


        #region                Create

        // create and init group instance
        public static ActiveSkillMenuManager Create(Camera camMain, Skill.Type type, Action<int> CoinChange,
                                                    Action<bool> buttonEnDiable)
        {
            var prefab = ResourcesManager.Load<Transform>("Prefabs/SelectMenu/ActiveSkillMenu");
            var transform = Instantiate(prefab) as Transform;
            var sg = transform.GetComponent<ActiveSkillMenuManager>();

            sg.skillType = type;
            sg.CoinDisplayUpdate = CoinChange;
            sg.ButtonEnDisable = buttonEnDiable;

            // Each panel builds its own SkillManager, which both level properties and Upgrade
            // read.
            sg.skillManager = new SkillManager();
            sg.camMain = camMain;

            // The icon material is chosen by type here; a type not listed keeps the prefab's
            // material.
            switch (sg.skillType)
            {
                case Skill.Type.Sticker:
                    sg.tranSkillIcon.renderer.material =
                        ResourcesManager.Load<Material>("Materials/Shop/Skill/skill_sticker");
                    break;
                case Skill.Type.MachineGun:
                    sg.tranSkillIcon.renderer.material =
                        ResourcesManager.Load<Material>("Materials/Shop/Skill/skill_areaattack");
                    break;
                case Skill.Type.FlashLight:
                    sg.tranSkillIcon.renderer.material =
                        ResourcesManager.Load<Material>("Materials/Shop/Skill/skill_flashlight");
                    break;
            }

            return sg;
        }
        #endregion
    }
}
