/*
 * Shows a human as one of five child bodies picked from its health, and runs its behaviours, which
 * are HumanFeature components, from its own Update. Start collects the bodies and a detector
 * collider. On the first playing frame hp is set to maxHp, which shows a body and moves the
 * detector onto that body's head. At zero health the last body is shown and the object is
 * destroyed a second later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace Models
{
	public class Human : Model
	{
		/// <summary>
		/// The slot is the number after "step" minus one; slot 4 is the dead body.
		/// </summary>
		GameObject[] bodys;
		GameObject currentBody;
		GameObject detectCollider;

		private HumanFeature[] _features;
		public override float hp
		{
			get
			{
				return base.hp;
			}
			set
			{
				// hp cannot change before Start fills bodys, or once the dead body is shown.
				if (bodys == null) return;
				
				if (currentBody == bodys[4]) return;
				
				if (value > 0)
				{
					// Example with maxHp 100: dropping from 100 to 40 picks bodys[3], since 40 is
					// not above 50, while rising to 60 picks bodys[0].
					if (hp > value)
					{
						base.hp = value;
						if (value > maxHp / 2.0f)
							currentBody = bodys[1];
						else
							currentBody = bodys[3];
						AssignDetectorToCurrentBody();
					}
					else
					{
						base.hp = value;
						currentBody = bodys[(hp > maxHp / 2f) ? 0 : 2];
						AssignDetectorToCurrentBody();
					}
				}
				else
				{
					base.hp = value;
					this.currentBody = bodys[4];
					AssignDetectorToCurrentBody();
					StartCoroutine(ChangeAnimation(true));
				}
			}
		}
		
		void AssignDetectorToCurrentBody()
		{
			foreach (GameObject go in bodys)
			{
				go.SetActive(go ==  currentBody);
			}
			
			// The detector moves only when it is not already under the new body. It goes to the
			// child named Head, searched among inactive children too, with its local offset and
			// rotation reset to zero.
			if (!detectCollider.transform.IsChildOf(currentBody.transform))
			{
				Transform[] ts = currentBody.GetComponentsInChildren<Transform>(true);
				detectCollider.transform.parent = Array.Find(ts, (Transform t) => t.name == "Head");
				detectCollider.transform.localPosition = Vector3.zero;
				detectCollider.transform.localEulerAngles = Vector3.zero;
			}
		}
		
		IEnumerator ChangeAnimation(bool destroy)
		{
			if (destroy)
			{
				yield return new WaitForSeconds(1f);
				Destroy(gameObject);
			}
		}


		void Start()
		{
			bodys = new GameObject[5];
			foreach (Transform t in this.transform) {
				if (t.name == "collider")
				{
					detectCollider = t.gameObject;
				}
				else if (t.name.StartsWith("step"))
				{
					// A child named step3 fills slot 2; int.Parse throws if the suffix is not a
					// number.
					bodys[int.Parse(t.name.Replace("step", string.Empty)) - 1] = t.gameObject;
					t.gameObject.SetActive(false);
				}
			}
			StartCoroutine(StartRotation());
			Invoke("Shout", UnityEngine.Random.Range(0f, 20f));
		}
		
		IEnumerator StartRotation()
		{
			float randomValue = Mathf.FloorToInt(UnityEngine.Random.value * 2);
			float originalAngle = Mathf.RoundToInt(((randomValue * 2f) - 1f) * 90f);
			float targetAngle = (randomValue - 1f) * 180f;
			float different = targetAngle - originalAngle;
			// Three steps 1/30 s apart ease in by (i/3)^2, so a turn starting at 90 passes 80 and
			// 50 and ends at 0.
			for (int i = 1; i <= 3; i++)
			{
				yield return new WaitForSeconds(1f / 30f);
				this.transform.rotation = Quaternion.Euler(new Vector3(0f, originalAngle + (different * Mathf.Pow(((float)i) / 3f, 2f)), 0f));
			}
		}

		protected void Update()
		{
			if (IngameManager.instance.statusCurrent != IngameManager.Status.Playing) return;
			
			for (int i = features.Length - 1; i >= 0; i--)
			{
				features[i].Update();
			}
			
			// The first playing frame has no body yet. Setting hp from 0 to maxHp takes the rising
			// branch and shows bodys[0].
			if (currentBody == null)
				hp = maxHp;
			
			if (features.Length == 0)
				AddFeature(typeof(HumanMove), new HumanMoveProperty( 0.03f*100, 0.05f*100 ));
		}

		protected HumanFeature[] features
		{
			get
			{
				if (_features == null)
					_features = new HumanFeature[0];
				return _features;
			}
			set
			{
				_features = value;
			}
		}
		
		public bool AddFeature(Type type, Property property)
		{
			if (!typeof(HumanFeature).IsAssignableFrom(type) ) return false;
			// Refuses once dead. Before the first body is chosen hp is 0 but currentBody is null,
			// which lets Create add HumanMove.
			if (hp <= 0 && currentBody != null) return false;
			
			HumanFeature feature = null;
			// A second feature of the same exact type is not added and the call returns false;
			// types other than HumanMove and HumanSuck return false too.
			if (!Array.Exists(features, (HumanFeature fea) => fea.GetType() == type))
			{
				if (type == typeof(HumanMove))
				{
					if (currentBody != null)
					{
						
						currentBody = bodys[(hp > maxHp / 2f) ? 0 : 2];
						AssignDetectorToCurrentBody();
					}
					
					feature = this.gameObject.AddComponent<HumanMove>();
					feature.Init(this, null, (HumanMoveProperty)property);
				}
				else if (type == typeof(HumanSuck))
				{
					feature = this.gameObject.AddComponent<HumanSuck>();
					feature.Init(this, null, null);
				}
			}
			
			if (feature != null)
			{
				// Update drives the features, so the engine must not update them a second time.
				feature.enabled = false;
				List<HumanFeature> list = new List<HumanFeature>(features);
				list.Add(feature);
				features = list.ToArray();
				list = null;
				return true;
			}
			return false;
		}
		
		public bool RemoveFeature(Type type)
		{
			// Removes every feature of exactly this type and returns true even when none matched;
			// refuses once hp is zero or less.
			if (!typeof(HumanFeature).IsAssignableFrom(type) || hp <= 0) return false;
			
			List<HumanFeature> list = new List<HumanFeature>(features);
			for (int i = list.Count - 1; i >= 0; i--)
			{
				HumanFeature feature = list[i];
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
		
		public HumanFeature getFeature<T>()
		{
			return Array.Find(features, (HumanFeature f) => f.GetType() == typeof(T));
		}
		
		
		/// <summary>
		/// Reschedules itself with a new random delay of 0 to 20 s.
		/// </summary>
		void Shout()
		{
			AudioPlayer.PlaySFX(AudioPlayer.Clip.HumanShout);
			Invoke("Shout", UnityEngine.Random.Range(0f, 20f));
		}
		
		/// <summary>
		/// Returns null when the prefab is missing. maxHp is set after HumanMove is added, and
		/// before the first Update sets hp from it.
		/// </summary>
		public static Human Create(Camera cam)
		{
			Transform trans = ResourcesManager.Load<Transform>("Prefabs/Model/Human/human2");
			if (trans == null) return null;
			
			Transform target = Instantiate(trans) as Transform;
			Human human = target.gameObject.AddComponent<Human>();
			human.AddFeature(typeof(HumanMove), new HumanMoveProperty( 0.03f*100, 0.05f*100 ));
			human.camMain = cam;
			human.maxHp = 100;
			return human;
		}
	}
}
