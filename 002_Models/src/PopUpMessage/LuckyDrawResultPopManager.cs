/*
 * Shows the drawn lucky-draw multiplier as text once the panel has popped in; for example, 1.5
 * shows "x1.5" and 2 shows "x2". The close button shrinks the panel, then invokes the callback and
 * destroys the popup.
 */
using UnityEngine;
using KGui;

namespace PopUpMessage
{
	public class LuckyDrawResultPopManager : IngamePopMessageManager
	{
	    public TextMesh textMesh;
		private float mutiple;

		protected override void WindowsDidAppear()
		{
			base.WindowsDidAppear();
			textMesh.text = "x" + mutiple;
		}
		
		protected override void ButtonHandle(KUIButton sender, KUIButton.Event eventReceive)
		{
			if(sender == btnClose && eventReceive == KUIButton.Event.Released) 
			{
				AudioPlayer.PlaySFX(AudioPlayer.Clip.Button);

				// Disabling the buttons stops further presses while the panel shrinks.
				KUIButtonManager.DisableAllButton();
				
				StartCoroutine(ScaleAndMove(tranPopup,
				      tranPopup.localScale, tranPopup.localPosition, 
                      Vector3.zero, tranPopup.localPosition,
					  WindowsDidDisappear
				));
			}
		}
		
		public static LuckyDrawResultPopManager Create(Camera camMain, float multiple, OnWindowClose onWindowClose)
		{
			Transform prefab = ResourcesManager.Load<Transform>("Prefabs/GUI/LuckyDrawResultPopupMessage");
			Transform transform = GameObject.Instantiate(prefab) as Transform; 
			LuckyDrawResultPopManager script = transform.GetComponent<LuckyDrawResultPopManager>();
			script.onWindowClose = onWindowClose;
			script.mutiple = multiple;
			KGuiBase.InitUnder(camMain, transform);
			return script;
		}
	}
}
