/*
 * Invisible UI graphic that draws no vertices yet accepts every raycast, so it can catch touches
 * over its rect.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class Touchable : Graphic
{
	public override bool Raycast(Vector2 sp, Camera eventCamera)
	{
		return true;
	}

	protected override void OnFillVBO(List<UIVertex> vbo)
	{
		//No drawing
	}
}
