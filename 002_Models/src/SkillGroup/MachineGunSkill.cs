/*
 * This shoot skill's damage grows with time: power 4 over 0.5 s gives 2. Duration and cooldown
 * come from the power data.
 */
using UnityEngine;

namespace SkillGroup {
	public class MachineGunSkill : ShootSkill {
		public MachineGunSkill(SkillData.Power power) : base(power) {
			_type = Type.MachineGun;
		}
		
		public override float Damage(float time) {
			return power.power * time;
		}

		public override float SkillLastFor() {
			return power.maintainTime;
		}

		public override float CoolDownTime() {
			return power.coolDownTime;
		}
	}
}
