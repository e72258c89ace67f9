using UnityEngine;

namespace Plugins
{
	public class UnityVideo : MonoBehaviour {
		
		private const string OBJECT_NAME = "Unity Video";
		private static UnityVideo instance;
		
		
		public enum InterfaceOrientation {
			InterfaceOrientationAll,
			InterfaceOrientationPortrait,
			InterfaceOrientationLandscape
		}

		public delegate void VideoDidEnd();

		VideoDidEnd callback = () => { };
		static VideoDidEnd cd;

		void VideoFinish (string result) {
			callback ();
		}
		
		public static void Play(string path, bool canSkip, InterfaceOrientation orientation, VideoDidEnd callback) {
			if (instance != null) {
				Destroy(instance.gameObject);
			}
			var go = new GameObject (OBJECT_NAME);
			instance = go.AddComponent<UnityVideo>(); 
			instance.callback += callback; 
			#if UNITY_ANDROID			
			using(var pluginClass = new AndroidJavaClass("com.pelsalix.UnityVideoPlayer"))
			{
				pluginClass.CallStatic("PlayVideo", OBJECT_NAME, path, canSkip, (int)orientation);
			}
			#endif
		}
	}
}
