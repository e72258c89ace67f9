// Stands in for the Java side of the video plugin (com.pelsalix.UnityVideoPlayer). The video files are missing
// art, so a video ends as soon as it starts and the player reports the end to the game's object.
using com.unity3d.player;
using UnityEngine;

namespace com.pelsalix
{
	public static class UnityVideoPlayer
	{
		public static void PlayVideo(string objectName, string path, bool canSkip, int orientation)
		{
			Debug.Log("Video: " + path + " (missing art) ended");
			UnityPlayer.UnitySendMessage(objectName, "VideoFinish", "finish");
		}
	}
}
