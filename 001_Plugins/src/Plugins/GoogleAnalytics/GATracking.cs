using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Plugins.GoogleAnalytics
{
	/// <summary>
	/// Sends events and session starts/ends to the analytics collector, one form POST per hit.
	/// Hits raised while no instance exists wait in a queue and go out once a subclass has created
	/// the instance; this class never creates one itself.
	/// </summary>
	public class GATracking : MonoBehaviour
	{
		private const string URL_COLLECT = "https://www.google-analytics.com/collect";
		private const string TRACKING_ID = "YOUR_GA_TRACKING_ID";

		protected static GATracking _instance;
		private static List<Dictionary<string, string>> pendingHits = new List<Dictionary<string, string>>();

		public static GATracking instance {
			get {
				return _instance;
			}
		}

		public static GameObject GetGameObject()
		{
			if(_instance == null) { return null; }
			return _instance.gameObject;
		}

		/// <summary>
		/// Called by a subclass right after it has set _instance: sends what was queued before.
		/// </summary>
		protected static void BasicInit()
		{
			SendPending();
		}

		protected virtual void Update()
		{
			SendPending();
		}

		public static void TrackEvent(string category, string action, string label, int value = 0)
		{
			Dictionary<string, string> hit = NewHit("event");
			hit["ec"] = category ?? "";
			hit["ea"] = action ?? "";
			hit["el"] = label ?? "";
			hit["ev"] = value.ToString();
			Send(hit);
		}

		public static void TrackSession(bool start)
		{
			Dictionary<string, string> hit = NewHit("event");
			hit["ec"] = "Session";
			hit["ea"] = start ? "Start" : "End";
			hit["sc"] = start ? "start" : "end";
			Send(hit);
		}

		private static Dictionary<string, string> NewHit(string hitType)
		{
			Dictionary<string, string> hit = new Dictionary<string, string>();
			hit["v"] = "1";
			hit["tid"] = TRACKING_ID;
			hit["cid"] = SystemInfo.deviceUniqueIdentifier;
			hit["t"] = hitType;
			return hit;
		}

		private static void Send(Dictionary<string, string> hit)
		{
			pendingHits.Add(hit);
			SendPending();
		}

		private static void SendPending()
		{
			if(_instance == null || pendingHits.Count == 0)
				return;
			List<Dictionary<string, string>> hits = pendingHits;
			pendingHits = new List<Dictionary<string, string>>();
			foreach(Dictionary<string, string> hit in hits)
			{
				_instance.StartCoroutine(_instance.Post(hit));
			}
		}

		private IEnumerator Post(Dictionary<string, string> hit)
		{
			WWWForm form = new WWWForm();
			foreach(KeyValuePair<string, string> pair in hit)
			{
				form.AddField(pair.Key, pair.Value);
			}
			WWW www = new WWW(URL_COLLECT, form);
			yield return www;

			// The collector's answer carries nothing the game needs; only failures are logged.
			if(!string.IsNullOrEmpty(www.error))
				Debug.Log("GATracking: " + www.error);
		}
	}
}
