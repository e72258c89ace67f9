/*
 * TouchShooter reads touches each frame with multitouch turned off. For each touch that began,
 * moved or is stationary, it raycasts the Ufo layer, reports any hit, and reports the position.
 * Ended and canceled touches are ignored.
 */
using UnityEngine;

public class TouchShooter : Shooter {
	void Start () {
		Input.multiTouchEnabled = false;
	}

	protected override void CheckInput ()
	{
		Touch[] touches = Input.touches;
		foreach (var touch in touches) {
			switch(touch.phase) {
			case TouchPhase.Began:
			case TouchPhase.Moved:
			case TouchPhase.Stationary:
				Vector3 v3TouchFromL = touch.position;
				Ray ray = camera.ScreenPointToRay(v3TouchFromL);
				RaycastHit raycastHit;
				bool isHitUfo = IsHitUfo(ray, out raycastHit);
				if(isHitUfo) {
					HitUfo(touch.phase, raycastHit);
				}
				this.TouchScreenPosition(touch.phase, touch.position);
				break;
			}
		}
	}
}
