/*
 * Ticking read loads the skill JSON into data on the next frame. Start clears read so that a flag
 * saved as ticked does not trigger a load at startup.
 */
using UnityEngine;
using Plugins.Json;

public class SkillDataGenerator : MonoBehaviour
{
	public bool read = false;
	public SkillData data;

	void Start()
	{
		read = false;
	}

	void Update()
	{
		if(read)
		{
			TextAsset text = Resources.Load(SkillData.GetResource(),typeof(TextAsset)) as TextAsset;
			data = JsonInterface.DeserializeObject<SkillData>(text.text);
			read = false;
		}
	}
}
