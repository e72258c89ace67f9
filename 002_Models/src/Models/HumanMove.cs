/*
 * Paces a human sideways across the screen while the game is Playing: a random countdown turns it
 * around, its viewport x moves in the facing direction within the screen margins, and stopped
 * child animations fall back to idle.
 */
using UnityEngine;
using System;

namespace Models
{
	public class HumanMove : HumanFeature
	{
		private float timer;

		private HumanMoveProperty property {
			get { return (HumanMoveProperty)base.property; }
		}

		void Start ()
		{
			
		}

		public override void Update ()
		{
			if (human.camMain == null || human.status != IngameManager.Status.Playing)
				return;
			
			// The timer starts at zero, so the first Playing frame already turns the human around.
			this.timer -= Time.deltaTime;
			
			if (this.timer <= 0) {
				this.timer += UnityEngine.Random.Range (this.property.timeLoopMin, this.property.timeLoopMax);
				Vector3 euAngle = transform.eulerAngles;
				// Half a turn, rounded to whole degrees: yaw 90 becomes 270, which the test below
				// reads as facing right.
				euAngle.y = Mathf.RoundToInt (euAngle.y + 180);
				transform.eulerAngles = euAngle;
			}
			
			Vector3 sourcePos = human.camMain.WorldToViewportPoint (transform.position);
			Vector3 targetPos = sourcePos;
			
			// Yaw between 100 and 300 degrees counts as facing right; the move is 0.06 of the
			// screen width per second before the Lerp below halves it.
			if (transform.eulerAngles.y > 100 && transform.eulerAngles.y < 300) {
				targetPos.x += 0.06f * Time.deltaTime;
			} else {
				targetPos.x -= 0.06f * Time.deltaTime;
			}
			
			targetPos = Vector3.Lerp (sourcePos, targetPos, 0.5f);
			// Only x is copied back, so viewport y and depth stay fixed.
			sourcePos.x = Mathf.Clamp (targetPos.x, 0.05f, 0.95f);
			
			transform.position = human.camMain.ViewportToWorldPoint (sourcePos);
			
			Animation[] animations = GetComponentsInChildren<Animation> (false);
			foreach (var anim in animations) {
				if (!anim.isPlaying && anim ["idle"] != null)
					anim.CrossFade ("idle");
			}
		}
		
		public override void Destroy ()
		{
			Animation animation = GetComponentInChildren <Animation>();
			animation.Stop();
			
			Destroy(this);
		}

	}
}
