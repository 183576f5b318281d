using UnityEngine;

public abstract class Button : MonoBehaviour
{
	// Called by the scene's UI button
	public abstract void ClickButton();
}
