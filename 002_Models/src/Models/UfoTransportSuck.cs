/*
 * Moves a ufo by jumps. Each frame it drifts a stored spot in viewport space toward the target.
 * When the interval runs out it plays the Transport clip forward, moves the ufo to that spot, then
 * plays the clip backward. Start sets the spot and the interval, and adds the Animation with its
 * clip if none exists.
 */
using UnityEngine;

namespace Models
{
	public class UfoTransportSuck : UfoSuck
	{
		protected float min;
		Vector3 tempPosition;
		float transferIntervalCount;

		bool isTransporting;
		float transportCount;


		UfoTransportSuckProperty property { get { return (UfoTransportSuckProperty)base.property; } }


		public float transferInterval { get { return property.transferInterval; } }
		public float speed { get { return property.speed; } }
		
		
		public override void Init (Ufo _ufo, Feature.ActionEndListener _listener, Property _property)
		{
			base.Init(_ufo, _listener, _property);
		}
		
		
		public void Start()
		{
			tempPosition = ufo.transform.position;
			transferIntervalCount = property.transferInterval;
			
			Animation anim = ufo.GetComponent<Animation>();
			if (anim == null)
			{
				anim = ufo.gameObject.AddComponent<Animation>();
				anim.playAutomatically = false;
				AnimationClip clip = ResourcesManager.Load<AnimationClip>("Prefabs/Model/Ufo/Animation/ufo" + property.ufoType);
				anim.AddClip(clip, "Transport");
				isTransporting = false;
			}
		}


		override public void Update()
		{
			if (tranLight == null || ufo.status != IngameManager.Status.Playing)
				return;
			
			if (this.target == null)
			{
				foreach (Renderer r in tranLight.GetComponentsInChildren<Renderer>())
					r.enabled = false;
				// With no target, the beam renderers are hidden and the receiver is asked with
				// Find on every frame.
				property.receiver(this, target, SuckStatus.Find);
				return;
			}

			if (isTransporting)
			{
				float counting = transportCount - Time.deltaTime;
				// This fires once, on the frame the count crosses from positive to zero. The phase
				// ends when the count falls a further clip length below zero.
				if (transportCount > 0 && counting <= 0)
				{
					ufo.transform.position = tempPosition;
					animation["Transport"].speed = -1;
					animation.Play("Transport");
				}
				else if (counting <= -animation["Transport"].length)
				{
					isTransporting = false;
					transferIntervalCount = transferInterval;
				}
				
				transportCount = counting;
			}
			else
			{

				// handle vertical move
				// a min is how far object can fit camera by vertical
				min = ufo.camMain.WorldToViewportPoint(target.transform.position + target.transform.up / 2.0f).y;
				
				// min, set just above, is the viewport height of a point half the target's up
				// vector above it. The spot falls by (1 - min) times property speed per second,
				// clamped to [min, 1]. With min 0.4, speed 0.5 and a 0.02 s frame, it drops 0.006.
				Vector3 ufoViewport = ufo.camMain.WorldToViewportPoint(tempPosition);
				
				// ufo fall 
				ufoViewport.y -= (1.0f - min) * property.speed * Time.deltaTime;
				// ufo can not by off camera
				ufoViewport.y = Mathf.Clamp(ufoViewport.y, min, 1.0f);
				
				
				// Handle horizontal move

				// hit position
				Vector3 targetViewport = ufo.camMain.WorldToViewportPoint(target.transform.position);

				Vector3 vec = ufoViewport;
				vec.x += (vec.x > targetViewport.x ? -1.0f : 1.0f) * ufo.speed * Time.deltaTime;
				// The Lerp halves the step, so x moves ufo.speed / 2 viewport widths per second
				// toward the target.
				vec = Vector3.Lerp(ufoViewport, vec, 0.5f);
				
				// ufoViewport keeps the depth from WorldToViewportPoint, so converting back keeps
				// the spot's distance from the camera.
				ufoViewport.x = vec.x;
				// ufo can not by off camera
				ufoViewport.x = Mathf.Clamp(ufoViewport.x, 0, 1.0f);
				
				// convert back to world position
				tempPosition = ufo.camMain.ViewportToWorldPoint(ufoViewport);
				
				transferIntervalCount -= Time.deltaTime;
				if (transferIntervalCount <= 0)
				{
					isTransporting = true;
					transportCount = animation["Transport"].length;
					animation["Transport"].speed = 1;
					animation.Play("Transport");
				}
			}
		}
		
	}
}
