/*
 * Shows the lose-screen popup. The shop, retry and lucky-draw buttons are forwarded to the
 * listener the caller passes to Create. The close button shrinks the inner panel and then invokes
 * the close callback. Since animating is never cleared here, Escape does not close this popup.
 */
using UnityEngine;
using KGui;

namespace PopUpMessage
{
	public class LosePopMessageManager : IngamePopMessageManager
	{
		public KUIButton btnShop;
		public KUIButton btnRetry;
		public KUIButton btnLuckyDraw;
		private KUIButton.Listener ExtraButtonHandle;
		
		protected override void WindowsDidAppear()
		{
			// Only the three extra buttons are registered here, and each goes to the caller's
			// listener rather than ButtonHandle.
			KUIButtonManager.AddButton(btnShop, ExtraButtonHandle);
			KUIButtonManager.AddButton(btnRetry, ExtraButtonHandle);
			KUIButtonManager.AddButton(btnLuckyDraw, ExtraButtonHandle);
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
		
		public static LosePopMessageManager Create(Camera camMain, KUIButton.Listener ExtraButtonHandle, OnWindowClose onWindowClose)
		{
			Transform prefab = ResourcesManager.Load<Transform>("Prefabs/GUI/GUIIngameLose");
			Transform transform = GameObject.Instantiate(prefab) as Transform; 
			LosePopMessageManager script = transform.GetComponent<LosePopMessageManager>();
			script.onWindowClose = onWindowClose;
			// These fields are set before Start runs on a later frame, so they are in place when
			// WindowsDidAppear registers the buttons.
			script.ExtraButtonHandle = ExtraButtonHandle;
			KGuiBase.InitUnder(camMain, transform);
			return script;
		}
	}
}
