/*
 * Groups the shooting skills and adds nothing to Skill.
 */
using UnityEngine;

namespace SkillGroup {
	public abstract class ShootSkill : Skill {
		public ShootSkill(SkillData.Power power) : base(power) {}
	}
}
