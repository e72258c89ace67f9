/*
 * Forwards this object's trigger enter, exit and stay callbacks to one assignable receiver, tagged
 * with a Status; with no receiver set, the events are dropped.
 */
using UnityEngine;

public class ColliderTransfer : MonoBehaviour
{
	public enum Status
	{
		Enter = 0,
		Exit = 1,
		Stay = 2,
	}

	public delegate void TriggerReceiver(Collider other, Status status);

	public TriggerReceiver receiver;

	void OnTriggerEnter(Collider other)
	{
		if (receiver != null)
			receiver(other, Status.Enter);
	}

	void OnTriggerExit(Collider other)
	{
		if (receiver != null)
			receiver(other, Status.Exit);
	}

	void OnTriggerStay(Collider other)
	{
		if (receiver != null)
			receiver(other, Status.Stay);
	}
}
