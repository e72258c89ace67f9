/*
 * Base component for UFO and human behaviours: Init stores an end callback and a Property config,
 * and subclasses reach the config through the protected property.
 */
using UnityEngine;

namespace Models
{
	public abstract class Feature : MonoBehaviour
	{
		public delegate void ActionEndListener (UfoFeature ufoFeature);

		protected ActionEndListener listener;
		private Property _property;

		protected Property property {
			get { return _property; }
		}

		public abstract void Update ();
		public abstract void Destroy ();

		public virtual void Init (ActionEndListener listener, Property prop) {
			this.listener = listener;
			_property = prop;
		}
	}
}
