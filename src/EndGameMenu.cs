/*
 * Animates the end-of-game screen. It shows the last and best score from DataManager. After ten
 * frames it grows the score and share panels from zero to about 1.1 scale and eases them back to
 * 1, while the button group fades in with a flicker. Pressing Escape loads the main menu.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class EndGameMenu : MonoBehaviour
{
	[SerializeField]
	private RectTransform scoreTransform, shareTransform;
	[SerializeField]
	private CanvasGroup buttonsCanvas;
	public Text m_scoreText;
	public Text m_bestScoreText;
	private float scaleFactor;
	private int fpsCounter;
	private bool isScaleLimitReached;

	// Use this for initialization
	private void Start()
	{
		scoreTransform.localScale = default(Vector3);
		shareTransform.localScale = default(Vector3);
		buttonsCanvas.alpha = 0f;
		m_scoreText.text = DataManager.m_score.ToString();
		m_bestScoreText.text = DataManager.m_bestScore.ToString();
	}

	// Update is called once per frame
	private void Update()
	{
		// fpsCounter stops at 11, so it works as a ten-frame start delay; the blink starts here on
		// frame 10 and starts again when the scale peaks.
		if (fpsCounter < 11)
		{
			fpsCounter++;
			if (fpsCounter == 10)
			{
				StartCoroutine(ButtonsBlinkEffect());
			}
		}

		if (isScaleLimitReached && scaleFactor > 1f)
		{
			scaleFactor -= .02f;
			scoreTransform.localScale = new Vector3(scaleFactor, scaleFactor, scaleFactor);
			shareTransform.localScale = new Vector3(scaleFactor, scaleFactor, scaleFactor);
		}
		else if (!isScaleLimitReached)
		{
			// Growth adds 0.05 per frame from 0, so it takes about 22 frames to reach 1.1; the
			// shrink above then takes about 5 frames at 0.02 to get back to 1.
			if (scaleFactor < 1.1f && fpsCounter > 10)
			{
				scaleFactor += .05f;
				scoreTransform.localScale = new Vector3(scaleFactor, scaleFactor, scaleFactor);
				shareTransform.localScale = new Vector3(scaleFactor, scaleFactor, scaleFactor);
			}
			else if (fpsCounter > 10)
			{
				if (!isScaleLimitReached)
				{
					StartCoroutine(ButtonsBlinkEffect());
				}
				isScaleLimitReached = true;
			}
		}

		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Application.LoadLevelAsync("MainMenu");
		}
	}

	public IEnumerator ButtonsBlinkEffect()
	{
		float alphaA = 0f, alphaB = 0f;
		bool usedA = true;
		float alpha = 0f;
		while (alpha < 1f)
		{

			// Two running sums take turns on screen, a fast one (0.2 to 0.5 per step) and a slow
			// one (0.05 to 0.1), which makes the canvas flicker; the fast sum passes 1 by its
			// fifth step, so the loop ends clamped at full alpha.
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
