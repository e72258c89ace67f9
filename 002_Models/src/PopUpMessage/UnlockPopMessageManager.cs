/*
 * Shows the popup for a newly unlocked skill. Create instantiates the prefab and stores the close
 * callback, camera and skill type, and the skill type setter swaps the icon material to match.
 * Once the window has appeared, the question button is registered as well. Closing shrinks the
 * window to zero scale in place and ends in WindowsDidDisappear, while the question button opens a
 * skill description popup on top.
 */
using System;
using KGui;
using SkillGroup;
using UnityEngine;

namespace PopUpMessage
{
    // popup model used when skill is unlock
    public class UnlockPopMessageManager : IngamePopMessageManager
    {
        // refer of skill icon
        public Renderer rendSkill;

        // icon for show introduction of skill
        public KUIButton btnQuestion;

        
        // record of main camera
        private Camera camMain;


        private Skill.Type _skillType;
        private Skill.Type skillType
        {
            get { return _skillType; }
            set
            {
                // Setting the type loads the matching shop icon, so rendSkill must already be
                // assigned from the prefab; a type not listed keeps the current material.
                _skillType = value;
                switch (value)
                {
                    case Skill.Type.Sticker:
                        rendSkill.material = ResourcesManager.Load<Material>("Materials/Shop/Skill/skill_sticker");
                        break;
                    case Skill.Type.MachineGun:
                        rendSkill.material = ResourcesManager.Load<Material>("Materials/Shop/Skill/skill_areaattack");
                        break;
                    case Skill.Type.FlashLight:
                        rendSkill.material = ResourcesManager.Load<Material>("Materials/Shop/Skill/skill_flashlight");
                        break;
                }
            }
        }


        #region            life cycle

        protected override void WindowsDidAppear()
        {
            base.WindowsDidAppear();

            KUIButtonManager.AddButton(btnQuestion, ButtonHandle);
        }
        #endregion


        #region            button handle

        protected override void ButtonHandle(KUIButton sender, KUIButton.Event eventReceive)
        {
            switch (eventReceive)
            {
                case KUIButton.Event.Released:

                    if (sender == btnClose)
                    {
                        AudioPlayer.PlaySFX(AudioPlayer.Clip.Button);
                        // All buttons are disabled so nothing can be pressed while the window
                        // shrinks to zero scale at its current position before WindowsDidDisappear
                        // runs.
                        KUIButtonManager.DisableAllButton();
                        StartCoroutine(
                            ScaleAndMove(tranPopup, tranPopup.localScale, tranPopup.localPosition, Vector3.zero,
                                         tranPopup.localPosition, WindowsDidDisappear));
                    }
                    else if (sender == btnQuestion)
                    {
                        AudioPlayer.PlaySFX(AudioPlayer.Clip.Button);
                        KUIButtonManager.DisableAllButton();

                        // The description popup opens on the main camera and is placed 0.5 units
                        // lower on z than this popup. When it closes, only the buttons under this
                        // popup's tran are re-enabled, not every button in the scene.
                        var manager = SkillDescPopMessageManager.Create(camMain, skillType, tranTmp =>
                                                                                            {
                                                                                                // enable the buttons of this popup
                                                                                                KUIButtonManager.EnableAllButtonUnder(tran);
                                                                                            });

                        Vector3 pos = transform.position;
                        pos.z -= 0.5f;
                        manager.transform.position = pos;
                    }

                    break;
            }
        }
        #endregion


        #region           Create

        public static UnlockPopMessageManager Create(Camera camMain, Skill.Type skillType,
                                                     OnWindowClose onWindowClose)
        {
            var prefab = ResourcesManager.Load<Transform>("Prefabs/GUI/GUIIngameUnlock");
            var transform = Instantiate(prefab) as Transform;
            var manager = transform.GetComponent<UnlockPopMessageManager>();
            // The callback and camera are stored alongside the type before InitUnder. Assigning
            // skillType runs its setter, which loads the icon material at this point.
            manager.onWindowClose = onWindowClose;
            manager.skillType = skillType;
            manager.camMain = camMain;

            KGuiBase.InitUnder(camMain, transform);

            return manager;
        }

        #endregion
    }
}
