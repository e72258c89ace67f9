/*
 * Keeps a static registry of KUIButtons and each frame turns touches into button events by
 * raycasting from its camera against the GUI layer. A button hit by a touch gets MouseDown,
 * MouseUp or MouseHold according to the touch phase. Every registered button not hit this frame
 * gets MouseCancel. Static helpers change the status or visibility of all registered buttons at
 * once.
 */
using System.Collections.Generic;
using UnityEngine;

namespace KGui 
{
	[RequireComponent(typeof(Camera))]
	public class KUIButtonManager : MonoBehaviour
	{
		/// <summary>
		/// Static, so every manager instance shares it; it is created on the first AddButton, and
		/// each manager's Update walks the same list.
		/// </summary>
		private static List<KUIButton> listButtons;
		private Camera camMain;

        public static void AddAllSenceButtons(KUIButton.Listener d)
        {
            KUIButton[] arrayButton = Find.AllTypeOf<KUIButton>();
            foreach (KUIButton button in arrayButton)
            {
                KUIButtonManager.AddButton(button, d);
            }
        }
		
		/// <summary>
		/// Duplicates are ignored, and a newly added button is moved to the GUI layer so the
		/// raycast mask in ButtonHandle can hit it. The listener is set only when the button has
		/// none, so the first registration wins.
		/// </summary>
		public static void AddButton(KUIButton button, KUIButton.Listener d)
		{
			if (KUIButtonManager.listButtons == null)
			{
				KUIButtonManager.listButtons = new List<KUIButton>();
			}
            if (!listButtons.Exists(b => button == b))
			{
				KUIButtonManager.listButtons.Add(button);
                KUIButtonManager.listButtons.Find(b => button == b).gameObject.layer = LayerMask.NameToLayer("GUI");
			}
            if (button.getDelegate() == null)
            {
                button.setDelegate(d);
            }
		}
		
		/// <summary>
		/// Also clears the button's listener, but only if the registry exists.
		/// </summary>
		public static void RemoveButton(KUIButton button)
		{
			if (KUIButtonManager.listButtons != null)
			{
                button.setDelegate(null);
                KUIButtonManager.listButtons.Remove(button);
			}
		}
		
		/// <summary>
		/// Invisible buttons are skipped, since their currentStatus setter would ignore the change
		/// anyway.
		/// </summary>
		public static void DisableAllButton()
		{
			if (KUIButtonManager.listButtons != null)
			{
                listButtons.ForEach(button =>
                {
                    if (button.isVisible)
                    {
                        button.currentStatus = KUIButton.Status.Disabled;
                    }
                });
			}
		}
		
		/// <summary>
		/// With a null transform every registered visible button is enabled; otherwise all buttons
		/// at or below it, registered or not, are asked for Normal, which an invisible button
		/// ignores.
		/// </summary>
		public static void EnableAllButtonUnder(Transform tran)
		{
			if (tran == null)
			{
				KUIButtonManager.EnableAllButton();
			}
			else
			{
				foreach (KUIButton button in tran.GetComponentsInChildren<KUIButton>(true))
				{
                    button.currentStatus = KUIButton.Status.Normal;
				}
			}
		}

        public static void EnableAllButton()
        {
            if (KUIButtonManager.listButtons != null)
            {
                listButtons.ForEach(button =>
                {
                    if (button.isVisible)
                    {
                        button.currentStatus = KUIButton.Status.Normal;
                    }
                });
            }
        }

        public static void VisibleAllButton(bool visible)
        {
            if (KUIButtonManager.listButtons != null)
            {
                listButtons.ForEach(b => b.isVisible = visible);
            }
        }
		
		/// <summary>
		/// camMain is captured once here, and ButtonHandle uses it for every raycast.
		/// </summary>
		private void Start()
		{
			if (this.camera == null)
			{
				this.gameObject.AddComponent<Camera>();
			}
			this.camMain = camera;
		}

        private void Update()
        {
            ButtonHandle();
        }

        private void ButtonHandle()
        {
            if (KUIButtonManager.listButtons == null)
            {
                return;
            }

            // Works on a copy so that buttons can be struck off as touches hit them; every button
            // still in the copy after the loop is cancelled.
            List<KUIButton> list = new List<KUIButton>(KUIButtonManager.listButtons);

            Vector3 v3position = Vector3.zero;
            // Set for each touch: the other phases, such as Moved or Canceled, give Cancel, which
            // no case below handles.
            KUIButton.Event eventType = KUIButton.Event.Cancel;

            // Check touches
            Touch[] touches = Input.touches;
            // Several touches are handled in turn. With no touches at all, every highlighted
            // button is cancelled below. A touch in the Moved phase raycasts nothing, so a button
            // under a sliding finger stays in the copy and gets Cancel. Likewise, a touch released
            // off every button leaves the pressed button to be cancelled rather than released.
            foreach (Touch t in touches) 
            {
                v3position = t.position;

                switch (t.phase)
                {
                    case TouchPhase.Began:
                        eventType = KUIButton.Event.Pressed;
                        break;

                    case TouchPhase.Ended:
                        eventType = KUIButton.Event.Released;
                        break;

                    case TouchPhase.Stationary:
                        eventType = KUIButton.Event.Stay;
                        break;

                    default:
                        eventType = KUIButton.Event.Cancel;
                        break;
                }

                Ray ray = this.camMain.ScreenPointToRay(v3position);
                switch(eventType)
                {
                    case KUIButton.Event.Pressed:
                        RaycastHit hit;
                        // Only colliders on the GUI layer are tested, and a hit object without a
                        // KUIButton is skipped.
                        if (Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("GUI")))
                        {
                            KUIButton button = hit.transform.GetComponent<KUIButton>();
                            if (button != null)
                            {
                                button.MouseDown();
                                
                                list.Remove(button);
                            }
                        }
                        break;

                    case KUIButton.Event.Released:
                        if (Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("GUI")))
                        {
                            KUIButton button = hit.transform.GetComponent<KUIButton>();
                            if (button != null)
                            {
                                button.MouseUp();
                                list.Remove(button);
                            }
                        }
                        break;

                    case KUIButton.Event.Stay:
                        if (Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("GUI")))
                        {
                            KUIButton button = hit.transform.GetComponent<KUIButton>();
                            if (button != null)
                            {
                                button.MouseHold();
                                list.Remove(button);
                            }
                        }
                        break;
                }
            }

            // Cancel all button 
            list.ForEach(button => { button.MouseCancel(); });
            list = null; // Clear list
        }
	}
}
