/*
 * Runs a ufo whose health picks which body renderer is shown, with a hit renderer swapped in
 * briefly on damage. Its behaviours are UfoFeature components, chosen by Create from the ufo type.
 * Create calls InitRender before the first hp assignment, because the hp setter indexes the idle
 * renderers. Every hp change reaches each feature through BeingHit, and damage also calls the
 * die-check callback given to Create.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Plugins.Json;
using System;

namespace Models
{
	public class Ufo : Model
	{
		private Renderer renderDie; // transform of Ufo when destroy
		private Renderer renderHit; // transform of Ufo when beign hit
		private Renderer renderNormal; // transform of Ufo normal

		/// <summary>
		/// Array renders body
		/// </summary>
		private Renderer[] renderIdles; 

		
		private UfoFeature[] _features;
		private static UfoData[] ufosData;

		/// <summary>
		/// Starts as a no-op so BeingHit can call it before Create assigns the real callback.
		/// </summary>
		private Action<Ufo> UfoCheckDie = new Action<Ufo>((Ufo ufo) => { });


		public Vector3 position
		{
			get
			{
				if (renderNormal == null) return Vector3.zero;
				return renderNormal.transform.position; 
			}
		}
		
		public override float hp
		{
			get
			{
				return base.hp;
			}
			set
			{
				float currentHP = hp;
				base.hp = Mathf.Max(0f, value);
				
				// if ScaleToNormal is running
				// it must be stop
				StopCoroutine("ScaleToNormal");
	           
				// set body for ufo, if hp changed
				if (value > currentHP)
				{
					// Any rise in hp also raises maxHp to match, so the first assignment from 0 in
					// Create sets full health. The base body is chosen here, but its enabled flag
					// is left as is.
					this.maxHp = value;
					renderNormal = renderIdles[0];
				}
				else
				{
					// Example with 3 idle renderers and maxHp 90: each holds 30 hp. hp 50 gives 3
					// - ceil(1.67) = 1, hp 90 gives 0, and hp 0 gives 3, which is pulled back to
					// 2.
					int step = this.renderIdles.Length - Mathf.CeilToInt(hp / (maxHp / this.renderIdles.Length));
					// hp = 0 is last render
					if (step == this.renderIdles.Length) step--;
	                
					for (int i = 0; i < this.renderIdles.Length; i++)
						this.renderIdles[i].enabled = (i == step);
	                	
					renderNormal = renderIdles[step];
				}

				

				// The hit renderer shows only when hp dropped. ScaleToNormal clears it five fixed
				// steps later, and restarting it here keeps a single pending reset.
				BeingHit(currentHP > hp);
				StartCoroutine("ScaleToNormal");

			}
		}

	    private IEnumerator ScaleToNormal()
	    {
			yield return new WaitForSeconds(Time.fixedDeltaTime * 5 );
			BeingHit(false);
		}

	    protected UfoFeature[] features
		{
			get
			{
				// On first use this takes any UfoFeature components already on the object; later
				// adds append to this array.
				if (_features == null)
					_features = GetComponents<UfoFeature>();
				return _features;
			}
			set
			{
				_features = value;
			}
		}

		void Start()
		{
			BeingHit(false);
		}
		
		protected void Update()
		{
			
		}

	    
		public void Destroy()
		{
			// Each RemoveFeature call drops every feature of that type, so the array shrinks on
			// every pass and the loop ends.
			while (features.Length > 0)
				RemoveFeature(features[0].GetType());
				
			Collider[] cols = GetComponentsInChildren<Collider>();
			foreach (Collider col in cols)
				Destroy(col);

	        StopCoroutine("ScaleToNormal");
			
	        foreach (Renderer r in renderIdles)
	            r.enabled = false;
	        
	        renderHit.enabled = false;
			renderDie.enabled = true;
			Destroy(this.gameObject, 0.5f);
		}

		public void InitRender()
		{
			List<Renderer> temp = new List<Renderer>();
			Renderer[] renders = GetComponentsInChildren<Renderer>();
			foreach (Renderer r in renders)
			{
				switch (r.name)
				{
					case "Body": temp.Add(r); break;
					case "BodyHit": renderHit = r; break;
					case "BodyDestroy": renderDie = r; break;
					case "BodyDamage": temp.Add(r); break;
				default:
					{
						if(r.name.StartsWith("BodyDamage"))
							temp.Add(r);
						break;
					}
				}
			}
			
			// Sorting by name puts Body before every BodyDamage name, so slot 0 is the undamaged
			// body. The comparison is by string, so BodyDamage10 would come before BodyDamage2.
			temp.Sort((Renderer x, Renderer y) => x.name.CompareTo(y.name));
			renderIdles = temp.ToArray();
		}

		public bool AddFeature(Type type, Property property)
		{
			if (!typeof(UfoFeature).IsAssignableFrom(type)) return false;
			
			UfoFeature feature = null;
			// Dispatch is on the exact type, and the property is cast to the matching class, so a
			// property of another class throws. An unlisted UfoFeature type returns false, and
			// duplicates are not refused.
			if (type == typeof(UfoMove))
			{
				feature = this.gameObject.AddComponent<UfoMove>();
				feature.Init(this, null, (UfoMoveProperty)property);
			}
			else if (type == typeof(UfoNormalSuck))
			{
				feature = this.gameObject.AddComponent<UfoNormalSuck>();
				feature.Init(this, null, (UfoNormalSuckProperty)property);
			}
			else if (type == typeof(UfoTransportSuck))
			{
				feature = this.gameObject.AddComponent<UfoTransportSuck>();
				feature.Init(this, null, (UfoTransportSuckProperty)property);
			}
			else if (type == typeof(UfoSwitchSuck))
			{
				feature = this.gameObject.AddComponent<UfoSwitchSuck>();
				feature.Init(this, null, (UfoSwitchSuckProperty)property);
			}
			else if (type == typeof(UfoShakeSuck))
			{
				feature = this.gameObject.AddComponent<UfoShakeSuck>();
				feature.Init(this, null, (UfoShakeSuckProperty)property);
			}
			else if (type == typeof(UfoSwitchEye))
			{
				feature = this.gameObject.AddComponent<UfoSwitchEye>();
				feature.Init(this, null, (UfoSwitchEyeProperty)property);
			}
			
			if (feature != null)
			{
				List<UfoFeature> list = new List<UfoFeature>(features);
				list.Add(feature);
				features = list.ToArray();
				list = null;
				return true;
			}
			return false;
		}
		
		public bool RemoveFeature(Type type)
		{
			// Returns true for any UfoFeature type, whether or not a feature was found.
			if (!typeof(UfoFeature).IsAssignableFrom(type)) return false;
			
			List<UfoFeature> list = new List<UfoFeature>(features);
			for (int i = list.Count - 1; i >= 0; i--)
			{
				UfoFeature feature = list[i];
				if (feature.GetType() == type)
				{
					list.Remove(feature);
					feature.Destroy();
					feature = null;
				}
			}
			features = list.ToArray();
			list = null;
			
			return true;
		}
		
		public UfoFeature getFeature<T>()
		{
			// Also matches a feature whose direct base class is T, so getFeature<UfoSuck>() finds
			// a UfoTransportSuck.
			return Array.Find(features, (UfoFeature f) => f.GetType().BaseType == typeof(T) || f.GetType() == typeof(T));
		}
		
		public UfoFeature[] getAllFeatures()
		{
			return features;
		}

	    void BeingHit(bool hit)
	    {
	        if (hp > 0 )
	        {
	            renderNormal.enabled = !hit;
	            renderHit.enabled = hit;
	        }

			Array.ForEach(features, (UfoFeature f) => f.BeingHit(hit));
			if (hit) UfoCheckDie(this);
		}


		/// <summary>
		/// Touching the object named FloorTrigger removes movement on enter, stay or exit; later
		/// calls find nothing to remove.
		/// </summary>
		void OnTriggerEnter(Collider other)
		{
			if (other.name == "FloorTrigger")
				RemoveFeature(typeof(UfoMove));
		}

		void OnTriggerStay(Collider other)
		{
			if (other.name == "FloorTrigger")
				RemoveFeature(typeof(UfoMove));
		}
		
		void OnTriggerExit(Collider other)
		{
			if (other.name == "FloorTrigger")
				RemoveFeature(typeof(UfoMove));
		}
		
		public static UfoData[] GetDatas()
		{
			// Loaded once and cached in a static that all ufos share.
			if (ufosData == null)
			{
				TextAsset txt = ResourcesManager.Load<TextAsset>("Data/ufodata");
				ufosData = JsonInterface.DeserializeObject<UfoData[]>(txt.text);
			}

			return ufosData;
		}
		
		public static Ufo Create(int type, Camera cam, UfoSuck.SuckReceiver receiver, Action<Ufo> ufoCheckDie)
		{
			Transform trans = ResourcesManager.Load<Transform>("Prefabs/Model/Ufo/ufo" + type);
			if (trans == null) return null;
			
			UfoData data = Array.Find(GetDatas(), (UfoData d) => d.id == type);
			if (data == null) return null;
				
			Transform target = Instantiate(trans) as Transform;
			Ufo ufo = target.gameObject.AddComponent<Ufo>();
			ufo.camMain = cam;
			ufo.UfoCheckDie = ufoCheckDie;
	        
			ufo.InitRender();
			ufo.hp = data.hp;
			ufo.speed = data.speed;
			
			// Types 3 and 6 get only the transport suck, with no UfoMove; unlisted types get no
			// features.
			switch (type)
			{
			case 1:
			case 2:
			case 5:
			case 8:
			case 9:
			case 10:
			case 12:
				{
					ufo.AddFeature(typeof(UfoMove), new UfoMoveProperty(data.speed));
					ufo.AddFeature(typeof(UfoNormalSuck), new UfoNormalSuckProperty(data.suckTime, null, receiver));
				}
				break;
			case 3:
			case 6:
				{
					ufo.AddFeature(typeof(UfoTransportSuck), new UfoTransportSuckProperty(data.suckTime, data.speed, data.refreshMove, type, null, receiver));
				}
				break;
			case 4:
			case 7:
				{
					ufo.AddFeature(typeof(UfoMove), new UfoMoveProperty(data.speed));
					ufo.AddFeature(typeof(UfoSwitchSuck), new UfoSwitchSuckProperty(data.suckTime, null, receiver));
				}
				break;
			case 11:
				{
					ufo.AddFeature(typeof(UfoMove), new UfoMoveProperty(data.speed));
					ufo.AddFeature(typeof(UfoShakeSuck), new UfoShakeSuckProperty(data.suckTime, null, receiver));
				}
				break;
			case 13:
				{
					// The switch time comes from refreshMove, the same field that types 3 and 6
					// use as their transfer interval.
					ufo.AddFeature(typeof(UfoSwitchEye), new UfoSwitchEyeProperty(data.refreshMove));
					// Move, Normal Suck
					ufo.AddFeature(typeof(UfoMove), new UfoMoveProperty(data.speed));
					ufo.AddFeature(typeof(UfoNormalSuck), new UfoNormalSuckProperty(data.suckTime, null, receiver));
				}
				break;
			}

			return ufo;
		}
	}
}
