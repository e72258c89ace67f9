/*
 * Shows an exit confirmation popup. The OK button quits the application, while the close button or
 * Escape shrinks and destroys the popup. Both buttons are registered only after the pop-in
 * finishes, and ButtonHandle tells them apart by sender.
 */
using UnityEngine;
using KGui;

namespace PopUpMessage
{
	public class ExitPopMessageManager : PopupMessageManager
	{
		public KUIButton btnOk;
		public TextMesh textMesh;
		
		protected override void Start()
		{
			base.Start();
			textMesh.text = string.Empty;
		}
		
		protected override void WindowsDidAppear() 
		{
			base.WindowsDidAppear();
			// OK is routed to the same handler as close, so ButtonHandle has to check which button
			// sent the event.
			KUIButtonManager.AddButton(btnOk, ButtonHandle);
			textMesh.text = "Exit?";
			// Clearing this enables closing with Escape through the base Update.
			animating = false;
		}
		
		protected override void ButtonHandle(KUIButton sender, KUIButton.Event eventReceive)
		{
			if(sender == btnClose && eventReceive == KUIButton.Event.Released) 
			{
				AudioPlayer.PlaySFX(AudioPlayer.Clip.Button);

				KUIButtonManager.DisableAllButton();
				
				StartCoroutine(ScaleAndMove(tran,
				      tran.localScale, tran.localPosition, 
                      Vector3.zero, tran.localPosition,
					  WindowsDidDisappear
				));
			} else if(sender == btnOk && eventReceive == KUIButton.Event.Released) 
			{
				AudioPlayer.PlaySFX(AudioPlayer.Clip.Button);
				// Application.Quit has no effect when running inside the Unity editor.
				Application.Quit();
			}
		}
		
		public static ExitPopMessageManager Create(Camera camMain, OnWindowClose onWindowClose)
		{
			Transform prefab = ResourcesManager.Load<Transform>("Prefabs/PopupMessage/ExitPopupMessage");
			Transform transform = GameObject.Instantiate(prefab) as Transform; 
			ExitPopMessageManager script = transform.GetComponent<ExitPopMessageManager>();
			script.onWindowClose = onWindowClose;
			KGuiBase.InitUnder(camMain, transform);
			return script;
		}
	}
}
