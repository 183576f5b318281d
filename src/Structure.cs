/*
 * On Awake, builds a StructureComponents from its own GameObject and its inspector-set type.
 */
using UnityEngine;

public class Structure : MonoBehaviour {
	public int structureType;
	[HideInInspector] public StructureComponents components;

	private void Awake () {
		components = new StructureComponents(gameObject, structureType);
	}
}
