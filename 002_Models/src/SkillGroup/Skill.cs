/*
 * Skill carries the power data and type of every skill. Subclasses supply damage, duration and
 * cooldown, and SkillEnd does nothing here.
 */
using UnityEngine;

namespace SkillGroup {
	public abstract class Skill {
		/// <summary>
		/// Some names share a value (0, 2, 28), so ToString of such a value may give either name.
		/// </summary>
		public enum Type {
			Empty = 0,
			None = 0,
			ShootSkill = 1,
			HoldSkill = 2,
			Holding = 2,
			MachineGun = 5,
			Sticker = 10,
			FlashLight = 18,
			Speed = 28,
			NoDuplicates = 28
		}
		protected Type _type;
		public Type type {
			get { return _type; }
		}

		protected SkillData.Power power;

		public abstract float Damage(float time);

		public abstract float SkillLastFor();

		public abstract float CoolDownTime();

		public Skill(SkillData.Power power) {
			this.power = power;
		}

		public virtual void SkillEnd() {
		}
	}
}
