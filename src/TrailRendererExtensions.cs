/*
 * Clears a trail by setting its time to 0, then restores the saved time 0.1 seconds later in a
 * coroutine run on the given MonoBehaviour.
 */
using System.Collections;
using UnityEngine;

public static class TrailRendererExtensions {
	public static void Reset (this TrailRenderer trail, MonoBehaviour instance) {
		instance.StartCoroutine(ResetTrail(trail));
	}

	private static IEnumerator ResetTrail (TrailRenderer trail) {
		var trailTime = trail.time;
		trail.time = 0f;
		while (trailTime > trail.time) {
			yield return new WaitForSeconds(0.1f);
			trail.time = trailTime;
		}
	}
}
