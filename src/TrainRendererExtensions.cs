using System.Collections;
using UnityEngine;

public static class TrainRendererExtensions {
	public static void Reset (this UnityEngine.TrailRenderer trail, MonoBehaviour instance) {
		instance.StartCoroutine(ResetTrail(trail));
	}

	private static IEnumerator ResetTrail (UnityEngine.TrailRenderer trail) {
		var trailTime = trail.time;
		trail.time = 0f;
		while (trailTime > trail.time) {
			yield return new WaitForSeconds(0.1f);
			trail.time = trailTime;
		}
	}
}
