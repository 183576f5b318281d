/*
 * Wraps an object and moves it through its Transform directly, unlike RigidgoComponents, which
 * goes through the Rigidbody.
 */
using UnityEngine;

public class TransgoComponents {
	public GameObject gameObject;
	public Transform transform;

	public Vector3 position {
		get { return transform.position; }
	}

	public TransgoComponents (GameObject go) {
		gameObject = go;
		transform = go.transform;
	}

	public void SetPosition (Vector3 newPosition) {
		transform.position = newPosition;
	}
}
