/*
 * StickerSkill is a hold skill with power.power rounded holder slots, so power 2.6 gives 3. Each
 * SetHolder spawns a sticker at the given position and angle. A UFO it catches has all its
 * features disabled, and that sticker's collider turns off, so each sticker holds one UFO. UfoExit
 * and SkillEnd turn the features back on.
 */
using UnityEngine;

namespace SkillGroup {
	public class StickerSkill : HoldSkill {
		public StickerSkill(SkillData.Power power) : base(power) {
			_type = Type.Sticker;
			holders = new HoldSkillHolder[Mathf.RoundToInt(power.power)];
			prefab = ResourcesManager.Load<Transform>("Prefabs/Ingame/Skill/" + _type.ToString());
		}
		
		public override float SkillLastFor() {
			return power.maintainTime;
		}

		public override float CoolDownTime() {
			return power.coolDownTime;
		}

		public override int SetHolder (Camera cam, Vector3 pos, Vector3 angle)
		{
			int index = System.Array.FindIndex <HoldSkillHolder> (holders, h => h == null);
			var instObj = Object.Instantiate (prefab, pos, Quaternion.Euler(angle)) as Transform;
			var holder = instObj.gameObject.AddComponent<StickerSkillHolder> ();
			holder.OnHolding = this.UfoHit;
			holder.OnHoldExit = this.UfoExit;
			holders [index] = holder;
			return this.HoldersRemain ();
		}

		protected override void UfoHit(HoldSkillHolder holder, Models.Ufo ufo) {
			// Catches only before the skill ends, while the current status has the Skill bit set,
			// and only for this skill's own holders.
			if (!skillEnd && 
			    ((NormalIngameManager.instance.statusCurrent & IngameManager.Status.Skill) > 0) && 
			    System.Array.Exists<HoldSkillHolder>(holders, h => h == holder)) {
				base.UfoHit(holder, ufo);
				if(ufo != null) {
					var features = ufo.getAllFeatures();
					foreach(var feature in features) {
						feature.enabled = false;
					}
				}
				holder.collider.enabled = false;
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
			if (!skillEnd) {
				base.SkillEnd ();
				// The loop runs backwards so that the removal in UfoExit does not shift entries
				// not yet visited.
				for (int i=ufoHoldList.Count-1; i>=0; i--) {
					UfoExit (null, ufoHoldList [i]);
				}
			}
		}
	}

	public class StickerSkillHolder : HoldSkillHolder {
		void Start() {
			Vector3 s = transform.localScale;
			// Widens by aspect ratio times 0.75; on a 1920×1080 screen, x is multiplied by about
			// 1.333.
			s.x *= (float)Screen.width / (float)Screen.height * 0.75f;
			transform.localScale = s;
			AudioPlayer.PlaySFX(AudioPlayer.Clip.Sticker);
		}
	}
}
