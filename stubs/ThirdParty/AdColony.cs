// Stands in for the AdColony SDK (rewarded "V4VC" video ads): its scene-persistent object, the zone setup
// and the video events. The videos cannot play here, so a shown video ends at once and pays the zone's reward.
using UnityEngine;

public class AdColony : MonoBehaviour
{
	public delegate void VideoStartedDelegate();
	public delegate void VideoFinishedDelegate(bool ad_shown);
	public delegate void V4VCResultDelegate(bool success, string name, int amount);
	public delegate void AdAvailabilityChangeDelegate(bool available, string zone_id);

	public static VideoStartedDelegate OnVideoStarted;
	public static VideoFinishedDelegate OnVideoFinished;
	public static V4VCResultDelegate OnV4VCResult;
	public static AdAvailabilityChangeDelegate OnAdAvailabilityChange;

	// The reward set for the zones on the ad network's dashboard (virtual currency name and amount per view).
	public static string RewardName = "Coins";
	public static int RewardAmount = 100;

	static AdColony instance;
	static string[] zones = new string[0];

	public static void Configure(string appVersion, string appId, params string[] zoneIds)
	{
		if (instance == null) {
			GameObject go = new GameObject("AdColony");
			DontDestroyOnLoad(go);
			instance = go.AddComponent<AdColony>();
		}
		zones = zoneIds ?? new string[0];
		Debug.Log("AdColony: configured app " + appId + " v" + appVersion + ", zones " + string.Join(", ", zones));
		foreach (string zone in zones) {
			if (OnAdAvailabilityChange != null)
				OnAdAvailabilityChange(true, zone);
		}
	}

	public static bool IsV4VCAvailable()
	{
		return instance != null && zones.Length > 0;
	}

	public static bool ShowV4VC(bool popup)
	{
		if (!IsV4VCAvailable()) {
			Debug.Log("AdColony: no video available");
			return false;
		}
		Debug.Log("AdColony: video of zone " + zones[0] + " played, reward " + RewardAmount + " " + RewardName);
		if (OnVideoStarted != null)
			OnVideoStarted();
		if (OnVideoFinished != null)
			OnVideoFinished(true);
		if (OnV4VCResult != null)
			OnV4VCResult(true, RewardName, RewardAmount);
		return true;
	}
}
