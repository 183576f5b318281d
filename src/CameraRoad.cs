using System.Collections;
using UnityEngine;

public static class CameraRoad {
	private const int FRAMES_TO_ROTATE = 30;
	private const float DEPTH_STEP = 0.2f;

	public static bool IsCurrentRoadDown = true;
	public static GameStatics GameStaticsInstance;

	// the camera's angles while the ball runs on the floor and on the ceiling
	public static readonly Vector3 CameraDownEuler = new Vector3(330f, 0f, 0f);
	public static readonly Vector3 CameraUpEuler = new Vector3(330f, 180f, 0f);
	// the camera stays between floor (z 0) and ceiling: near the ceiling while it looks at the floor,
	// and goes down near the floor while it looks at the ceiling
	public static readonly Vector3 CameraUpPosition = new Vector3(0f, 0f, -10f);
	public static readonly Vector3 CameraDownPosition = new Vector3(0f, 0f, -6.8f);

	public static IEnumerator Rotate (Transform transform, Vector3 euler, bool animate, bool roadDown) {
		IsCurrentRoadDown = roadDown;
		var from = transform.rotation;
		var to = Quaternion.Euler(euler);
		for (int i = 1; animate && i < FRAMES_TO_ROTATE; i++) {
			transform.rotation = Quaternion.Slerp(from, to, (float) i / FRAMES_TO_ROTATE);
			yield return null;
		}
		transform.rotation = to;
	}

	public static IEnumerator Move (Vector3 position, Vector3 direction) {
		var cameraTransform = GameStaticsInstance.CameraTransform;
		while (cameraTransform.position.z != position.z) {
			var current = cameraTransform.position;
			cameraTransform.position = new Vector3(current.x, current.y, Mathf.MoveTowards(current.z, position.z, DEPTH_STEP));
			yield return null;
		}
	}
}
