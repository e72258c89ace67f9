// Stands in for the Java side of the store plugin (com.pelsalix.unityiap.Main): the store's product list and
// its purchase flow. Purchases come back unpaid unless a test sets PayNextPurchases.
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;
using com.unity3d.player;
using UnityEngine;

namespace com.pelsalix.unityiap
{
	public static class Main
	{
		const string OBJECT_NAME = "UnityIAP";

		// The products as listed in the store: id, title, currency sign, price.
		static readonly string[][] Products = {
			new[] { "com.pelsalix.leevsmonster.package1", "Coin + 1000", "$", "0.99" },
			new[] { "com.pelsalix.leevsmonster.package2", "Coin + 3000", "$", "2.99" },
			new[] { "com.pelsalix.leevsmonster.package3", "Coin + 6000", "$", "4.99" },
			new[] { "com.pelsalix.leevsmonster.package4", "Coin + 13000", "$", "9.99" },
			new[] { "com.pelsalix.leevsmonster.package5", "Coin + 28000", "$", "19.99" },
			new[] { "com.pelsalix.leevsmonster.package6", "Coin + 75000", "$", "49.99" },
		};

		static readonly JsonSerializerOptions Plain = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		// Only tests set this: when true, purchases are paid.
		public static bool PayNextPurchases = false;

		static string[] Find(string id)
		{
			return System.Array.Find(Products, p => p[0] == id);
		}

		public static void retrieveProducts(string jsonIds)
		{
			var list = new List<Dictionary<string, string>>();
			foreach (string id in JsonSerializer.Deserialize<string[]>(jsonIds)) {
				string[] p = Find(id);
				if (p != null)
					list.Add(new Dictionary<string, string> { { "id", p[0] }, { "displayName", p[1] }, { "dollarSign", p[2] }, { "dollar", p[3] } });
			}
			Debug.Log("Store: " + list.Count + " products retrieved");
			UnityPlayer.UnitySendMessage(OBJECT_NAME, "RetrieveProductInfoCallback", JsonSerializer.Serialize(list, Plain));
		}

		public static void purchase(string productId)
		{
			bool success = PayNextPurchases && Find(productId) != null;
			Debug.Log("Store: purchase of " + productId + (success ? " paid" : " not paid"));
			UnityPlayer.UnitySendMessage(OBJECT_NAME, "PurchaseItemResultFromAndroid",
				JsonSerializer.Serialize(new Dictionary<string, object> { { "success", success }, { "productId", productId } }, Plain));
		}
	}
}
