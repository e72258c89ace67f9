/*
 * Base for a skill's upgrade menu: Start registers the upgrade button with KGui's manager so
 * presses reach the subclass's ButtonHandle, and ScaleAndMove is a coroutine that eases a
 * transform's scale and local position.
 */
using UnityEngine;
using System.Collections;

namespace SelectMenu
{
	public abstract class SkillMenuManager : MonoBehaviour {

		public UpgradeButton btnUpgrade;

		protected abstract int currLv { get; set; }
		protected abstract int nextLv { get; set; }

		protected System.Action<int> CoinDisplayUpdate;
		protected System.Action<bool> ButtonEnDisable;

		public abstract void UpdateIcon ();

		protected abstract void ButtonHandle(KGui.KUIButton button, KGui.KUIButton.Event thisEvent);
		protected abstract void Upgrade();

		/// <summary>
		/// Subclasses overriding Start must call this, or the upgrade button gets no events.
		/// </summary>
		protected virtual void Start () {
			KGui.KUIButtonManager.AddButton(btnUpgrade, ButtonHandle);
		}



		protected IEnumerator ScaleAndMove(Transform tran, Vector3 fromScale, Vector3 fromLocPos, Vector3 toScale, Vector3 toLocPos, System.Action callback = null) {
			const float SCALING_TIME = 0.2f;
			const float STEP_TIME = 0.02f;
			Vector3 scaleDiff = toScale - fromScale;
			Vector3 posDiff = toLocPos - fromLocPos;
			float time = 0;
			float timePercent = time / SCALING_TIME;
			float percent = timePercent;
			
			while (time < SCALING_TIME) {
				tran.localScale = fromScale + scaleDiff * percent;
				tran.localPosition = fromLocPos + posDiff * percent;
				
				yield return new WaitForSeconds(STEP_TIME);
				
				time += STEP_TIME;
				
				timePercent = time / SCALING_TIME;
				// Cubic ease-out over fixed 0.02 steps: at time 0.1 progress is 1 - 0.5³ = 0.875.
				percent = 1 - Mathf.Pow(1 - timePercent, 3);
			}
			
			// Snaps to the exact end values, since the last applied step stops just short of them.
			tran.localScale = toScale;
			tran.localPosition = toLocPos;
			
			if (callback != null)
				callback();
		}
	}
}
