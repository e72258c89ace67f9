/*
 * Destroys the object five seconds after its first collision; later collisions do not restart the
 * count.
 */
using UnityEngine;

public class Star : MonoBehaviour
{
	private bool startCount;
	private float time = 5f;

	void Update()
	{
		if (!startCount) return;

		time -= Time.deltaTime;
		if (time <= 0)
			Destroy(gameObject);
	}

	void OnCollisionEnter(Collision other)
	{
		startCount = true;
	}
}
