/*
 * Extends the Scoreoid user with skill levels kept as player data under the "skills" key.
 * CurrentUser fetches the base user, converts it by JSON into a SolravioUser stored in the shared
 * static current user, then loads its skills through getPlayerData before calling back. The skill
 * setters write one dotted key through setPlayerData and, when the response reports success,
 * reload the skills. ReachLevel submits the level as a score and reloads the user, restoring the
 * old one if the reload fails. Every static member reads the same current user, so ConvertUser has
 * to run before anything casts it.
 */
using UnityEngine;
using System.Collections.Generic;
using Plugins.Json;
namespace Plugins.Scoreoid
{
	public class SolravioUser : ScoreoidUser
	{
		/// <summary>
		/// Narrows the inherited current user to SolravioUser; the cast throws if the stored user is a
		/// plain ScoreoidUser, so ConvertUser must run first.
		/// </summary>
		protected static new SolravioUser currentUser {
			get {
				return (SolravioUser)(ScoreoidUser.currentUser);
			}
			set {
				ScoreoidUser.currentUser = value;
			}
		}
		
		public delegate void GetUserCallback(Error error, SolravioUser user);
		public static void CurrentUser(GetUserCallback getUserCallback)
		{
			if(getUserCallback != null) {
				// On an error or a null user the callback gets the error with no user.
				ScoreoidUser.CurrentUser((error, obj) => {
					if(error==Error.None && obj!=null) {
						ConvertUser(obj);
						// The skill callback runs whether or not the skills loaded, so the caller
						// gets the user even when its skills are still unset.
						GetSkillsLevel((success)=>{ getUserCallback(error, currentUser); });
					}
					else {
						getUserCallback(error, null);
					}
				});
			}
		}
		
		private delegate void GetSkillsLevelCallback(bool success);
		private static void GetSkillsLevel(GetSkillsLevelCallback callback)
		{
			if(currentUser!=null) {
				Dictionary<string, string> dict = new Dictionary<string, string> ();
				dict ["username"] = currentUser.username;
				dict [KEY_KEY] = KEY_SKILL;
				// The response is expected to map "skills" to a string dictionary, e.g.
				// {"skills":{"BasicSkill":"3","MachineGun":"2"}}, which gives basicSkill 3,
				// MachineGun 2, and FlashLight and Sticker 0.
				ScoreoidConnector.SendRequest ("https://api.scoreoid.com/v1/getPlayerData", dict, (error, result) => {
					bool bSucc = false;
					if(error==null) {
						Dictionary<string, Dictionary<string,string>> retDict = JsonInterface.DeserializeObject<Dictionary<string, Dictionary<string,string>>>(result);
						if(retDict.ContainsKey(KEY_SKILL) && retDict[KEY_SKILL]!=null) {
							Dictionary<string, string> skill = retDict[KEY_SKILL];
							// Every active skill starts at 0, so a skill missing from the response
							// reads as level 0, and the whole dictionary is swapped in at once.
							Dictionary<SkillGroup.Skill.Type, int> newSkill = new Dictionary<SkillGroup.Skill.Type, int>() {
								{SkillGroup.Skill.Type.FlashLight, 0},
								{SkillGroup.Skill.Type.MachineGun, 0},
								{SkillGroup.Skill.Type.Sticker, 0},
							};
							foreach(KeyValuePair<string, string> kvp in skill) {
								int level = 0;
								switch(kvp.Key) {
								case KEY_BASIC_SKILL:
									// TryParse leaves level at 0 when the value is not an integer.
									int.TryParse(kvp.Value, out level);
									currentUser.basicSkill = level;
									break;
								default:
									// Any key other than BasicSkill must be an exact Skill.Type
									// name, or Enum.Parse throws inside this callback.
									SkillGroup.Skill.Type type = (SkillGroup.Skill.Type)System.Enum.Parse(typeof(SkillGroup.Skill.Type), kvp.Key);
									int.TryParse(kvp.Value, out level);
									newSkill[type] = level;
									break;
								}
								
							}
							currentUser.skills = newSkill;
							bSucc = true;
						}
					}
					else {
						Debug.Log("Error: " + error + "\nResult: " + result);
					}
					// Reports false on a request error or when the response has no "skills" entry.
					if(callback!=null)
						callback(bSucc);
				});
			}
		}
		
		private Dictionary<SkillGroup.Skill.Type, int> skills {
			get;
			set;
		}
		
		private int basicSkill {
			get;
			set;
		}
		
		public override string ToString ()
		{
			string skillString = string.Empty;
			skillString += "BasicSkill: " + basicSkill + "\n";
			if(skills!=null)
				foreach(KeyValuePair<SkillGroup.Skill.Type, int> kvp in skills) {
					skillString += kvp.Key.ToString() + ": " + kvp.Value + "\n";
				}
			// Skill lines follow the serialized user, BasicSkill first and then one line per
			// active skill.
			return "[SolravioUser]" + JsonInterface.SerializeObject<SolravioUser>(this) + "\nSkills: \n" + skillString;
		}
		
		/// <summary>
		/// Callers check that a current user exists. For example, SetActiveSkillLevel(Sticker, 2)
		/// sends key "skills.Sticker" with value "2".
		/// </summary>
		private static void SetSkillLevel(int level, string key) {
			Dictionary<string, string> dict = new Dictionary<string, string> ();
			dict ["username"] = currentUser.username;
			dict [KEY_KEY] = KEY_SKILL + "." + key;
			dict [KEY_VALUE] = level.ToString();
			ScoreoidConnector.SendRequest ("https://api.scoreoid.com/v1/setPlayerData", dict, (error, result) => {
				if(error==null) {
					Dictionary<string, string> retDict = null;
					// A response that does not parse as a flat string dictionary counts as no
					// success.
					try {
						retDict = JsonInterface.DeserializeObject<Dictionary<string, string>>(result);
					}
					catch {
						retDict = null;
					}
					// Skills are fetched again only when the response carries a "success" key, and
					// the refreshed user is then logged.
					if(retDict!=null&&retDict.ContainsKey("success")) {
						GetSkillsLevel((success)=>{Debug.Log(currentUser.ToString());});
					}
				}
				else {
					Debug.Log("Error: " + error + "\nResult: " + result);
				}
			});
		}
		
		public static void SetBasicSkillLevel(int level) {
			if(currentUser!=null) {
				SetSkillLevel(level, KEY_BASIC_SKILL);
			}
		}
		
		public static void SetActiveSkillLevel(SkillGroup.Skill.Type type, int level) {
			if(currentUser!=null) {
				SetSkillLevel(level, type.ToString());
			}
		}
		
		public static void ReachLevel(int level) {
			if(currentUser!=null) {
				SetScore(level, (success) => {
					if(success) {
						SolravioUser tempUser = currentUser;
						// The current user is set to null before CurrentUser runs. If the reload
						// errors or returns no user, the user saved here is put back.
						currentUser = null;
						CurrentUser((error, user) => {
							if(error!=Error.None || user == null) {
								currentUser = tempUser;
							}
							Debug.Log(currentUser);
						});
					}
				});
			}
		}
		
		/// <summary>
		/// The level is stored as the score, so the best score is the best level, and it is 0 while
		/// no user is loaded.
		/// </summary>
		public static int BestLevel() {
			int level = 0;
			if(currentUser!=null) {
				level = currentUser.best_score;
			}
			return level;
		}
		
		/// <summary>
		/// Round-trips the base user through JSON to get a SolravioUser with the same fields; skills
		/// stay unset until GetSkillsLevel runs.
		/// </summary>
		private static void ConvertUser(ScoreoidUser user) {
			string jsonString = JsonInterface.SerializeObject<ScoreoidUser> (user, includeTypename: false);
			currentUser = JsonInterface.DeserializeObject<SolravioUser> (jsonString);
		}
		
		#region Key Const
		protected const string KEY_KEY = "key";
		protected const string KEY_VALUE = "value";
		/// <summary>
		/// Serves both as the key of the whole skill block and as the prefix of each per-skill key.
		/// </summary>
		protected const string KEY_SKILL = "skills";
		protected const string KEY_BASIC_SKILL = "BasicSkill";
		#endregion
	}
}
