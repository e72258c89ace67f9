/*
 * Declares the shared base for humans and ufos, which holds health, speed, the camera and a view
 * of the game status. It also declares the Property parameter objects that AddFeature hands to
 * each feature's Init.
 */
using UnityEngine;

namespace Models
{
	public abstract class Model : MonoBehaviour
	{
		protected float maxHp;
		public float speed;
		
		
		private float _hp;
		/// <summary>
		/// Virtual so Human and Ufo can swap bodies or renderers whenever hp is set; the base
		/// stores the raw value with no clamping.
		/// </summary>
		public virtual float hp { get { return _hp; } set { _hp = value; } }
		[HideInInspector] public Camera camMain;
		
		/// <summary>
		/// Reads the shared IngameManager on each access, so it follows the current game state.
		/// </summary>
		public IngameManager.Status status { get { return IngameManager.instance.statusCurrent; } }
		
		public float GetMaxHp() { return maxHp; }
	}

	public class HumanMoveProperty : Property
	{
		public readonly float timeLoopMin;
		public readonly float timeLoopMax;

		/// <summary>
		/// Human passes 3 and 5 here.
		/// </summary>
		public HumanMoveProperty(float timeLoopMin, float timeLoopMax )
		{
			this.timeLoopMin = timeLoopMin;
			this.timeLoopMax = timeLoopMax;
		}
	}

	public abstract class Property
	{
		
	}

	public class UfoMoveProperty : Property
	{
		public readonly float timeToEnd;
		
		public UfoMoveProperty(float _timeToEnd)
		{
			timeToEnd = _timeToEnd;
		}
	}

	public class UfoNormalSuckProperty : UfoSuckProperty
	{

		public UfoNormalSuckProperty(float suckTime, Human target, UfoSuck.SuckReceiver receiver) 
            : base(suckTime, target, receiver)
		{
		 
		}
	}

	public class UfoShakeSuckProperty : UfoSuckProperty
	{
		public UfoShakeSuckProperty(float suckTime, Human target, UfoSuck.SuckReceiver receiver) 
            : base(suckTime, target, receiver)
		{
		
		}
	}
	
	public abstract class UfoSuckProperty : Property
	{
		public readonly float suckTime;
		public readonly UfoSuck.SuckReceiver receiver;
		/// <summary>
		/// Not readonly, unlike the other fields, so the target can be set after construction;
		/// Ufo.Create passes null.
		/// </summary>
		public Human target;

		public UfoSuckProperty(float suckTime, Human target, UfoSuck.SuckReceiver receiver)
		{
			this.suckTime = suckTime;
			this.receiver = receiver;
			this.target = target;
		}
	}

	public class UfoSwitchEyeProperty : Property
	{
		public readonly float switchTime;
		
		public UfoSwitchEyeProperty(float _switchTime)
		{
			switchTime = _switchTime;
		}
	}

	
	public class UfoSwitchSuckProperty : UfoSuckProperty
	{
		public UfoSwitchSuckProperty(float suckTime, Human target, UfoSuck.SuckReceiver receiver) 
            : base(suckTime, target, receiver)
		{
			
		}
	}

	public class UfoTransportSuckProperty : UfoSuckProperty
	{
		public readonly float transferInterval;
		public readonly float speed;
		/// <summary>
		/// Holds the int ufo type as a float; UfoTransportSuck uses it to build the animation
		/// clip's resource name.
		/// </summary>
		public readonly float ufoType;

		public UfoTransportSuckProperty(float suckTime, float speed, float transferInterval, int ufoType , Human target, UfoSuck.SuckReceiver receiver) 
            : base(suckTime, target, receiver)
		{
			this.transferInterval = transferInterval;
			this.speed = speed;
			this.ufoType = ufoType;
		}
	}

}
