/*
 * Extends Feature's setup with the owning Human, which subclasses read in Update, so Init must run
 * first.
 */
using UnityEngine;

namespace Models
{
	[RequireComponent(typeof(Human))]
	public abstract class HumanFeature : Feature
	{
		protected Human human;

		public virtual void Init (Human human, ActionEndListener listener, Property prop) {
			base.Init(listener, prop);
			this.human = human;
		}
		
	}
}
