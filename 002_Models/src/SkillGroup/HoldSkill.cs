/*
 * Holds the base for skills that place holder objects which catch UFOs. Holders fill a fixed slot
 * array front to back, and ufoHoldList keeps the currently held UFOs without duplicates.
 * HoldSkillHolder turns trigger events into OnHolding and OnHoldExit calls with the Ufo that owns
 * the collider. SkillEnd runs once, sets the flag, and destroys the holders.
 */
using UnityEngine;
using System.Collections.Generic;

namespace SkillGroup {
	public abstract class HoldSkill : Skill {
		protected Transform	prefab;
		protected HoldSkillHolder[] holders;
		protected List<Models.Ufo> ufoHoldList;
		protected bool skillEnd;

		public abstract int SetHolder (Camera cam, Vector3 pos, Vector3 angle);

		public HoldSkill(SkillData.Power power) : base(power) {
			ufoHoldList = new List<Models.Ufo> ();
			skillEnd = false;
		}
		
		public override float Damage(float time) {
			return 0;
		}

		public Models.Ufo[] GetHoldingUfos() {
			// Drops UFOs that have been destroyed before copying.
			this.ufoHoldList.RemoveAll (item => item == null);
			return this.ufoHoldList.ToArray ();
		}

		public int HoldersRemain () {
			int idx = System.Array.FindIndex <HoldSkillHolder> (holders, h => h == null);
			// This assumes slots fill in order. With 3 slots and the first empty one at index 1, 2
			// remain; with every slot full, FindIndex gives -1 and 0 remain.
			return idx == -1 ? 0 : (holders.Length - idx);
		}

		protected virtual void UfoHit(HoldSkillHolder holder, Models.Ufo ufo) {
			// No new UFO is held after the skill ends.
			if (!skillEnd && ufo != null && !ufoHoldList.Contains (ufo)) {
				ufoHoldList.Add (ufo);
			}
		}

		protected virtual void UfoExit(HoldSkillHolder holder, Models.Ufo ufo) {
			if(ufo!=null)
				ufoHoldList.Remove (ufo);
		}
		
		public override void SkillEnd ()
		{
			if (!skillEnd) {
				skillEnd = true;
				base.SkillEnd ();
				foreach (var holder in holders) {
					if (holder != null)
						Object.Destroy(holder.gameObject);
				}
			}
		}
	}

	public class HoldSkillHolder : MonoBehaviour {
		public System.Action<HoldSkillHolder, Models.Ufo> OnHolding;
		public System.Action<HoldSkillHolder, Models.Ufo> OnHoldExit;

		public void OnTriggerEnter(Collider sender) {
			if (this.OnHolding != null) {
				var sendingTrans = sender.transform;
				Models.Ufo sendingUfo = null;
				while (sendingUfo == null && sendingTrans != null) {
					sendingUfo = sendingTrans.GetComponent<Models.Ufo> ();
					if (sendingUfo == null)
						sendingTrans = sendingTrans.parent;
				}
				if (sendingUfo != null) {
					this.OnHolding (this, sendingUfo);
				}
			}
		}

		/// <summary>
		/// Repeats the enter handling every physics step while a collider overlaps. The base UfoHit
		/// ignores repeats, but overrides see each call.
		/// </summary>
		public void OnTriggerStay(Collider sender) {
			this.OnTriggerEnter (sender);
		}

		public void OnTriggerExit(Collider sender) {
			if (this.OnHoldExit != null) {
				// Walks up from the collider, as on enter, so a UFO's child collider finds it.
				Models.Ufo senderUfo = null;
				for (var senderTrans = sender.transform; senderUfo == null && senderTrans != null; senderTrans = senderTrans.parent)
					senderUfo = senderTrans.GetComponent<Models.Ufo> ();
				if(senderUfo != null) {
					this.OnHoldExit(this, senderUfo);
				}
			}
		}
	}
}
