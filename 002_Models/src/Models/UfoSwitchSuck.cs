/*
 * Beam that closes half the gap to its target each frame and, when hit while Playing, retargets to
 * a random human among the farther half.
 */
using UnityEngine;
using System;

namespace Models {
	public class UfoSwitchSuck : UfoSuck
	{
		private UfoSwitchSuckProperty property {
			get { return (UfoSwitchSuckProperty)base.property; }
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

			// Half the gap per frame, e.g. 0.4 becomes 0.2, regardless of deltaTime.
			src.x = Vector3.Lerp(src, targetPos, 0.5f).x;
			
			src.x = Mathf.Clamp(src.x, 0f, 1f);

			transform.position = ufo.camMain.ViewportToWorldPoint(src);
		}

		public override bool BeingHit(bool hit) {
			bool b = base.BeingHit(hit) && hit;
			
			if (b) {
				Human[] humans = (Human[])GameObject.FindObjectsOfType(typeof(Human));
				if (humans.Length != 0) {
					Vector3 currentPos = ufo.position;
					// Negating the comparison sorts by distance descending, so the farthest humans
					// come first.
					Array.Sort(humans, (x, y) => {
						return -Vector3.Distance(x.transform.position, currentPos).CompareTo(Vector3.Distance(y.transform.position, currentPos));
					});
					// The old target, if there is one yet, loses its lift before being replaced.
					if (target != null) target.RemoveFeature(typeof(HumanSuck));
					// The upper bound is exclusive: five humans give index 0 or 1, the two
					// farthest.
					target = humans[UnityEngine.Random.Range(0, humans.Length / 2)];
				}
			}
			
			return b;
		}
	}
}
