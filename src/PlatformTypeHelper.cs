/*
 * Chooses the lane for the gap of each next structure and counts portals, keeping all state in
 * statics. InitializeHelper must run first to set the lane count and reset the counters. The
 * caller updates the portal counters as it builds structures.
 */
using UnityEngine;

public static class PlatformTypeHelper {
	// a lane more than this away can only be reached through a wall portal
	private const int MAX_DISTANCE_WITHOUT_PORTAL = 2;
	private const int STRUCTURES_WITHOUT_PORTAL_TO_FORCE_ONE = 6;
	private const int MAX_NON_STOP_PORTALS = 2;

	public static int LastPath;
	public static int CurrentPath;
	public static bool HasCreatedGoUpPortal;
	public static bool JustCreatedCeilingPortal;

	private static int numberOfPaths;
	private static int numberOfNonStopPortals;
	private static int numberOfStructuresWithoutPortals;

	public static void InitializeHelper (int count) {
		numberOfPaths = count;
		LastPath = (int) PlatformType.Center;
		CurrentPath = (int) PlatformType.Center;
		HasCreatedGoUpPortal = false;
		JustCreatedCeilingPortal = false;
		numberOfNonStopPortals = 0;
		numberOfStructuresWithoutPortals = 0;
	}

	/// <summary>
	/// After six structures without a portal, it forces a lane more than two away, if one exists.
	/// After two non-stop portals, it forces a near lane. Otherwise any lane can come. With five
	/// lanes and the last lane at Center (2), no lane is far, so nothing is forced; from lane 0,
	/// only 3 and 4 are far.
	/// </summary>
	public static int GetNextPath () {
		LastPath = CurrentPath;
		if (numberOfStructuresWithoutPortals >= STRUCTURES_WITHOUT_PORTAL_TO_FORCE_ONE && HasPathFarFrom(LastPath)) {
			CurrentPath = GetRandomPath(true);
		}
		else if (numberOfNonStopPortals >= MAX_NON_STOP_PORTALS) {
			CurrentPath = GetRandomPath(false);
		}
		else {
			CurrentPath = Random.Range(0, numberOfPaths);
		}
		return CurrentPath;
	}

	private static bool IsFar (int path) {
		return Mathf.Abs(path - LastPath) > MAX_DISTANCE_WITHOUT_PORTAL;
	}

	private static bool HasPathFarFrom (int path) {
		return path > MAX_DISTANCE_WITHOUT_PORTAL || numberOfPaths - 1 - path > MAX_DISTANCE_WITHOUT_PORTAL;
	}

	private static int GetRandomPath (bool far) {
		int path;
		// Always ends for near lanes, since the last lane itself is near; for far lanes, the
		// caller checks first that one exists.
		do {
			path = Random.Range(0, numberOfPaths);
		} while (IsFar(path) != far);
		return path;
	}

	public static void AddNumberOfNonStopPortals () {
		numberOfNonStopPortals++;
	}

	public static void ClearNumberOfNonStopPortals () {
		numberOfNonStopPortals = 0;
	}

	public static void AddNumberOfStructuresWithoutPortals () {
		numberOfStructuresWithoutPortals++;
	}

	public static void ClearNumberOfStructuresWithoutPortals () {
		numberOfStructuresWithoutPortals = 0;
	}
}
