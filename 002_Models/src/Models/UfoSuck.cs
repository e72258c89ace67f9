/*
 * Shared base for UFO beams that pull a human: Init finds the child named Light, hooks its
 * colliders' trigger events to TriggerReceiver and hides it. The beam shows while the target is
 * inside those triggers, and each event for the target is passed on to property.receiver. The
 * target lives on the Property object, so whoever holds that object sees and sets the same target.
 */
using UnityEngine;
using System;

namespace Models
{
	public abstract class UfoSuck : UfoFeature
	{
		public delegate void SuckReceiver (UfoSuck sucker, Human human, SuckStatus status);
		
		public enum SuckStatus
		{
			Enter,
			Exit,
			Stay,
			Find
		}

		protected const float max = 1; // top
		protected const float min = 0.1f; // bot
		
		protected Transform tranLight;


		protected UfoSuckProperty property {
			get { return (UfoSuckProperty)base.property; }
		}

		public Human target {
			get { return property.target; }
			set { property.target = value; }
		}

		public float suckTime {
			get { return property.suckTime; }
		}

		override public void Init (Ufo _ufo, ActionEndListener _listener, Property _property) {
			base.Init(_ufo, _listener, _property);
			
			tranLight = Array.Find(
				ufo.GetComponentsInChildren<Transform> (),
				t => t.name == "Light"
			);

			foreach (var col in tranLight.GetComponentsInChildren<Collider>()) {
				ColliderTransfer ct = col.gameObject.AddComponent<ColliderTransfer> ();
				ct.receiver = TriggerReceiver;
			}

			foreach (var r in tranLight.GetComponentsInChildren<Renderer>()) {
				r.enabled = false;
			}
		}

		/// <summary>
		/// Removes the trigger forwarders so no more events reach this component once it is gone.
		/// </summary>
		override public void Destroy () {
			ColliderTransfer[] cts = tranLight.GetComponentsInChildren <ColliderTransfer> ();
			for (int i = cts.Length - 1; i >= 0; i--)
			   Destroy (cts [i]);

			foreach (var r in tranLight.GetComponentsInChildren<Renderer>()) {
				r.enabled = false;
			}

			Destroy(this);
		}

		private void TriggerReceiver (Collider other, ColliderTransfer.Status status) {
			if (target == null)
				return;
			// Triggers from anything outside the target's root hierarchy are ignored.
			if (other.transform.root != target.transform)
				return;
			switch (status) {
			case ColliderTransfer.Status.Enter:
				foreach (var r in tranLight.GetComponentsInChildren<Renderer>()) {
					r.enabled = true;
				}
				break;
			case ColliderTransfer.Status.Exit:
				foreach (var r in tranLight.GetComponentsInChildren<Renderer>()) {
					r.enabled = false;
				}
				break;
			default:
				foreach (var r in tranLight.GetComponentsInChildren<Renderer>()) {
					if (!r.enabled)
						r.enabled = true;
				}
				break;
			}
			// The cast maps by numeric value, so ColliderTransfer.Status must list Enter, Exit and
			// Stay in the same order as SuckStatus.
			property.receiver(this, target, (SuckStatus)status);
		}
	}
}
