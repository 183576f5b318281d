/*
 * Pulses the scene and decoration material colors by dividing a base color by a divisor that
 * swings between 1 and 9. On the game-over scene it also tints the UI from the static colors and
 * pulses the alpha of the score border. While IsGoingToPlayOrHome is set, the divisor only grows
 * and is not clamped, which dims the materials during the scene change. Awake also starts a
 * coroutine that widens the fog.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class UISceneColor : MonoBehaviour
{
	[HideInInspector]
	public bool IsGoingToPlayOrHome;
	[SerializeField]
	private bool isGameOverScene;
	[SerializeField]
	private Material sceneMaterial;
	[SerializeField]
	private Material decorationMaterial;
	[SerializeField]
	private Color decorationColor;
	[SerializeField]
	private Image[] images;
	[SerializeField]
	private Text[] texts;
	[SerializeField]
	private Image scoreBorder;
	public static Color DecorationColor, SceneColor;
	public static Color InvertColor;
	private static UISceneColor instance;
	private int fpsCounter;
	private bool isDescending;
	private float limitedColorDivisor;
	private float colorDivisor = 10f;

	public static UISceneColor Instance
	{
		get { return instance; }
	}

	private void Awake()
	{
		instance = this;
		if (isGameOverScene)
		{
			decorationColor = DecorationColor;
			if (decorationColor == Color.black)
			{
				decorationColor = Color.white;
			}
			Color invertedColor = InvertColor;
			for (int i = 0; i < images.Length; i++)
			{
				images[i].color = invertedColor;
			}
			for (int i = 0; i < texts.Length; i++)
			{
				texts[i].color = invertedColor;
			}
			scoreBorder.color = decorationColor;
		}
		// Dividing a Color scales all four channels, so the starting divisor of 10 gives both
		// materials a tenth of the color.
		decorationMaterial.SetColor("_Emission", decorationColor / colorDivisor);
		sceneMaterial.color = decorationColor / colorDivisor;
		StartCoroutine(ControlFog());
	}

	private void Update()
	{
		fpsCounter++;
		// The cycle is four frames long: frame 1 steps the divisor, frames 2 and 3 apply it to the
		// two materials, and the default case updates the border and starts the cycle again.
		switch (fpsCounter)
		{
			case 1:
				if (isDescending || IsGoingToPlayOrHome)
				{
					colorDivisor += .5f;
				}
				else
				{
					colorDivisor -= .5f;
				}

				// From 10 the divisor falls by 0.5 per cycle down to 1, then rises to 9, falls
				// again, and so on.
				if (colorDivisor >= 9f)
				{
					isDescending = false;
				}
				else if (colorDivisor <= 1f)
				{
					isDescending = true;
				}

				limitedColorDivisor = IsGoingToPlayOrHome ? colorDivisor : colorDivisor > 10f ? 10f : colorDivisor < 1f ? 1f : colorDivisor;
				break;

			case 2:
				sceneMaterial.color = decorationColor / limitedColorDivisor;
				break;

			case 3:
				decorationMaterial.SetColor("_Emission", decorationColor / limitedColorDivisor);
				break;

			default:
				if (isGameOverScene)
				{
					Color tmpColor = decorationColor;
					// The border alpha follows the raw divisor, so a divisor of 5 gives 0.5.
					tmpColor.a = colorDivisor / 10f;
					scoreBorder.color = tmpColor;
				}
				fpsCounter = 0;
				break;
		}
	}
	private IEnumerator ControlFog()
	{
		// Each frame adds 1 to the fog end distance until it reaches 30, and 1 to the fog start
		// distance until it reaches 10, starting from the values the scene set.
		while (RenderSettings.fogEndDistance < 30f)
		{
			RenderSettings.fogEndDistance++;
			if (RenderSettings.fogStartDistance < 10f)
			{
				RenderSettings.fogStartDistance++;
			}
			yield return null;
		}
	}
}
