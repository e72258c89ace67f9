// Stands in for the Facebook SDK for Unity: FB.Init with its scene-persistent object, Login and the feed dialog.
// There is no network or dialog here: logins succeed and posted feeds are kept in FB.PostedFeeds.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook
{
	public class AbstractFacebook : MonoBehaviour
	{
	}

	public class FBResult
	{
		public FBResult(string text, string error = null)
		{
			Text = text;
			Error = error;
		}

		public string Error { get; private set; }
		public string Text { get; private set; }
	}

	public class FeedPost
	{
		public string Link, LinkName, LinkCaption, LinkDescription, Picture;
	}

	public static class FB
	{
		static AbstractFacebook facebook;
		static bool loggedIn;

		public static readonly List<FeedPost> PostedFeeds = new List<FeedPost>();

		public static bool IsInitialized {
			get { return facebook != null; }
		}

		public static bool IsLoggedIn {
			get { return IsInitialized && loggedIn; }
		}

		public static void Init(Action onInitComplete)
		{
			if (facebook == null) {
				GameObject go = new GameObject("UnityFacebookSDKPlugin");
				UnityEngine.Object.DontDestroyOnLoad(go);
				facebook = go.AddComponent<AbstractFacebook>();
				loggedIn = false;
				Debug.Log("Facebook: initialized");
			}
			if (onInitComplete != null)
				onInitComplete();
		}

		public static void Login(string scope, Action<FBResult> callback)
		{
			FBResult result;
			if (!IsInitialized) {
				result = new FBResult("", "FB.Login() called before FB.Init()");
			} else {
				loggedIn = true;
				// Every requested scope is reported as granted and no dialog or token is involved,
				// unlike the SDK, where the user may decline.
				result = new FBResult("{\"is_logged_in\":true,\"granted_permissions\":\"" + scope + "\"}");
			}
			Debug.Log("Facebook: login (" + scope + ") " + (result.Error ?? "succeeded"));
			if (callback != null)
				callback(result);
		}

		public static void Feed(string link = "", string linkName = "", string linkCaption = "", string linkDescription = "", string picture = "", Action<FBResult> callback = null)
		{
			FBResult result;
			if (!IsInitialized) {
				result = new FBResult("", "FB.Feed() called before FB.Init()");
			} else {
				PostedFeeds.Add(new FeedPost { Link = link, LinkName = linkName, LinkCaption = linkCaption, LinkDescription = linkDescription, Picture = picture });
				result = new FBResult("{\"id\":\"post_" + PostedFeeds.Count + "\"}");
			}
			Debug.Log("Facebook: feed \"" + linkName + "\" " + link + " " + (result.Error ?? "posted"));
			if (callback != null)
				callback(result);
		}
	}
}
