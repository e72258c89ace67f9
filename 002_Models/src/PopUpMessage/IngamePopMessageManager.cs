/*
 * Base class for in-game popups that grow the inner tranPopup from zero instead of the root. tran
 * still points to the root, which is what the close callback receives.
 */
using UnityEngine;
using KGui;

namespace PopUpMessage
{
	public abstract class IngamePopMessageManager : PopupMessageManager
	{
		public Transform tranPopup;
		
		protected override void Start()
		{
			tran = transform;
			StartCoroutine(ScaleAndMove(tranPopup,
				Vector3.zero, tranPopup.localPosition,
                tranPopup.localScale, tranPopup.localPosition, 
				WindowsDidAppear
			));
		}
	}
}
