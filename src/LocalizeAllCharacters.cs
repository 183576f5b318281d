/*
 * Removes its own component in Awake, so it does nothing at runtime.
 */
using UnityEngine;

public class LocalizeAllCharacters : MonoBehaviour {

	void Awake() {
		Destroy(this);
	}
}
