/*
 * Scales the IMGUI matrix by Screen.height/sizeHeight on both axes, with a one-unit offset, e.g. a
 * 1000 px high screen with 500 gives 2. ResetGUI restores the identity matrix.
 */
using UnityEngine;

public class GUI2 : GUI
{
	public static void ScaleGUI(float sizeHeight = 500)
	{
		float width = Screen.width * sizeHeight / Screen.height;
		Vector2 scale = new Vector2(Screen.width / width, Screen.height / sizeHeight);
		Matrix4x4 scaler = Matrix4x4.identity;
		scaler.SetTRS(Vector3.one, Quaternion.identity, new Vector3(scale.x, scale.y, 1f));
		matrix = scaler;
	}

	public static void ResetGUI()
	{
		matrix = Matrix4x4.identity;
	}
}
