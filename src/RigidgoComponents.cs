/*
 * Wraps an object with its Rigidbody; position is read and set on the Rigidbody, not on the
 * Transform.
 */
using UnityEngine;

public class RigidgoComponents {
	public GameObject gameObject;
	public Transform transform;
	public Rigidbody rigidbody;

	public Vector3 position {
		get { return rigidbody.position; }
	}

	public RigidgoComponents (GameObject go) {
		gameObject = go;
		transform = go.transform;
		rigidbody = go.GetComponent<Rigidbody>();
	}

	public void SetPosition (Vector3 newPosition) {
		rigidbody.position = newPosition;
	}
}
