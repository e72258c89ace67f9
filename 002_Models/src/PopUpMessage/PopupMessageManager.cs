/*
 * Base class for popup windows. Start grows the target from zero scale to its prefab scale over
 * 0.2 s, then calls WindowsDidAppear, which registers the close button. Closing, through a
 * subclass handler or through Escape, shrinks the target back to zero. WindowsDidDisappear then
 * passes the root to onWindowClose and destroys the popup. Escape works only after a subclass
 * clears animating.
 */
using System.Collections;
using UnityEngine;
using KGui;

namespace PopUpMessage
{
	public abstract class PopupMessageManager : MonoBehaviour
	{
		public delegate void OnWindowClose(Transform tran);

		public KUIButton btnClose;
		
		protected Transform tran;
		/// <summary>
		/// Defaults to a no-op so that WindowsDidDisappear can call it without a null check when no
		/// callback was given.
		/// </summary>
		protected OnWindowClose onWindowClose = tran => {};
		/// <summary>
		/// While true, Escape is ignored. It starts true so that the pop-in cannot be interrupted.
		/// </summary>
		protected bool animating = true;
		
		protected abstract void ButtonHandle(KUIButton sender, KUIButton.Event eventReceive);
		
		protected virtual void Start()
		{
			tran = transform;
			StartCoroutine(ScaleAndMove(tran,
				Vector3.zero, tran.localPosition,
				tran.localScale, tran.localPosition, 
				WindowsDidAppear
				));
		}
		
		protected void Update()
		{
			if(Input.GetKeyDown(KeyCode.Escape) && animating == false) 
			{
				// Setting this first makes repeated Escape presses start no second, overlapping
				// shrink.
				animating = true;
				StartCoroutine(ScaleAndMove(tran,
				                            tran.localScale, tran.localPosition, 
				                            Vector3.zero, tran.localPosition,
				                            WindowsDidDisappear
				               ));
			}
		}
		
		protected virtual void WindowsDidAppear()
		{
			KUIButtonManager.AddButton(btnClose, ButtonHandle);
		}
		
		protected virtual void WindowsDidDisappear()
		{
			// The callback runs before Destroy, and Unity only removes the object at the end of
			// the frame.
			onWindowClose(tran);
			Destroy(gameObject);
		}
		
		/// <summary>
		/// Eases with a cubic ease-out, percent = 1 - (1 - t)^3, in steps of 1/60 s; for example, t
		/// = 0.5 gives 0.875. The first frame uses percent 0. WaitForSeconds runs in scaled time,
		/// so the pace follows Time.timeScale.
		/// </summary>
		protected IEnumerator ScaleAndMove(Transform tran,
		                                   Vector3 fromScale, Vector3 fromLocPos, 
                                           Vector3 toScale, Vector3 toLocPos, 
                                           System.Action callback)
		{
			Vector3 scaleDiff = toScale - fromScale;
			Vector3 posDiff = toLocPos - fromLocPos;
			float time = 0;
			float timePercent = time / 0.2f;
			float percent = timePercent;
			while(time < 0.2f)
			{
				tran.localScale = fromScale + scaleDiff * percent;
				tran.localPosition = fromLocPos + posDiff * percent;
				yield return new WaitForSeconds(1 / 60.0f);
				time += 1 / 60.0f;
				timePercent = time / 0.2f;
				percent = 1 - Mathf.Pow(1 - timePercent, 3);
			}
			// The loop ends before percent reaches 1, so the target values are applied exactly
			// here before the callback.
			tran.localScale = toScale;
			tran.localPosition = toLocPos;
			if(callback != null)
			{
				callback();
			}
		}
	}
}
