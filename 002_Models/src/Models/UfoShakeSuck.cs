/*
 * Drifts the UFO toward its beam target in proportion to the gap, and on each accepted hit knocks
 * it sideways to a random side.
 */
using UnityEngine;

namespace Models 
{
	public class UfoShakeSuck : UfoSuck
	{
		private UfoShakeSuckProperty property {
			get { return (UfoShakeSuckProperty)base.property; }
		}

		public override void Update ()
		{
			if (tranLight == null || ufo.status != IngameManager.Status.Playing) 
				return;

			if (target == null) {
				foreach (var r in tranLight.GetComponentsInChildren<Renderer>()) {
					r.enabled = false;
				}
				property.receiver(this, target, SuckStatus.Find);
				return;
			}

			Vector3 src = ufo.camMain.WorldToViewportPoint (transform.position);

			Vector3 targetPos = ufo.camMain.WorldToViewportPoint (target.transform.position);

			// Closes a deltaTime share of the gap: a 0.3 gap at deltaTime 0.02 moves 0.006.
			src.x = Vector3.Lerp(src, targetPos, 1 * Time.deltaTime).x;
			
			src.x = Mathf.Clamp(src.x, 0f, 1f);

			transform.position = ufo.camMain.ViewportToWorldPoint(src);
		}

		public override bool BeingHit(bool hit) {
			bool b = base.BeingHit(hit) && hit;
			
			if (b) {
				Vector3 pos = transform.position;
				// Random.Range(0, 2) yields 0 or 1, mapped to -1 or +1, so the jump is 1.5 world
				// units left or right.
				pos.x += (Random.Range (0, 2) * 2 - 1) * 1.5f;
				transform.position = pos;
			}
			
			return b;
		}
	}
}
