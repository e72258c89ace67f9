using System;
using UnityEngine;

namespace KGui 
{
	/// <summary>
	/// Named slide of its transform: setting move to true slides the transform by offset (in local
	/// units, from where it stands) over time seconds, easing out, then calls
	/// AnimationEndCallback. move reads true while the slide runs and false once it has ended.
	/// </summary>
	public class KGuiAnimationMove : MonoBehaviour
	{
		public string animationName;
		public Vector3 offset = Vector3.zero;
		public float time = 0.2f;

		public Action<KGuiAnimationMove> AnimationEndCallback;

		private bool moving = false;
		private float elapsed = 0f;
		private Vector3 fromLocalPosition;

		public bool move
		{
			get
			{
				return this.moving;
			}
			set
			{
				// A slide already running is not restarted, so it never overshoots its end.
				if (value && !this.moving)
				{
					this.elapsed = 0f;
					this.fromLocalPosition = base.transform.localPosition;
				}
				this.moving = value;
			}
		}

		private void Update()
		{
			if (!this.moving)
			{
				return;
			}
			this.elapsed += Time.deltaTime;
			float percent = 1f;
			if (this.time > 0f)
			{
				percent = Mathf.Clamp01(this.elapsed / this.time);
			}
			percent = 1f - Mathf.Pow(1f - percent, 3f);
			base.transform.localPosition = this.fromLocalPosition + this.offset * percent;
			if (this.elapsed >= this.time)
			{
				this.moving = false;
				if (this.AnimationEndCallback != null)
				{
					this.AnimationEndCallback(this);
				}
			}
		}
	}
}
