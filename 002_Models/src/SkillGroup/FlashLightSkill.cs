/*
 * FlashLightSkill is a hold skill with a single holder. SetHolder spawns the flashlight prefab
 * aimed at a target point and wires that holder's enter and exit events back to the skill. Before
 * SkillEnd, hits do nothing, because this UfoHit damages only after skillEnd is set. SkillEnd
 * swaps the charge sound for the shot sound, fires each holder's light, and destroys the holders
 * 1.5 s later. It does not call the base SkillEnd.
 */
using UnityEngine;

namespace SkillGroup {
	public class FlashLightSkill : HoldSkill {
		public FlashLightSkill(SkillData.Power power) : base(power) {
			_type = Type.FlashLight;
			holders = new HoldSkillHolder[1];
			prefab = ResourcesManager.Load<Transform>("Prefabs/Ingame/Skill/" + _type.ToString());
		}

		public override float Damage(float time) {
			return power.power;
		}

		public override float SkillLastFor() {
			return power.maintainTime;
		}

		public override float CoolDownTime() {
			return power.coolDownTime;
		}

		public override int SetHolder (Camera cam, Vector3 pos, Vector3 angle)
		{
			// Fills the first empty slot and returns the number of slots left, which is 0 once the
			// single slot is used.
			int index = System.Array.FindIndex <HoldSkillHolder> (holders, h => h == null);
			var instObj = Object.Instantiate (prefab) as Transform;
			FlashLightSkillHolder holder = instObj.gameObject.GetComponent<FlashLightSkillHolder> ();
			holder.OnHolding = this.UfoHit;
			holder.OnHoldExit = this.UfoExit;
			holder.targetPosition = pos;
			holders [index] = holder;

			KGui.KGuiBase.InitUnder (cam, instObj);

			return this.HoldersRemain ();
		}

		protected override void UfoHit (HoldSkillHolder holder, Models.Ufo ufo)
		{
			if (holder.GetType () != typeof(FlashLightSkillHolder))
				return;
			// Damage applies only after the beam fires and when the previous game status has a bit of
			// SkillingToPlay set.
			if (skillEnd && ((NormalIngameManager.instance.statusPrevious & IngameManager.Status.SkillingToPlay) > 0)) {
				// Each call removes power.power hp. Because the holder's trigger stay repeats the
				// call while a UFO overlaps, power 5 over three calls costs 15 hp.
				if (ufo != null)
					ufo.hp -= power.power;
			}
		}
		
		protected override void UfoExit (HoldSkillHolder holder, Models.Ufo ufo)
		{
			base.UfoExit (holder, ufo);
			if(ufo != null) {
				var features = ufo.getAllFeatures();
				foreach(var feature in features) {
					feature.enabled = true;
				}
			}
		}
		
		public override void SkillEnd ()
		{
			// The skillEnd flag makes the shot happen only once.
			if (!skillEnd) {
				AudioPlayer.StopSFX(AudioPlayer.Clip.FlashLightCharge);
				AudioPlayer.PlaySFX (AudioPlayer.Clip.FlashLightShoot);
				skillEnd = true;
				foreach (FlashLightSkillHolder holder in holders) {
					holder.EnableLight ();
					// The delay matches the flashing schedule, whose last toggle falls at 1.5 s.
					Object.Destroy (holder.gameObject, 1.5f);
				}
				for (int i=ufoHoldList.Count-1; i>=0; i--) {
					UfoExit (null, ufoHoldList [i]);
				}
			}
		}
	}

	public class FlashLightSkillHolder : HoldSkillHolder {
		public Vector3 targetPosition;
		public Transform[]	tranRotaters;
		Transform[]	tranFlashers;
		Transform[]	tranLights;
		Vector3[]	flasherPosition;

		/// <summary>
		/// FlashLightSkillHolder casts from each flasher, moved to the target's z, toward the
		/// target for three times the distance. Every UFO-layer hit along the way is fed through
		/// OnTriggerEnter, so UFOs already in the beam are caught when it fires.
		/// </summary>
		public void EnableLight() {
			foreach (var tranFlasher in tranFlashers) {
				Vector3 flasherPosition = tranFlasher.position;
				flasherPosition.z = targetPosition.z;
				Ray ray = new Ray(flasherPosition, (targetPosition - flasherPosition).normalized);
				float distance = (Vector3.Distance (flasherPosition, targetPosition) * 3);
				RaycastHit[] hits = Physics.RaycastAll(ray, distance, 1 << LayerMask.NameToLayer ("Ufo"));
				foreach(var hit in hits) {
					OnTriggerEnter(hit.collider);
				}
			}
			foreach (var tranLight in tranLights) {
				tranLight.renderer.enabled = true;
			}
			// Toggles fall at 1.5/i s: 0.15, 0.167, 0.1875 … 0.75, 1.5. The gaps widen, and after
			// ten toggles the lights end where they started, on.
			for(int i=10; i>0; i--) {
				Invoke("Flashing", 1.5f/i);
			}
		}

		void Flashing() {
			if (tranLights == null) return;
			foreach (var tranLight in tranLights) {
				if (tranLight == null) continue;
				tranLight.renderer.enabled = !tranLight.renderer.enabled;
			}
		}

		// Use this for initialization
		void Start () {
			// RotateToTarget fills the flasher and light arrays, so it must run before the loop
			// below reads tranLights.
			tranFlashers = new Transform[tranRotaters.Length];
			tranLights = new Transform[tranRotaters.Length];
			RotateToTarget ();
			foreach (var tranLight in tranLights) {
				tranLight.renderer.enabled = false;
				tranLight.collider.enabled = false;
				ColliderTransfer collisionTransfer = tranLight.GetComponent<ColliderTransfer> ();
				// The lights start hidden with their colliders off, and their trigger events come
				// to TriggerReceiver.
				collisionTransfer.receiver = TriggerReceiver;
			}
			this.flasherPosition = new Vector3[tranFlashers.Length];
			for(int i=0; i<tranFlashers.Length; i++) {
				this.flasherPosition[i] = tranFlashers[i].localPosition;
			}
			AudioPlayer.PlaySFX(AudioPlayer.Clip.FlashLightCharge, loop:true);
		}

		// Update is called once per frame
		void Update () {
			for (int i = 0; i < tranFlashers.Length; i ++) {
				// Each frame, each flasher jitters up to 0.1 in x and y around the rest position
				// saved in Start.
				tranFlashers[i].localPosition = flasherPosition[i] + new Vector3(Random.Range(-0.1f, 0.1f), Random.Range(-0.1f, 0.1f), 0);
			}
		}

		void RotateToTarget() {
			for (int i=0; i<tranRotaters.Length; i++) {
				tranFlashers [i] = tranRotaters [i].FindChild ("Flasher");
				tranLights [i] = tranRotaters [i].FindChild ("Light");
				Vector3 vRotatePosition = tranRotaters [i].position;
				Vector3 vDistance = targetPosition - vRotatePosition;
				// The factor is -1 for index 0 and +1 for index 1, so two rotaters mirror each
				// other. With dx 4 and dy 4 the angle is 45°, giving -45° and +45°.
				float rotateAngle = (i * 2 - 1) * Mathf.Atan (Mathf.Abs (vDistance.y / vDistance.x)) * Mathf.Rad2Deg;
				Vector3 eulerAngle = new Vector3 (0, 0, rotateAngle);
				tranRotaters [i].localRotation = Quaternion.Euler (eulerAngle);
			}
		}
		
		/// <summary>
		/// Only enter events are forwarded; exits are ignored.
		/// </summary>
		void TriggerReceiver (Collider other, ColliderTransfer.Status status) {
			switch(status) {
			case ColliderTransfer.Status.Enter:
				OnTriggerEnter(other);
				break;
			case ColliderTransfer.Status.Exit:
				break;
			}
		}
	}

}
