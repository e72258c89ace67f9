// Stands in for com.unity3d.player.UnityPlayer.UnitySendMessage, through which the Java plugins answer the game.
using UnityEngine;

namespace com.unity3d.player
{
	static class UnityPlayer
	{
		public static void UnitySendMessage(string objectName, string methodName, string message)
		{
			GameObject go = GameObject.Find(objectName);
			if (go == null) {
				Debug.Log("UnitySendMessage: no object named " + objectName + " for " + methodName);
				return;
			}
			go.SendMessage(methodName, message);
		}
	}
}
