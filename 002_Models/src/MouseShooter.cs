using UnityEngine;

public class MouseShooter : Shooter {
	/// <summary>
	/// Replaces itself with a TouchShooter that keeps the same hit and touch listeners, so the mouse path
	/// below does not run once Start has run.
	/// </summary>
	void Start () {
		var shooter = this.gameObject.AddComponent<TouchShooter>();
		shooter.hitReceiver = this.hitReceiver;
		shooter.TouchScreenPosition = this.TouchScreenPosition;
		Destroy(this);
	}

	protected override void CheckInput() {
		if (Input.GetMouseButtonDown(0))
		{
			Vector3 v3MousePositionFromL = Input.mousePosition;
			Ray ray = camera.ScreenPointToRay(v3MousePositionFromL);
			RaycastHit raycastHit;
			bool isHitUfo = IsHitUfo(ray, out raycastHit);
			if(isHitUfo) {
				HitUfo(TouchPhase.Began, raycastHit);
			}
			// Screen position is reported on every press, whether or not a UFO was hit.
			this.TouchScreenPosition(TouchPhase.Began, Input.mousePosition);
		}
		else if (Input.GetMouseButton(0))
		{
			Vector3 v3MousePositionFromL = Input.mousePosition;
			Ray ray = camera.ScreenPointToRay(v3MousePositionFromL);
			RaycastHit raycastHit;
			bool isHitUfo = IsHitUfo(ray, out raycastHit);
			if(isHitUfo) {
				HitUfo(TouchPhase.Moved, raycastHit);
			}
			this.TouchScreenPosition(TouchPhase.Moved, Input.mousePosition);
		}
	}
}
