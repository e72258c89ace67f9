/*
 * Ticking read loads the attack table into data on the next frame, then clears the flag.
 */
using UnityEngine;
using Plugins.Json;

public class BasicAttackDataGenerator : MonoBehaviour
{ 
	public bool read = false;
	public BasicAttackData[] data;

    void Update()
	{
		if(read)
		{
			data = BasicAttackData.Get();
			read = false;
		}
	}
}
