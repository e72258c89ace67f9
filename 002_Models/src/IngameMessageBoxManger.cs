/*
 * Shows in-game banner messages (a wave number or a warning) under a camera and animates them by
 * swinging them around the x axis. A banner swings in from 90 to 0 degrees, stays, then swings
 * back out to 90 and is destroyed. The Display methods instantiate a prefab and add a record to
 * the list. Update must be called each frame: it drives that rotation state machine and the wave
 * countdown. At most one warning exists at a time, and Clear destroys every banner.
 */
using System.Collections.Generic;
using UnityEngine;
using KGui;

public class IngameMessageBoxManger
{
	enum Type {
		Wave,
		Warning,
	};
	
	/// <summary>
	/// Holds one banner's transform, its animation phase and its remaining display time; a time of
	/// -1 means the banner never times out on its own.
	/// </summary>
	class MessageObject {
		/// <summary>
		/// The countdown starts at creation and runs during the swing-in too, so a wave banner
		/// begins leaving 3 seconds after it is displayed.
		/// </summary>
		const float WaveTimeOut = 3.0f;

		public enum Status {
			In,
			Stay,
			Out,
		};
		
		public Type type;
		public Transform transform;
		public Camera camera;
		public Status status;
		public float time;
		
		public MessageObject(Type type, Transform transform, Camera camera) {
			this.type = type;
			this.transform = transform;
			this.camera = camera;
			this.status = Status.In;
			switch(this.type) {
				case Type.Wave:
					this.time = WaveTimeOut;
					break;
				default:
					this.time = -1.0f;
					break;
			}
		}
	};
	
	List<MessageObject> list;
	
	public IngameMessageBoxManger()
	{
		list = new List<MessageObject>();
	}
	
	public void DisplayWave(int wave, Camera camera)
	{
		Transform backgroundPrefab = ResourcesManager.Load<Transform>("Prefabs/GUI/IngameMessageWave");
		Transform background = Object.Instantiate(backgroundPrefab) as Transform;
		TextMesh text = background.GetComponentInChildren<TextMesh>();
		text.text = wave.ToString();
		
		MessageObject obj = new MessageObject(Type.Wave, background, camera);
		list.Add(obj);
		
		KGuiBase.InitUnder(camera, background);
		// Starting at x = 90 lets the In phase of Update swing the banner down to 0.
		background.rotation = Quaternion.Euler(new Vector3(90.0f, 180.0f, 0.0f));
	}
	
	public void DisplayWarning(Camera camera)
	{
		// A repeat call never makes a second warning: it reuses the existing one.
		MessageObject obj = list.Find(message => message.type == Type.Warning);
		if (obj == null) {
			Transform backgroundPrefab = ResourcesManager.Load<Transform>("Prefabs/GUI/IngameMessageWarning");
			Transform background = Object.Instantiate(backgroundPrefab) as Transform;
			obj = new MessageObject(Type.Warning, background, camera);
			list.Add(obj);

			KGuiBase.InitUnder(camera, background);
			background.rotation = Quaternion.Euler(new Vector3(90.0f, 180.0f, 0.0f));
		} else if (obj.status == MessageObject.Status.Out) {
			obj.status = MessageObject.Status.In;
		}
	}
	
	public void RemoveWarning()
	{
		MessageObject obj = list.Find(message => message.type == Type.Warning);
		if (obj != null) {
			obj.status = MessageObject.Status.Out;
		}
	}
	
	public void Clear()
	{
		if(list != null)
		{
			// This runs backwards because RemoveMessage shrinks the list on each step.
			for(int k = list.Count - 1; k >= 0; k--)
			{
				RemoveMessage(list[k]);
			}
		}
	}
	
	public void Update()
	{	
		for(int i = list.Count - 1; i >= 0; --i) {
			MessageObject obj = list[i];
			// A transform destroyed elsewhere compares equal to null in Unity, so its record is
			// simply dropped.
			if (obj.transform == null) {
				list.Remove(obj);
				continue;
			}

			switch (obj.status) {
			case MessageObject.Status.In: {
				Vector3 eulerAngle = obj.transform.eulerAngles;
				// The swing rate is 180 degrees per second, so a full swing takes 0.5 s; at 60 fps
				// that is 3 degrees per frame. The clamp lets the angle land on exactly 0 or 90,
				// which the equality checks rely on.
				eulerAngle.x = Mathf.Clamp(eulerAngle.x - 90.0f * Time.deltaTime * 2f, 0.0f, 90.0f);
				obj.transform.eulerAngles = eulerAngle;
				if (eulerAngle.x == 0.0f) {
					obj.status = MessageObject.Status.Stay;
				}
				break;
			} case MessageObject.Status.Out: {
				Vector3 eulerAngle = obj.transform.eulerAngles;
				eulerAngle.x = Mathf.Clamp(eulerAngle.x + 90.0f * Time.deltaTime * 2f, 0.0f, 90.0f);
				obj.transform.eulerAngles = eulerAngle;
				if (eulerAngle.x == 90.0f) {
					RemoveMessage(obj);
					// This skips the timer step for a record that has just left the list.
					continue;
				}
				break;
			}
			}

			switch (obj.type) {
			case Type.Wave:
				// The time > 0 guard means warnings (-1) never count down, and an expired wave is
				// switched to Out only once.
				if (obj.time > 0.0f) {
					obj.time -= Time.deltaTime;
					if (obj.time < 0.0f) {
						obj.status = MessageObject.Status.Out;
					}
				}
				break;
			}
		}
	}

	private void RemoveMessage(MessageObject messageObj)
	{
		if (messageObj.transform != null) {
			Object.Destroy(messageObj.transform.gameObject);
		}
		list.Remove(messageObj);
	}
}
