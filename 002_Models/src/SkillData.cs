/*
 * Shape of the skill JSON: a list of skills, each with a type and per-level Power rows.
 * GetResource gives the Resources path of that JSON.
 */
using UnityEngine;

public class SkillData
{
    public Skill[] skills;

	public class Power
	{
		public int level;
		public float power;
        public float maintainTime;
        public float coolDownTime;
        public int price;
	}

	public class Skill
	{
		public SkillGroup.Skill.Type type;
		public Power[] power;
	}

	public static string GetPath()
	{
		return "Data/";
	}

	public static string GetResource()
	{
		return GetPath() + "skilldata";
	}
}
