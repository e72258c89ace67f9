/*
 * Animates reward coins flying to a target and pays out each coin's amount when it arrives.
 * AddStar reuses a finished coin from a static pool, re-instantiating its object if it was
 * destroyed, or makes a new one. It then runs StarMove on the given behaviour: twenty steps 0.025
 * s apart cycle the child renderers in name order while the coin eases toward the target. The coin
 * is then hidden, marked free and its callback is called. IsAllAnimationEnd reports whether no
 * coin is in flight, and DeleteAll destroys and drops every coin.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class StarGuiManager {
	class Star {
		public Vector3 targetPos;
		public Transform transform;
		public bool enable;

		public Action<float> ReachTarget;
		public float amount;

		public Star(Transform transform, bool enable = true) {
			this.transform = transform;
			this.enable = enable;
		}
	}

	static List<Star> starList = null;

	public static void AddStar(Vector3 pos, Vector3 targetPos, float amount, Action<float> StarReachTarget, MonoBehaviour behaviour) {
		if (starList == null) starList = new List<Star>();
		Star star = starList.Find(obj => !obj.enable);
		if (star == null) {
			Transform ingameCoinObj = ResourcesManager.Load<Transform>("Prefabs/GUI/IngameCoin");
			Transform transform = (UnityEngine.Object.Instantiate(ingameCoinObj) as Transform);
			star = new Star(transform);
			starList.Add(star);
		} else {
			if (star.transform == null) {
				Transform ingameCoinObj = ResourcesManager.Load<Transform>("Prefabs/GUI/IngameCoin");
				Transform transform = (UnityEngine.Object.Instantiate(ingameCoinObj) as Transform);
				star.transform = transform;
			}	
		}
		star.amount = amount;
		star.transform.position = pos;
		Renderer[] renderers = star.transform.GetComponentsInChildren<Renderer>();
		foreach(Renderer renderer in renderers){
			// Until the first animation step, only the child named "1" is shown.
			renderer.enabled = renderer.name == "1";
		}
		star.enable = true;
		star.targetPos = targetPos;
		star.ReachTarget = StarReachTarget;
		
		behaviour.StartCoroutine(StarMove(star));
	}
	public static void DeleteAll()
	{
		if (starList == null) starList = new List<Star>();
		for (int i = starList.Count-1 ; i >= 0; --i)
		{
			Star star = starList[i];
			if(star != null){
				if(star.transform != null) {UnityEngine.Object.Destroy(star.transform.gameObject);}
			}
			starList.RemoveAt(i);
		}
	}

	public static bool IsAllAnimationEnd()
	{
		if (starList == null) starList = new List<Star>();
		// Also true when no coin was ever added.
		return !starList.Exists(obj => true == obj.enable);
	}

	static IEnumerator StarMove(Star star)
	{
		var originalPos = star.transform.position;
		var targetPos = star.targetPos;
		var different = targetPos - originalPos;
		Renderer[] renderers = star.transform.GetComponentsInChildren<Renderer>();
		Array.Sort<Renderer>(renderers, (Renderer x, Renderer y) => { return x.name.CompareTo(y.name); });
		for(int i = 1; i <= 20; ++i)
		{
			yield return new WaitForSeconds(0.025f);
			// DeleteAll may have destroyed the coin during its flight.
			if(star.transform == null) break;
			// Frames cycle through the sorted renderers: with 4 renderers, steps 1 to 20 show 0,
			// 1, 2, 3, 0, and so on.
			int index = (i-1)%renderers.Length;
			for(int j = 0; j < renderers.Length; ++j)
			{
				renderers[j].enabled = (j == index); //DisplayRenderers
			}
			
			// Cubic ease-in: at step 10 the coin has covered 0.5^3 = 0.125 of the way, and it
			// reaches the target exactly at step 20.
			star.transform.position = originalPos + different * Mathf.Pow(i/20.0f, 3); //DisplayWithMove 
		}
		if(star.transform != null){
			foreach(Renderer renderer in renderers){
				renderer.enabled = false;
			}			
			star.enable = false;
		}
		// Runs even when the flight was cut short because the coin was destroyed.
		star.ReachTarget(star.amount); //ExecuteAwardFunction
	}
}
