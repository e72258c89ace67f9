using UnityEngine;

namespace Models
{
	public class UfoMove : UfoFeature
	{
		private const float max = 1; // top
		private const float min = 0.11f; // bot

		private UfoMoveProperty property {
			get { return (UfoMoveProperty)base.property; }
		}

		public override void Update()
		{
			if (ufo.camMain == null || ufo.status != IngameManager.Status.Playing)
				return;

			Vector3 pos = ufo.camMain.WorldToViewportPoint(transform.position);
			// Falls the full max - min of the screen height in 1 / timeToEnd seconds, then stops at
			// the bottom clamp.
			pos.y -= (max - min) * property.timeToEnd * Time.deltaTime;
			pos.y = Mathf.Clamp(pos.y, min, max);
			transform.position = ufo.camMain.ViewportToWorldPoint(pos);

		}

		public override void Destroy()
		{
			Destroy(this);
		}
	}
}
