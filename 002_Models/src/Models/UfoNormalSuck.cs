/*
 * Chases the beam target horizontally at a fixed speed while the UFO is Playing, and asks the
 * receiver for a target with Find while it has none.
 */
using UnityEngine;

namespace Models
{
	public class UfoNormalSuck : UfoSuck
	{
		private UfoNormalSuckProperty property {
			get { return (UfoNormalSuckProperty)base.property; }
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
			
			Vector3 srcPos = ufo.camMain.WorldToViewportPoint (transform.position);
			Vector3 targetPos = ufo.camMain.WorldToViewportPoint (target.transform.position);
			
			Vector3 newPos = srcPos;
			// Steps toward the target at ufo.speed per second in viewport units; the Lerp then
			// keeps 0.4 of the step.
			newPos.x += (newPos.x > targetPos.x ? -1 : 1) * ufo.speed * Time.deltaTime;
			
			// E.g. speed 0.5 and deltaTime 0.02 give a 0.01 step, of which 0.004 is applied.
			newPos = Vector3.Lerp (srcPos, newPos, 0.4f);
			
			srcPos.x = newPos.x;
			// Clamping to 0..1 keeps the UFO inside the screen width.
			srcPos.x = Mathf.Clamp (srcPos.x, 0f, 1f);
			
			transform.position = ufo.camMain.ViewportToWorldPoint (srcPos);
		}
	}
}
