/*
 * Each frame wakes the Rigidbody and sets its angular velocity to Speed radians per second about
 * world Y.
 */
using UnityEngine;

public class spin : MonoBehaviour {
	public float Speed = 45f;

	void Start () {
	}

	void Update () {
		Rigidbody body = GetComponent<Rigidbody> ();
		body.WakeUp ();
		body.angularVelocity = new Vector3 (0f, Speed, 0f);
	}
}
