// Stands in for the Java side of the ad banner plugin (com.pelsalix.unityadmob.Main): no ad is drawn, the
// banner's state is kept where a test can read it.
using UnityEngine;

namespace com.pelsalix.unityadmob
{
	public static class Main
	{
		public static bool Initialized;
		public static bool Shown;
		public static string AdUnitId;
		public static int Orientation, Vertical, Horizontal;

		public static void init(string adUnitId, int orientation, int vertical, int horizontal)
		{
			Initialized = true;
			AdUnitId = adUnitId;
			Orientation = orientation;
			Vertical = vertical;
			Horizontal = horizontal;
			Debug.Log("Admob: banner created for " + adUnitId);
		}

		public static void show(bool show)
		{
			if (!Initialized) {
				Debug.Log("Admob: show(" + show + ") before init, ignored");
				return;
			}
			Shown = show;
			Debug.Log("Admob: banner " + (show ? "shown" : "hidden"));
		}

		public static void show(bool show, int vertical, int horizontal)
		{
			if (Initialized) {
				Vertical = vertical;
				Horizontal = horizontal;
			}
			Main.show(show);
		}
	}
}
