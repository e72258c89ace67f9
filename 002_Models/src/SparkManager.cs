/*
 * Pools hit-spark effects in a static list shared by all callers. AddSpark reuses a spark that is
 * not enabled or instantiates one from a prefab, with a material chosen by the basic-attack level
 * at creation. It then places the spark, gives all its children one random z rotation, plays the
 * hit sound and starts a coroutine on the given behaviour that hides it after FIXED_TIME.
 * DeleteAll destroys every spark object and empties the list. UpdateSparks hides sparks by frame
 * time and drops entries whose objects are gone.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class SparkManager {
	class Spark {
		public static readonly float FIXED_TIME = 0.2f;
		public Transform transform;
		public bool enable;
		public float time;
		public Spark(Transform transform, bool enable = true) {
			this.transform = transform;
			this.enable = enable;
		}
	}

	/// <summary>
	/// Created lazily by whichever static method runs first.
	/// </summary>
	static List<Spark> sparkList = null;

	public static void AddSpark(Vector3 pos, MonoBehaviour behaviour) {
		if (sparkList == null) sparkList = new List<Spark>();
		Spark spark = sparkList.Find(obj => !obj.enable);
		if (spark == null) {
			Transform sparkPrefab = ResourcesManager.Load<Transform>("Prefabs/GUI/Spark");
			Transform transform = (UnityEngine.Object.Instantiate(sparkPrefab) as Transform);
			Transform sprite = transform.Find("Skill");
			// The material is set only when the spark is made, so a reused spark keeps the level
			// it was created with.
			sprite.renderer.material = Resources.Load("Materials/BasicSkill/Ingame/lv" + BasicAttackData.CurrentLevel(), typeof(Material)) as Material;
			spark = new Spark(transform);
			sparkList.Add(spark);
		}
		spark.time = Spark.FIXED_TIME;
		spark.transform.position = pos;
		float angle = UnityEngine.Random.value * 360;
		Transform[] transforms = spark.transform.GetComponentsInChildren<Transform>();
		foreach(Transform trans in transforms){
			trans.eulerAngles = new Vector3(trans.eulerAngles.x, trans.eulerAngles.y, angle);
		}
		Renderer[] renderers = spark.transform.GetComponentsInChildren<Renderer>();
		foreach(Renderer renderer in renderers){
			renderer.enabled = true;
		}
		spark.enable = true;

		// The coroutine hides the spark after FIXED_TIME; UpdateSparks would do the same, but
		// nothing calls it.
		behaviour.StartCoroutine(SparkCountDown(spark));
		AudioPlayer.PlaySFX(AudioPlayer.Clip.Hit, false);
	}
	public static void DeleteAll()
	{
		if (sparkList == null) sparkList = new List<Spark>();
		// Walks backwards so removing an entry does not shift entries not yet visited.
		for (int i = sparkList.Count-1 ; i >= 0; --i)
		{
			Spark spark = sparkList[i];
			if(spark != null)
			{
				if(spark.transform != null) {UnityEngine.Object.Destroy(spark.transform.gameObject);}
				sparkList.Remove(spark);
			}
		}
	}

	public static void UpdateSparks(float deltaTime)
	{
		if (sparkList == null) sparkList = new List<Spark>();
		for(int i = sparkList.Count - 1; i >= 0; --i){
			Spark spark = sparkList[i];
			if(spark.transform == null){ sparkList.Remove(spark); continue;}
			if(spark.enable){
				spark.time -= deltaTime;
				if(spark.time <= 0){
					Renderer[] renderers = spark.transform.GetComponentsInChildren<Renderer>();
					foreach(Renderer renderer in renderers){
						renderer.enabled = false;
					}
					spark.enable = false;
				}
			}
		}
	}

	static IEnumerator SparkCountDown(Spark spark){
		yield return new WaitForSeconds(Spark.FIXED_TIME);
		// Skips hiding if DeleteAll destroyed the spark during the wait.
		if(spark != null && spark.transform != null){
			Renderer[] renderers = spark.transform.GetComponentsInChildren<Renderer>();
			foreach(Renderer renderer in renderers){
				renderer.enabled = false;
			}			
			spark.enable = false;
		}
		
	}
}
