/*
 * Shows the boss notice popup. Create instantiates the prefab and stores the UFO index and the
 * close callback before Start runs. The inherited pop-in then grows the inner panel. After that,
 * WindowsDidAppear registers the close button and swaps the boss renderer's material for the one
 * picked by the index. Closing shrinks the panel to zero, then the callback is invoked and the
 * popup is destroyed.
 */
using System;
using UnityEngine;
using KGui;

namespace PopUpMessage
{
	public class BossPopMessageManager : IngamePopMessageManager
	{
		public delegate void OnWindowAppeared(Transform tran);

		public Renderer bossRenderer;
		private int ufoIndex;
		
		protected override void WindowsDidAppear()
		{
			base.WindowsDidAppear();
			// The material is picked by index: for example, ufoIndex 2 loads
			// "Materials/EnemyNotice/notice_ufo_2".
			bossRenderer.material = ResourcesManager.Load<Material>(
				String.Format("Materials/EnemyNotice/notice_ufo_{0}", ufoIndex)
			);
		}
		
		protected override void ButtonHandle(KUIButton sender, KUIButton.Event eventReceive)
		{
			if(sender == btnClose && eventReceive == KUIButton.Event.Released) 
			{
				AudioPlayer.PlaySFX(AudioPlayer.Clip.Button);

				// Buttons are disabled so that no further press lands during the shrink animation.
				KUIButtonManager.DisableAllButton();
				
				StartCoroutine(ScaleAndMove(tranPopup,
                    tranPopup.localScale, tranPopup.localPosition, 
                    Vector3.zero, tranPopup.localPosition,
					WindowsDidDisappear
				));
			}
		}
		
		public static BossPopMessageManager Create(
			Camera camMain, int ufoIndex, OnWindowClose onWindowClose)
		{
			Transform prefab = ResourcesManager.Load<Transform>("Prefabs/GUI/GUIIngameBoss");
			Transform transform = GameObject.Instantiate(prefab) as Transform; 
			BossPopMessageManager script = transform.GetComponent<BossPopMessageManager>();
			script.ufoIndex = ufoIndex;
			script.onWindowClose = onWindowClose;
			KGuiBase.InitUnder(camMain, transform);
			return script;
		}
	}
}
