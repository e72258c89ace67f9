/*
 * Runs the lucky-draw popup. The player picks one of the box buttons, a random multiplier is
 * drawn, and the extra coins are added right away. A result popup then shows the multiplier, and
 * closing that result also shrinks and closes this popup. Button presses are routed through a
 * dictionary that maps each button to an action.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using KGui;

namespace PopUpMessage
{
	public class LuckyDrawPopManager : IngamePopMessageManager
	{
		public delegate void OnWindowAppeared(Transform tran);
		
		public KUIButton[] btnBoxes;
		private int originalCoin;
		private Camera camMain;
		private Dictionary<KUIButton, Action> buttonHandlers = new Dictionary<KUIButton, Action>();
		
		/// <summary>
		/// Only the box buttons are registered, and each is mapped to BoxHandle.
		/// </summary>
		protected override void WindowsDidAppear()
		{
			foreach(KUIButton btnBox in btnBoxes)
			{
				KUIButtonManager.AddButton(btnBox, ButtonHandle);
				buttonHandlers[btnBox] = BoxHandle;
			}
		}
		
		protected override void ButtonHandle(KUIButton sender, KUIButton.Event eventReceive)
		{
			switch(eventReceive) 
			{
			case KUIButton.Event.Released: 
				// A released button with no entry in buttonHandlers is ignored.
				if(buttonHandlers.ContainsKey(sender))
				{
					buttonHandlers[sender]();
				}
				break;
			}
		}

		private void CloseHandle()
		{
			KUIButtonManager.DisableAllButton();
			
			StartCoroutine(ScaleAndMove(tranPopup,
			                            tranPopup.localScale, tranPopup.localPosition, 
			                            Vector3.zero, tranPopup.localPosition,
			                            WindowsDidDisappear
			               ));
		}

		private void BoxHandle()
		{
			KUIButtonManager.DisableAllButton();

			// The table has 20 equally likely entries: 1.5 has odds 6/20, 2 has 8/20, 3 has 4/20,
			// and 4 and 5 have 1/20 each. The integer Random.Range excludes its upper bound, so
			// the index runs from 0 to 19.
			float[] multiples = new float[] {1.5f, 1.5f, 1.5f, 1.5f, 1.5f, 1.5f,
				                             2f, 2f, 2f, 2f, 2f, 2f, 2f, 2f,
				                             3f, 3f, 3f, 3f,
				                             4f, 5f};
			float multiple = multiples[UnityEngine.Random.Range(0, multiples.Length)];
			
			// Only the excess over the original amount is added, rounded up. For example, 25 coins
			// at x1.5 gives CeilToInt(12.5) = 13.
			int extraCoin = Mathf.CeilToInt(originalCoin * (multiple - 1));
			CoinManager.Add(extraCoin);
			
			// Closing the result popup triggers CloseHandle, so the two windows shrink one after
			// the other.
			LuckyDrawResultPopManager script = LuckyDrawResultPopManager.Create(camMain, multiple, tran => {
				CloseHandle();
			});
			// Every object in the result popup is copied onto this popup's layer, so the result
			// renders on the same layer.
			Transform[] trans = script.transform.GetComponentsInChildren<Transform>();
			foreach(Transform transform in trans)
			{
				transform.gameObject.layer = gameObject.layer;
			}
		}
		
		public static LuckyDrawPopManager Create(Camera camMain, int originalCoin, OnWindowClose onWindowClose)
		{
			Transform prefab = ResourcesManager.Load<Transform>("Prefabs/GUI/LuckyDrawPopupMessage");
			Transform transform = GameObject.Instantiate(prefab) as Transform; 
			LuckyDrawPopManager script = transform.GetComponent<LuckyDrawPopManager>();
			script.onWindowClose = onWindowClose;
			script.originalCoin = originalCoin;
			script.camMain = camMain;
			KGuiBase.InitUnder(camMain, transform);
			return script;
		}
	}
}
