/*
 * Pairs a structure's object with its Rigidbody and type number, reading and setting position
 * through the Rigidbody.
 */
using UnityEngine;

public class StructureComponents {
	public GameObject gameObject;
	public Rigidbody rigidbody;
	public int type;

	public Vector3 position {
		get { return rigidbody.position; }
	}

	public StructureComponents (GameObject go, int structureType) {
		gameObject = go;
		rigidbody = go.GetComponent<Rigidbody>();
		type = structureType;
	}

	public void SetPosition (Vector3 newPosition) {
		rigidbody.position = newPosition;
	}
}
