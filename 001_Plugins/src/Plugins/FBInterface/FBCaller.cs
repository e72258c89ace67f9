using System;
using Facebook;

namespace Plugins.FBInterface
{
	/// <summary>
	/// Facebook login and feed sharing over the SDK, each initialising the SDK first when needed
	/// and calling back with whether it succeeded.
	/// </summary>
	public static class FBCaller
	{
		private const string LOGIN_SCOPE = "publish_actions";
		private const string SHARE_LINK = "YOUR_FACEBOOK_SHARE_LINK";

		public static void Login(Action<bool> callback)
		{
			InitThen(() => {
				if(FB.IsLoggedIn)
				{
					Report(callback, true);
					return;
				}
				FB.Login(LOGIN_SCOPE, result => {
					Report(callback, result != null && result.Error == null && FB.IsLoggedIn);
				});
			});
		}

		public static void Feed(Action<bool> callback)
		{
			InitThen(() => {
				FB.Feed(link: SHARE_LINK, callback: result => {
					Report(callback, result != null && result.Error == null);
				});
			});
		}

		private static void InitThen(Action action)
		{
			if(FB.IsInitialized)
				action();
			else
				FB.Init(() => action());
		}

		private static void Report(Action<bool> callback, bool success)
		{
			if(callback != null)
				callback(success);
		}
	}
}
