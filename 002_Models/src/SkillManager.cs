/*
 * Tracks which combat skills the player owns, has selected and is using. Levels and the selection
 * persist in Prefs as JSON, while power figures come from a SkillData resource loaded in the
 * constructor. ActivateSkill builds a Skill from the power for its current level and records its
 * duration and cooldown; Update must then be called with elapsed time to count those down, end
 * skills and report cooldown progress through ReactiveSkill.
 */
using UnityEngine;
using System.Collections.Generic;
using SkillGroup;
using System;
using System.Linq;

public class SkillManager {

	private const string KEY_LEVEL = "SKILL_LEVEL";
	private const string KEY_CURRENT_SKILL = "SKILL_CURRENT";

	/// <summary>
	/// Invoked from Update with (ready, type, remaining cooldown fraction), so it must be assigned
	/// before Update runs.
	/// </summary>
	public Action<bool,Skill.Type, float> ReactiveSkill;

	private Skill.Type[] skillAll;
	private Skill.Type[] skillSelected;
	// Ni level activated di game
	private Dictionary<Skill.Type, int> skillLevel;

	private SkillData skillData;

	private Skill[] skillList;

	/// <summary>
	/// Per activation: remaining active time and remaining cooldown, keyed by the Skill instance.
	/// </summary>
	private Dictionary<Skill, SkillTimer> skillCoolDown;

	private class SkillTimer {
		public float coolDownTime;
		public float skillEndTime;
	}

	public SkillManager () {
		const int DEFAULT_LEVEL = 0;
		TextAsset data = ResourcesManager.Load<TextAsset>(SkillData.GetResource());
		skillData = Plugins.Json.JsonInterface.DeserializeObject<SkillData>(data.text);

		if (Prefs.HasKey(KEY_CURRENT_SKILL))
			skillSelected = Plugins.Json.JsonInterface.DeserializeObject<Skill.Type[]>(Prefs.GetString(KEY_CURRENT_SKILL));
		else
			skillSelected = new Skill.Type[0];
		
		// Without saved levels, every skill from AllSkill starts at level 0.
		if (Prefs.HasKey(KEY_LEVEL))
			skillLevel = StringToSkillLevel(Prefs.GetString(KEY_LEVEL));
		else {
			skillLevel = new Dictionary<Skill.Type, int>();
			foreach (var i in AllSkill()) {
				skillLevel.Add(i, DEFAULT_LEVEL);
			}
		}

		skillCoolDown = new Dictionary<Skill, SkillTimer>();
	}

	public Skill.Type[] AllSkill () {
		if (skillAll == null)
			skillAll = new Skill.Type[] {
				Skill.Type.MachineGun,
				Skill.Type.Sticker,
				Skill.Type.FlashLight
			};
		return skillAll;
	}

	public Skill.Type[] SkillSelected () {
		return skillSelected;
	}

	public void ChangeSkillSelected (params Skill.Type[] types) {
		const int MAX_LENGTH = 3;
		if (types == null)
			skillSelected = new Skill.Type[0];
		else {
			var lstType = new List<Skill.Type>();
			// Only the first three entries are read and None is dropped: [A, None, B, C] saves [A,
			// B].
			for (int i = 0; i < MAX_LENGTH && i < types.Length; i++)
				if (types[i] != Skill.Type.None)
					lstType.Add(types[i]);
			skillSelected = lstType.ToArray();
		}
		Prefs.SetString(KEY_CURRENT_SKILL, Plugins.Json.JsonInterface.SerializeObject(skillSelected));
		Prefs.Save();
	}


	public Skill[] ActivateSkill (Skill.Type type) {
		if (CanSkillBeActivated(type)) {
			Skill skill = null;
			SkillTimer timer = new SkillTimer();
			SkillData.Skill sd = Array.Find<SkillData.Skill>(skillData.skills, (obj) => obj.type == type);
			// Picks the power entry whose level equals the saved level for this type.
			SkillData.Power cp = Array.Find<SkillData.Power>(sd.power, (obj) => obj.level == skillLevel[type]);
			switch (type) {
				case Skill.Type.MachineGun:
					skill = new MachineGunSkill(cp);
					break;
				case Skill.Type.Sticker:
					skill = new StickerSkill(cp);
					break;
				case Skill.Type.FlashLight:
					skill = new FlashLightSkill(cp);
					break;
			}
			timer.skillEndTime = skill.SkillLastFor();
			timer.coolDownTime = skill.CoolDownTime();
			if (skill != null)
				skillCoolDown.Add(skill, timer);
		}
		// Returns the active skills whether or not a new one was started; skills only cooling down
		// are left out.
		return CurrentActivatedSkill();
	}

	public Skill[] CurrentActivatedSkill () {
		var result = new List<Skill>();
		foreach (var i in skillCoolDown)
			if (i.Value.skillEndTime > 0)
				result.Add(i.Key);
		return result.ToArray();
	}

	public bool CanSkillBeActivated (Skill.Type skillType) {
		Skill[] activatedSkill = CurrentActivatedSkill();
		Skill result = Array.Find<Skill>(activatedSkill, (s) => { 
			// Types are combined as bit flags; since && binds tighter than ||, a shared Speed bit
			// blocks outright, while a shared NoDuplicates bit also needs that skill's end time at
			// or below zero.
			if (((s.type & skillType) & Skill.Type.Speed) > 0 || ((s.type & skillType) & Skill.Type.NoDuplicates) > 0 && skillCoolDown[s].skillEndTime <= 0)
				return true;
			return false;
		});
		
		return result == null;
	}

	public int CurrentLevelOf (Skill.Type skillType) {
		if (skillLevel.ContainsKey(skillType))
			return skillLevel[skillType];
		return -1;
	}

	public int NextLevelOf (Skill.Type skillType) {
		SkillData.Skill sd = Array.Find<SkillData.Skill>(skillData.skills, (obj) => obj.type == skillType);
		if (sd != null) {
			int cl = CurrentLevelOf(skillType);
			// Highest level in the power table: with levels 0 to 2, current 1 gives 2 and current
			// 2 gives -1; with no stored level (-1) the next level is 0.
			SkillData.Power mp = sd.power.OrderByDescending((arg) => arg.level).First();
			if (mp.level == cl)		// Already MAX
				return -1;
			return cl + 1;
		}
		return -1; 
	}

	public SkillData.Power CurrentPowerOf (Skill.Type skillType) {
		int currentLv = CurrentLevelOf(skillType);
		if (currentLv != -1) {
			SkillData.Skill sd = Array.Find<SkillData.Skill>(skillData.skills, (obj) => obj.type == skillType);
			return Array.Find<SkillData.Power>(sd.power, (obj) => obj.level == currentLv);
		}
		return null;
	}

	public SkillData.Power NextPowerOf (Skill.Type skillType) {
		int nextLv = NextLevelOf(skillType);
		if (nextLv != -1) {
			SkillData.Skill sd = Array.Find<SkillData.Skill>(skillData.skills, (obj) => obj.type == skillType);
			return Array.Find<SkillData.Power>(sd.power, (obj) => obj.level == nextLv);
		}
		return null;
	}

	public void Upgrade (Skill.Type skillType) {
		int nextLv = NextLevelOf(skillType);
		if (nextLv != -1) {
			// Writes the whole level map, keyed by enum name, back to Prefs.
			skillLevel[skillType] = nextLv;
			string jsonString = SkillLevelToString(skillLevel);
			Prefs.SetString(KEY_LEVEL, jsonString);
			Prefs.Save();
		}
	}

	public void Update (float time) {
		// Iterates a copy of the keys because entries are removed inside the loop.
		var skillList = new List<Skill>(skillCoolDown.Keys);
		foreach (var skill in skillList) {
			skillCoolDown[skill].skillEndTime = Mathf.Max(0, skillCoolDown[skill].skillEndTime - time);
			// SkillEnd runs on every call while the end time sits at zero, until the entry is
			// removed.
			if (skillCoolDown[skill].skillEndTime == 0)
				skill.SkillEnd();
			float ctime = skillCoolDown[skill].coolDownTime - time;
			// An entry is dropped only once its cooldown has run out and the skill has ended;
			// until then a spent cooldown reports ready on each call.
			if (ctime <= 0) {
				ReactiveSkill(true, skill.type, 0);
				if (skillCoolDown[skill].skillEndTime <= 0)
					skillCoolDown.Remove(skill);
			} else {
				// Fraction of cooldown left, e.g. 4 of 10 seconds gives 0.4.
				ReactiveSkill(false, skill.type, ctime / skill.CoolDownTime());
				skillCoolDown[skill].coolDownTime = ctime;
			}
		}
		skillList.Clear();
		skillList = null;
	}

	private Dictionary<Skill.Type, int> StringToSkillLevel (string str) {
		Dictionary<string, int>	dic = Plugins.Json.JsonInterface.DeserializeObject<Dictionary<string, int>>(str);
		var data = new Dictionary<Skill.Type, int>();
		foreach (var i in dic) {
			// Enum.Parse throws on a saved name that is not a Skill.Type member.
			data.Add((Skill.Type)System.Enum.Parse(typeof(Skill.Type), i.Key), i.Value); 
		}
		return data;
	}

	private string SkillLevelToString (Dictionary<Skill.Type, int> data) {
		var dic = new Dictionary<string, int>();
		foreach (var i in data) {
			dic.Add(i.Key.ToString(), i.Value);
		}
		return Plugins.Json.JsonInterface.SerializeObject(dic);
	}

}
