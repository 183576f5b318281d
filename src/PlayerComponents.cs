/*
 * Caches the ball's components once and gives the camera position that follows the ball.
 */
using UnityEngine;

public class PlayerComponents {
	public int id;
	public Rigidbody rigidbody;
	public MeshRenderer meshRenderer;
	public TrailRenderer trailRenderer;
	public BoxCollider boxCollider;
	public PlayerLogic playerLogic;

	private float cameraDeviation;

	public PlayerComponents (int id, GameObject ball, float cameraDeviation) {
		this.id = id;
		this.cameraDeviation = cameraDeviation;
		rigidbody = ball.GetComponent<Rigidbody>();
		meshRenderer = ball.GetComponent<MeshRenderer>();
		trailRenderer = ball.GetComponent<TrailRenderer>();
		boxCollider = ball.GetComponent<BoxCollider>();
		playerLogic = ball.GetComponent<PlayerLogic>();
	}

	// the camera keeps its x and z and follows the ball's height
	public Vector3 GetCamPosition (Vector3 cameraPosition) {
		// With the ball at y 5 and a deviation of 2, the camera goes to y 7.
		return new Vector3(cameraPosition.x, rigidbody.position.y + cameraDeviation, cameraPosition.z);
	}
}
