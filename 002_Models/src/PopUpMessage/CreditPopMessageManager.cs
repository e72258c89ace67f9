/*
 * Shows the credits in a popup that scales the whole object in and out. Create reads the text from
 * the "Data/Credit" text asset, but the text only appears once the pop-in has finished. Clearing
 * animating at that point lets Escape close the popup as well as the close button.
 */
using UnityEngine;
using KGui;

namespace PopUpMessage
{
	public class CreditPopMessageManager : PopupMessageManager
	{
		public TextMesh textMesh;
		private string creditString = string.Empty;
		
		protected override void Start()
		{
			base.Start();
			// The text stays empty while the window grows, so the text does not show until the
			// window is full size.
			textMesh.text = string.Empty;
		}
		
		protected override void WindowsDidAppear() 
		{
			base.WindowsDidAppear();
			textMesh.text = creditString;
			// Clearing this enables the base Escape handling in Update.
			animating = false;
		}
		
		protected override void ButtonHandle(KUIButton sender, KUIButton.Event eventReceive)
		{
			if(sender == btnClose && eventReceive == KUIButton.Event.Released) 
			{
				AudioPlayer.PlaySFX(AudioPlayer.Clip.Button);

				// Disabling the buttons stops further presses while the window shrinks.
				KUIButtonManager.DisableAllButton();
				
				StartCoroutine(ScaleAndMove(tran,
				      tran.localScale, tran.localPosition, 
                      Vector3.zero, tran.localPosition,
					  WindowsDidDisappear
				));
			}
		}
		
		public static CreditPopMessageManager Create(Camera camMain, OnWindowClose onWindowClose)
		{
			Transform prefab = ResourcesManager.Load<Transform>("Prefabs/PopupMessage/CreditPopupMessage");
			Transform transform = GameObject.Instantiate(prefab) as Transform; 
			CreditPopMessageManager script = transform.GetComponent<CreditPopMessageManager>();
			TextAsset txt = ResourcesManager.Load<TextAsset>("Data/Credit");
			script.creditString = txt.text;
			script.onWindowClose = onWindowClose;
			KGuiBase.InitUnder(camMain, transform);
			return script;
		}
	}
}
