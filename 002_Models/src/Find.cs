/*
 * Scene lookup helpers that search all loaded active objects of a type.
 */
using UnityEngine;
using System;
using KGui;

public class Find : MonoBehaviour {

	public static T[] AllTypeOf<T>()
	{
		return UnityEngine.Object.FindObjectsOfType(typeof(T)) as T[];
	}
	
	/// <summary>
	/// Returns the first button with that object name, or null.
	/// </summary>
	public static KUIButton ButtonWithName(string objectName)
	{
		KUIButton[] buttons = AllTypeOf<KUIButton>();
		return System.Array.Find<KUIButton>(buttons,t=>t.name == objectName);
	}
}
