/*
 * Holds the upgrade table for the basic attack. Level rows with power and price are read once from
 * a JSON text asset and indexed by level. That index is combined with the current level saved in
 * Prefs to give current and next damage, the next price, and the upgrade step.
 */
using UnityEngine;
using Plugins.Json;
using System.Collections.Generic;

public class BasicAttackData
{
	public int level;
	public float power;
	public int price;

	private const string Key = ResourcesManager.SaveKey.BasicSkill;
	static BasicAttackData[] datas;

	/// <summary>
	/// Level-to-row index built on first use from Get(); levels must run from 1 to max without
	/// gaps, or a lookup throws.
	/// </summary>
	static Dictionary<int,BasicAttackData> _dataDict = null;
	static Dictionary<int,BasicAttackData> dataDict
	{
		get
		{
			if(_dataDict == null)
			{
				_dataDict = new Dictionary<int,BasicAttackData>();
				foreach( BasicAttackData data in Get() )
				{
					_dataDict[data.level] = data;
				}
			}
			return _dataDict;
		}
	}

	/// <summary>
	/// Highest level in the table; it stays 0 while the table is empty, so it is recomputed on
	/// every read.
	/// </summary>
	static int _max;
	static int max
	{
		get
		{
			if(_max == 0)
			{
				foreach( var data in dataDict )
				{
					_max = Mathf.Max(_max, data.Key);
				}
			}
			return _max;
		}
	}
	
	/// <summary>
	/// Defaults to 1 when nothing is saved.
	/// </summary>
	public static int CurrentLevel()
	{
		int skillLevel = 1;
		if (Prefs.HasKey(Key))
		{
			skillLevel = Prefs.GetInt(Key);
		}
		return skillLevel;
	}

	public static float CurrentDamage()
	{
		// The level is clamped into 1..max, so a saved level 7 with a 5-level table reads level 5.
		return dataDict[Mathf.Clamp(CurrentLevel(),1,max)].power;
	}
	
	/// <summary>
	/// Returns -1 at the top level or above it. Upgrade treats -1 as the stop marker.
	/// </summary>
	public static int NextLevel()
	{
		if(CurrentLevel() >= max)
			return -1;
		else
			return CurrentLevel()+1;
	}
	
	public static float NextDamage()
	{
		if(CurrentLevel() >= max)
			return -1;
		else
			return dataDict[Mathf.Clamp(CurrentLevel()+1,1,max)].power;
	}
	
	public static int NextPrice()
	{
		if(CurrentLevel() >= max)
			return -1;
		else
			return dataDict[CurrentLevel()+1].price;
	}
	
	public static string GetDirectory()
	{
		return "Data/";
	}
	
	public static string GetPath()
	{
		return GetDirectory() + "BasicAttackData";
	}
	
	/// <summary>
	/// Loads and caches the array once; a missing asset leaves it null, and the next call tries
	/// again.
	/// </summary>
	public static BasicAttackData[] Get()
	{
		if(datas == null)
		{
			TextAsset text = Resources.Load(GetPath(),typeof(TextAsset)) as TextAsset;
			if(text != null)
			{
				datas = JsonInterface.DeserializeObject<BasicAttackData[]>(text.text);
			}
		}
		return datas;
	}
	
	/// <summary>
	/// Saves the next level unless already at the top.
	/// </summary>
	public static void Upgrade()
	{
		if(NextLevel() != -1)
		{
			Prefs.SetInt(Key,NextLevel());
            Prefs.Save();
		}
	}
}
