/*
 * Base for UFO behaviours: Init stores the owning Ufo, and BeingHit accepts a hit only while that
 * Ufo is Playing, whatever hit says.
 */
using UnityEngine;

namespace Models
{
	[RequireComponent(typeof(Ufo))]
	public abstract class UfoFeature : Feature
	{
		private Ufo _ufo;
		public Ufo ufo { get { return _ufo; } }
		
		public virtual void Init (Ufo _ufo, ActionEndListener _listener, Property _property) {
			base.Init(_listener, _property);
			this._ufo = _ufo;
		}

		public virtual bool BeingHit (bool hit) {
			return ufo.status == IngameManager.Status.Playing;
		}

	}
}
