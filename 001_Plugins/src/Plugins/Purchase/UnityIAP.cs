using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Plugins.Json;
namespace Plugins.Purchase
{
	public class UnityIAP : MonoBehaviour
	{
		class ReturnJsonPurchash {
			public bool success = false;
			public string productId;
		}
		static UnityIAP _instance;
		PurchaseItem[] items = null;
		static Action<string, bool> cb;
		
		static Action<string, bool> purchaseItemCallback = (string productId, bool success) => {};
		
		public static UnityIAP instance {
			get {
				if (_instance == null) {
					GameObject go = new GameObject("UnityIAP");
					DontDestroyOnLoad (go);
					_instance = go.AddComponent<UnityIAP>();
					_instance.items = new PurchaseItem[ProductKeys.GetTotalNumberOfPackage()];
					for(int i = 0; i < ProductKeys.GetTotalNumberOfPackage(); i++) {
						_instance.items[i] = new PurchaseItem(ProductKeys.PackageSet[i]);
					}
				}
				return _instance;
			}
		}
		
		public static GameObject GetGameObject()
		{
			if(instance == null) { return null;	}
			return instance.gameObject;
		}
		
		public static PurchaseItem RetrieveItem(string key, Action updateDelegate = null)
		{
			PurchaseItem item = Array.Find(instance.items, (PurchaseItem i) => i.id.Equals(key));
			
			if(updateDelegate != null && item != null) {
				item.ValueUpdateDelegate(updateDelegate);
			}
			
			return item;
		}
		
		public static void PurchaseItem(string productId, Action<string, bool> callback)
		{
			purchaseItemCallback = callback;
			
			PurchaseItem item = Array.Find(instance.items, (PurchaseItem i) => i.id.Equals(productId));
			if(item == null)
			{
				callback(productId, false);
				return;
			}
			
			PurchaseWithItemId(productId);
		}

		void RetrieveProductInfoCallback(string json) {
			var items = JsonInterface.DeserializeObject<PurchaseItemJson []>(json);
			foreach(var  item in items)   {
				PurchaseItem purchaseItem = RetrieveItem(item.id);
				if(purchaseItem == null) continue;
				purchaseItem.SetValue (item);
			}
		}

		IEnumerator RetrieveDataFromWeb() {
			#if UNITY_ANDROID
			using(var pluginClass = new AndroidJavaClass("com.pelsalix.unityiap.Main")) {
				var json = JsonInterface.SerializeObject(ProductKeys.PackageSet);
				pluginClass.CallStatic("retrieveProducts", json);
			}
			#endif
			yield return null;
		}
		
		void PurchaseItemResultFromAndroid(string json) {
			ReturnJsonPurchash result = JsonInterface.DeserializeObject <ReturnJsonPurchash>(json);
			
			purchaseItemCallback(result.productId, result.success);
		}
		
		static void PurchaseWithItemId(string productId) {
			#if UNITY_ANDROID
			using(var pluginClass = new AndroidJavaClass("com.pelsalix.unityiap.Main"))
			{
				string json = JsonInterface.SerializeObject(ProductKeys.PackageSet);
				pluginClass.CallStatic("purchase", productId);
			}
			#endif
		}
		
		void PurchaseItemDelegateCallback(string productId, bool success) {
			purchaseItemCallback(productId, success);
		}
		
		void Start()
		{
			StartCoroutine(RetrieveDataFromWeb());
		}
	}
}
