/*
 * Runs the main menu intro. It starts the background music, waits ten frames, then scales the
 * title and tap-to-play panels from zero up to about 1.1 and back down to 1. Once the peak is
 * reached, the button group fades in with a flickering blink.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class MainMenu : MonoBehaviour
{
	[SerializeField]
	private RectTransform titleTransform, tapToPlayTransform;
	[SerializeField]
	private CanvasGroup buttonsCanvas;
	private float scaleFactor;
	private int fpsCounter;
	private bool isScaleLimitReached;

	// Use this for initialization
	private void Start()
	{
		titleTransform.localScale = default(Vector3);
		tapToPlayTransform.localScale = default(Vector3);
		buttonsCanvas.alpha = 0f;
		AudioManager.Instance.StartBGMusic();
	}

	// Update is called once per frame
	private void Update()
	{
		// The counter stops at 11; its only job is to hold back the growth for ten frames.
		if (fpsCounter < 11)
		{
			fpsCounter++;
		}
		if (isScaleLimitReached && scaleFactor > 1f)
		{
			scaleFactor -= .02f;
			titleTransform.localScale = new Vector3(scaleFactor, scaleFactor, scaleFactor);
			tapToPlayTransform.localScale = new Vector3(scaleFactor, scaleFactor, scaleFactor);
		}
		else if (!isScaleLimitReached)
		{
			if (scaleFactor < 1.1f && fpsCounter > 10)
			{
				scaleFactor += .05f;
				titleTransform.localScale = new Vector3(scaleFactor, scaleFactor, scaleFactor);
				tapToPlayTransform.localScale = new Vector3(scaleFactor, scaleFactor, scaleFactor);
			}
			else if (fpsCounter > 10)
			{
				// This runs once, because isScaleLimitReached is set in the same step and the
				// branch is not entered again.
				StartCoroutine(ButtonsBlinkEffect());
				isScaleLimitReached = true;
			}
		}
	}

	/// <summary>
	/// Shows a fast alpha sum and a slow one in turn, one step every 0.07 s, until a shown value
	/// reaches 1.
	/// </summary>
	public IEnumerator ButtonsBlinkEffect()
	{
		float alphaA = 0f, alphaB = 0f;
		bool usedA = true;
		float alpha = 0f;
		while (alpha < 1f)
		{
			alphaA += Random.Range(.2f, .5f);
			alphaB += Random.Range(.05f, .1f);

			alpha = usedA ? alphaA : alphaB; 
			usedA = !usedA;
			if (alpha > 1f)
			{
				alpha = 1f;
			}
			buttonsCanvas.alpha = alpha;
			yield return new WaitForSeconds(.07f);
		}
	}
}
