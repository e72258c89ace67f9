/*
 * Shows the win popup. Create instantiates the prefab and stores the caller's extra-button handler
 * and both callbacks. When the window has appeared, the stage-select and lucky-draw buttons are
 * registered with that caller handler, and onWindowAppeared receives tran. This class itself
 * handles only the close button, shrinking the window to zero scale in place before
 * WindowsDidDisappear.
 */
using KGui;
using UnityEngine;

namespace PopUpMessage
{
    // popup model used when player win
    public class WinPopMessageManager : IngamePopMessageManager
    {
        // btn for back to stage select
        public KUIButton btnStageSelect;

        // btn for entry luck draw
        public KUIButton btnLuckDraw;

        // handler of button
        private KUIButton.Listener ExtraButtonHandle;

        public delegate void OnWindowAppeared(Transform tran);

        // on window appear handler
        private OnWindowAppeared onWindowAppeared;


        #region            life cycle

        protected override void WindowsDidAppear()
        {
            // add button handler to new button
            KUIButtonManager.AddButton(btnStageSelect, ExtraButtonHandle);
            KUIButtonManager.AddButton(btnLuckDraw, ExtraButtonHandle);
            // The appeared callback is optional; when it is null the call is skipped.
            if (onWindowAppeared != null)
            {
                onWindowAppeared(tran);
            }
        }
        #endregion


        #region            button handle

        protected override void ButtonHandle(KUIButton sender, KUIButton.Event eventReceive)
        {
            // Only the Released event of the close button is handled here; the two extra buttons
            // report to the caller's handler instead.
            if (sender == btnClose && eventReceive == KUIButton.Event.Released)
            {
                AudioPlayer.PlaySFX(AudioPlayer.Clip.Button);
                KUIButtonManager.DisableAllButton();
                StartCoroutine(ScaleAndMove(tranPopup, tranPopup.localScale, tranPopup.localPosition, Vector3.zero,
                                            tranPopup.localPosition, WindowsDidDisappear));
            }
        }
        #endregion


        #region            Create

        // create and init popup model of winning
        public static WinPopMessageManager Create(Camera camMain,
                                                  KUIButton.Listener ExtraButtonHandle,
                                                  OnWindowAppeared onWindowAppeared,
                                                  OnWindowClose onWindowClose)
        {
            var prefab = ResourcesManager.Load<Transform>("Prefabs/GUI/GUIIngameWin");
            var tranResult = Instantiate(prefab) as Transform;
            var result = tranResult.GetComponent<WinPopMessageManager>();
            result.onWindowAppeared = onWindowAppeared;
            result.onWindowClose = onWindowClose;
            // All fields are filled before InitUnder and before the window appears, so
            // WindowsDidAppear finds the handler and callback already set.
            result.ExtraButtonHandle = ExtraButtonHandle;

            KGuiBase.InitUnder(camMain, tranResult);

            return result;
        }

        #endregion
    }
}
