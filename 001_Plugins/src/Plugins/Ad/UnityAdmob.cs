using UnityEngine;

namespace Plugins.Ad {
	public class UnityAdmob  {

		#region Private Constants
		private const string AD_UNIT_ID = "YOUR_ADMOB_UNIT_ID";
		#endregion

		public enum AdmobOrientation{
			AdmobOrientationPortrait,
			AdmobOrientationLandscape
		}

		public enum AdmobVerticalAlignment{
			AdmobVerticalAlignmentTop,
			AdmobVerticalAlignmentBottom
		}

		public enum AdmobHorizontalAlignment{
			AdmobHorizontalAlignmentCenter,
			AdmobHorizontalAlignmentLeft,
			AdmobHorizontalAlignmentRight
		}

		#region Public Methods

		// Create the AdMob ad banner and start requesting ads.
		public static void Init(string adUnitID = AD_UNIT_ID,  AdmobOrientation orientation = AdmobOrientation.AdmobOrientationPortrait, AdmobVerticalAlignment vertical = AdmobVerticalAlignment.AdmobVerticalAlignmentTop, AdmobHorizontalAlignment horizontal = AdmobHorizontalAlignment.AdmobHorizontalAlignmentCenter) {

			#if UNITY_ANDROID && !UNITY_EDITOR
			using (AndroidJavaClass jc = new AndroidJavaClass ("com.pelsalix.unityadmob.Main")) {
				jc.CallStatic ("init", adUnitID, (int) orientation, (int)vertical, (int)horizontal);
			}
			#endif
		}

		// Show AdMob ad banner. You need to call Init method before requesting ad banner to be displayed.
		public static void Show(bool show) {

			#if UNITY_ANDROID && !UNITY_EDITOR
			using (AndroidJavaClass jc = new AndroidJavaClass ("com.pelsalix.unityadmob.Main")) {
				jc.CallStatic ("show", show);
			}
			#endif
		}  		

		public static void Show(bool show, AdmobVerticalAlignment vertical, AdmobHorizontalAlignment horizontal) {
			#if UNITY_ANDROID && !UNITY_EDITOR
			using (AndroidJavaClass jc = new AndroidJavaClass ("com.pelsalix.unityadmob.Main")) {
				jc.CallStatic ("show", show,(int) vertical, (int)horizontal);
			}
			#endif
		}
		#endregion
	}
}
