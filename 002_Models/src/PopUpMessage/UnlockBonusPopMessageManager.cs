/*
 * Shows the unlocked bonus amount as "+" text once the panel has popped in; for example, 50 shows
 * "+50". The close button shrinks the panel, then invokes the callback and destroys the popup.
 */
using UnityEngine;
using KGui;

namespace PopUpMessage
{
	public class UnlockBonusPopMessageManager : IngamePopMessageManager
	{
	    public TextMesh textMesh;
		private int amount;

		protected override void WindowsDidAppear()
		{
			base.WindowsDidAppear();
			textMesh.text = "+" + amount;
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
		
		public static UnlockBonusPopMessageManager Create(Camera camMain, int amount, OnWindowClose onWindowClose)
		{
			Transform prefab = ResourcesManager.Load<Transform>("Prefabs/GUI/GUIIngameUnlockBonus");
			Transform transform = GameObject.Instantiate(prefab) as Transform; 
			UnlockBonusPopMessageManager script = transform.GetComponent<UnlockBonusPopMessageManager>();
			script.onWindowClose = onWindowClose;
			// This is set before Start runs, so WindowsDidAppear shows the right amount.
			script.amount = amount;
			KGuiBase.InitUnder(camMain, transform);
			return script;
		}
	}
}
