/*
 * Shows the pause popup. The shop and sound buttons are forwarded to the listener the caller
 * passes to Create. The close button shrinks the panel and then invokes the close callback. On
 * appearing, the sound button's display state is set to match whether background music is on.
 */
using UnityEngine;
using KGui;

namespace PopUpMessage 
{
    public class PausePopMessageManager : IngamePopMessageManager
    {
		public KUIButton btnSound;
		public KUIButton btnShop;
		private KUIButton.Listener ExtraButtonHandle;
		
		protected override void WindowsDidAppear()
		{
			base.WindowsDidAppear();
			KUIButtonManager.AddButton(btnShop, ExtraButtonHandle);
			KUIButtonManager.AddButton(btnSound, ExtraButtonHandle);
			// Situation 0 is shown when background music is on, and situation 1 when it is off.
			// This is set after registration so the button reflects the current setting each time
			// the popup opens.
			if (AudioPlayer.GetBGMSwitch()) {
				btnSound.currentSituation = 0;
			} else {
				btnSound.currentSituation = 1;
			}
		}
		
		protected override void ButtonHandle(KUIButton sender, KUIButton.Event eventReceive)
		{
			if(sender == btnClose && eventReceive == KUIButton.Event.Released) 
			{
				AudioPlayer.PlaySFX(AudioPlayer.Clip.Button);

				KUIButtonManager.DisableAllButton();
				
				StartCoroutine(ScaleAndMove(tranPopup,
				                            tranPopup.localScale, tranPopup.localPosition, 
				                            Vector3.zero, tranPopup.localPosition,
				                            WindowsDidDisappear
				               ));
			}
		}
		
		public static PausePopMessageManager Create(Camera camMain, KUIButton.Listener ExtraButtonHandle, OnWindowClose onWindowClose)
		{
			Transform prefab = ResourcesManager.Load<Transform>("Prefabs/GUI/GUIIngamePause");
			Transform transform = GameObject.Instantiate(prefab) as Transform; 
			PausePopMessageManager script = transform.GetComponent<PausePopMessageManager>();
			script.onWindowClose = onWindowClose;
			// These fields are set before Start runs, so WindowsDidAppear registers the buttons
			// with the caller's listener.
			script.ExtraButtonHandle = ExtraButtonHandle;
			KGuiBase.InitUnder(camMain, transform);
			return script;
		}
    }
}
