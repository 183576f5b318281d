/*
 * Starts the game on the first tap. It also holds the fade coroutine shared with HomeButton, which
 * blinks the chosen button, fades the optional canvases and then loads the scene.
 */
using UnityEngine;
using System.Collections;

public class StartButton : Button
{
	private const int LEVEL_TO_LOAD = (int)CommonApp.Scenes.MiniGame;
	private static StartButton instance = null;
	[SerializeField]
	private bool isGameOverScene;
	[SerializeField]
	private CanvasGroup topCanvas,
	middleCanvas,
	bottomCanvas,
	replayButton,
	homeButton;
	/// <summary>
	/// The flag is static, so only one fade-and-load can run at a time across all instances; it is
	/// reset after LoadLevel.
	/// </summary>
	private static bool HasIEnumeratorStarted;
	private bool isClicked;

	public static StartButton Instance
	{
		get { return instance; }
	}

	private void Awake()
	{
		instance = this;
	}

	public override void ClickButton()
	{
		if (!isClicked)
		{
			isClicked = true;
			UISceneColor.Instance.IsGoingToPlayOrHome = true;
			StartCoroutine(LoadGameLevel(LEVEL_TO_LOAD));
		}
	}

	public IEnumerator LoadGameLevel(int levelToLoad)
	{
		if (!HasIEnumeratorStarted)
		{
			HasIEnumeratorStarted = true;
			float alpha = 1f;
			while (alpha > 0f)
			{
				// 20 steps of 0.05, one every 0.05 s, give about a second of fade.
				alpha -= .05f;
				// The replay button is used when the mini-game is loading and the home button
				// otherwise; it blinks on and off as alpha passes 0.8, 0.7, 0.6 and 0.5, then
				// follows the fade except on the game-over scene.
				CanvasGroup button = levelToLoad == LEVEL_TO_LOAD ? replayButton : homeButton;
				if (alpha > .8f)
				{
					button.alpha = 1f;
				}
				else if (alpha > .7f)
				{
					button.alpha = 0f;
				}
				else if (alpha > .6f)
				{
					button.alpha = 1f;
				}
				else if (alpha > .5f)
				{
					button.alpha = 0f;
				}
				else if (!isGameOverScene)
				{
					button.alpha = alpha;
				}
				else
				{
					button.alpha = 1f;
				}
				if (topCanvas != null)
				{
					topCanvas.alpha = alpha;
				}
				if (middleCanvas != null)
				{
					middleCanvas.alpha = alpha;
				}
				if (bottomCanvas != null)
				{
					bottomCanvas.alpha = alpha;
				}
				yield return new WaitForSeconds(.05f);
			}
			Application.LoadLevel(levelToLoad);
			HasIEnumeratorStarted = false;
		}
	}

}
