/*
 * Lifts a human 5% of the screen height while a UFO beam holds it and drops it when removed: Init
 * fixes the raised point from the current position, Update eases toward it each frame, and Destroy
 * moves the human 5% below that point.
 */
using UnityEngine;

namespace Models
{
	public class HumanSuck : HumanFeature
	{
		private Vector3 upPosition;

		public void Init (Human human, ActionEndListener listener) {
			Init(human, listener, null);
		}
		
		override public void Init (Human human, ActionEndListener listener, Property prop) {
			base.Init(human, listener, prop);
			Vector3 upViewport = human.camMain.WorldToViewportPoint(transform.position);
			upViewport.y += 0.05f;	// up 5% screen
			upPosition = human.camMain.ViewportToWorldPoint(upViewport);
		}

		public override void Update () {
			if (human.camMain == null || human.status != IngameManager.Status.Playing)
				return;

			Animation animation = GetComponentInChildren<Animation>();
			if (!animation.isPlaying && animation.GetClip("idle") != null)
				animation.CrossFade("idle");
			// Halves the remaining gap each frame, e.g. 0.4 units left becomes 0.2, then 0.1.
			transform.position = Vector3.Lerp(transform.position, upPosition, 0.5f);
		}

		public override void Destroy()
		{
			Animation animation = GetComponentInChildren<Animation>();
			animation.Stop();
			
			Vector3 targetPos = human.camMain.WorldToViewportPoint(upPosition);
			targetPos.y -= 0.05f;
			transform.position = human.camMain.ViewportToWorldPoint(targetPos);
			
			Destroy(this);
		}
	}
}
