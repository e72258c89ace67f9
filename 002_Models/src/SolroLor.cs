/*
 * Extends GA tracking with game events. It counts minutes played in Prefs and sends an event every
 * tenth minute, and its static helpers send skill, wave, stage, upgrade and button events. The
 * instance property creates a persistent tracking object on first use.
 */
using UnityEngine;
using Plugins.GoogleAnalytics;
using System;
using Plugins.Scoreoid;

public class SolroLor : GATracking
{
	private float timeTrack;

	protected override void Update ()
	{
		base.Update ();

		// timeTrack starts at 0, so the first frame counts a minute at once; after that, one
		// minute is added every 60 s.
		if (timeTrack <= 0)
		{
			int currentPlayedMinute = 0;
			if (Prefs.HasKey("played time"))
				currentPlayedMinute = Prefs.GetInt("played time");
			currentPlayedMinute++;
			
			Prefs.SetInt("played time", currentPlayedMinute);
			Prefs.Save();
			
			// 10 minutes
			if (currentPlayedMinute % 10 == 0)
				TrackEvent("Time", "Played Minutes", currentPlayedMinute.ToString());

			timeTrack = 60;
		}
		else
		{
			timeTrack -= Time.deltaTime;
		}
	}
	
	
	
	public new static SolroLor instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject mainObj = new GameObject("GATracking");
				DontDestroyOnLoad(mainObj);
				_instance = mainObj.AddComponent<SolroLor>();
				BasicInit();
			}
			return ((SolroLor)_instance); 
		}
	}
	
	public static void Init()
	{
		// Only logs when a tracking instance already exists; otherwise reading instance creates
		// one.
		GATracking main = GATracking._instance;
		if (main != null)
			Debug.Log("GA already started");
		else
		{
			Debug.Log("GA tracking start...");
			main = instance;
		}
	}
	
	public static void SkillUsed(SkillGroup.Skill.Type skillType)
	{
		TrackEvent("Skill Event", "Skill", skillType.ToString());
	}
	
	public static void WaveReach(int wave)
	{
		TrackEvent("Wave", "Wave Reach", wave.ToString());
	}
	
	public static void LoseAtWave(int wave)
	{
		TrackEvent("Wave", "Lose At Wave", wave.ToString());
	}
	
	public static void WinStage(int stage, SkillGroup.Skill.Type[] skillTypes)
	{
		TrackEvent("Stage", "Win", stage.ToString());
		
		// The first-win report goes out only while the "win stage n" key is absent, and this
		// method does not write that key. The retry count is 0 when its key is missing.
		if (!Prefs.HasKey(string.Format("win stage {0}", stage)))
		{
			TrackEvent("First Win Stage " + stage, "BasicSkill", BasicAttackData.CurrentLevel().ToString());
			foreach (SkillGroup.Skill.Type type in skillTypes)
				TrackEvent("First Win Stage " + stage, type.ToString(), NormalIngameManager.instance.skillManager.CurrentLevelOf(type).ToString());
			
			int count = 0;
			if (Prefs.HasKey(string.Format("win stage {0} retry", stage)))
				count = Prefs.GetInt(string.Format("win stage {0} retry", stage));
			TrackEvent("First Win Stage " + stage, "Retry Time", count.ToString());
		}
	}
	
	public static void ActiveSkillUpgrade(SkillGroup.Skill.Type skillType, int level)
	{
		TrackEvent("Upgrade", skillType.ToString(), level.ToString());
		// Also passes the new level to SolravioUser.
		SolravioUser.SetActiveSkillLevel(skillType, level);
	}
	
	public static void BasicSkillUpgrade(int level)
	{
		TrackEvent("Upgrade", "BasicSkill", level.ToString());
		SolravioUser.SetBasicSkillLevel(level);
	}
	
	public static void ButtonRelease(KGui.KUIButton button)
	{
		// The action is the loaded scene's name and the label is the button's name.
		TrackEvent("Button Event", Application.loadedLevelName, button.name);
	}
}
