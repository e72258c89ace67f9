/*
 * Serves as the base for pointer input. Each Update calls the subclass CheckInput, which raycasts
 * the pointer against the Ufo layer out to 100 units. It reports hits through HitUfo and reports
 * screen positions through TouchScreenPosition.
 */
using UnityEngine;

using TouchPhase = UnityEngine.TouchPhase;

public abstract class Shooter : MonoBehaviour {
	public UfoHitListener hitReceiver;
	public System.Action<TouchPhase, Vector2> TouchScreenPosition;
	private Gesture gesture;
	private float timestamp;
	private Vector2[] prevInputList;

	void Update () {
		this.CheckInput();
	}

	protected abstract void CheckInput();

	public delegate void UfoHitListener(TouchPhase phase, Models.Ufo ufo);

	protected void HitUfo(TouchPhase phase, RaycastHit hit) {
		if(this.hitReceiver!=null) {
			var resultTrans = hit.transform;
			Models.Ufo resultUfo = null;
			// Climbs the parents to the first Models.Ufo; if none is found, the receiver gets
			// null.
			while (resultUfo == null && resultTrans != null) {
				resultUfo = resultTrans.GetComponent<Models.Ufo> ();
				if(resultUfo==null)
					resultTrans = resultTrans.parent;
			}
			this.hitReceiver(phase, resultUfo);
		}
	}

	public enum Gesture {
		None = 0,
		LR = 0x1,
		Up = 0x2,
		LDiagonal = 0x4,
		RDiagonal = 0x8,
		/// <summary>
		/// Cross is LDiagonal | RDiagonal (0x4 | 0x8).
		/// </summary>
		Cross = 0xC,
	}
	public delegate void SkillListerner(Gesture type, Vector2 position);
	
	protected bool IsHitUfo (Ray ray, out RaycastHit hit) {
		return Physics.Raycast (ray, out hit, 100f, 1 << LayerMask.NameToLayer ("Ufo"));
	}
	
	protected bool IsHitButton (Ray ray) {
		RaycastHit hit;
		return Physics.Raycast (ray, out hit, 100f, 1 << LayerMask.NameToLayer ("GUI"));
	}
}
