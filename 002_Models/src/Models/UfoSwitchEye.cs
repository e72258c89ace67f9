/*
 * Drives a UFO's eyes: Init wraps each descendant whose name contains Eye, and Update opens one
 * eye every switchTime seconds while closing the rest. Hits accepted by the base BeingHit are
 * broadcast to every eye, which swaps its renderers between normal, hit and damaged looks by the
 * UFO's health.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Models
{
	public class UfoSwitchEye : UfoFeature
	{
		private float timer;
		private int currentEyeIndex = -1;

		private Eye[] eyes;

		private UfoSwitchEyeProperty property {
			get { return (UfoSwitchEyeProperty)base.property; }
		}

		override public void Init (Ufo _ufo, ActionEndListener _listener, Property _property) {
			base.Init(_ufo, _listener, _property);
			
			Transform[] trans = ufo.GetComponentsInChildren<Transform> ();
			List<Transform> temp = new List<Transform> ();
			foreach (var t in trans) {
				if (t.name.Contains ("Eye"))
					temp.Add (t);
			}

			eyes = new Eye[temp.Count];
			for (int i = 0; i < temp.Count; i ++) {
				eyes [i] = new UfoSwitchEye.Eye (ufo, temp [i]);
				hitEyes += eyes [i].BeingHit;
			}
		}

		public override void Update()
		{
			if (ufo.camMain == null || ufo.status != IngameManager.Status.Playing)
				return;
			
			timer -= Time.deltaTime;
			
			if (timer < 0)
			{
				timer = property.switchTime;
				// The first pick is any eye; later picks exclude the open one, e.g. with three
				// eyes and eye 1 open, index 1 of [0, 2] maps back to eye 2.
				if (currentEyeIndex == -1)
					currentEyeIndex = UnityEngine.Random.Range( 0, eyes.Length );
				else {
					List<Eye> es = new List<Eye>( eyes );
					es.Remove( eyes[currentEyeIndex] );
					
					currentEyeIndex = UnityEngine.Random.Range(0, es.Count);
					currentEyeIndex = System.Array.IndexOf<Eye>(eyes, es[ currentEyeIndex ]);
				}
				for (int i = 0; i < eyes.Length; i ++)
				{
					if (i == currentEyeIndex)
					{
						eyes[i].transform.animation.Play("EyeOpen");
					}
					else if (eyes[i].transform.localScale.x != 0)
					{
						eyes[i].transform.animation.Play("EyeClose");
					}
				}
			}
		}
		
		public override void Destroy()
		{
			Destroy(this);
		}

		private class Eye {
			public Transform transform;

			private Ufo ufo;
			
			private Renderer rendNormal;
			private Renderer rendIdle;
			private Renderer rendBeingHit;
			private Renderer rendDamaged;
			
			public Eye(Ufo ufo, Transform tran)
			{
				Renderer[] rens = tran.GetComponentsInChildren<Renderer>();
				foreach (Renderer ren in rens)
				{
					switch (ren.name) {
						case "Damage":
							rendDamaged = ren;
							break;
						case "Hit":
							rendBeingHit = ren;
							break;
						case "idle":
							rendIdle = ren;
							break;
					}
				}
				
				this.transform = tran;
				this.ufo = ufo;
				BeingHit(false);
			}
			
			public void BeingHit(bool hit)
			{
				// Half health is the switch: max 10 with hp 5 keeps the idle look, hp 4 shows the
				// damaged one.
				if (ufo.hp >= ufo.GetMaxHp() / 2f)
				{
					rendNormal = rendIdle;
					rendDamaged.enabled = false;
				}
				else 
				{
					rendNormal = rendDamaged;
					rendIdle.enabled = false;
				}
				
				// A hit hides the normal renderer and shows the hit one; false restores them.
				rendNormal.enabled = !hit;
				rendBeingHit.enabled = hit;
			}
		}

		/// <summary>
		/// Starts as a no-op so calling it is valid before Init subscribes the eyes.
		/// </summary>
		private Action<bool> hitEyes = eye => {};

		public override bool BeingHit(bool hit) {
			bool b = base.BeingHit(hit);
			if (b) {
				hitEyes(hit);
			}
			return b;
		}
	}
}
