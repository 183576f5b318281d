/*
 * On the first tap only, restores the stage color, flags the scene color fade and runs
 * StartButton's fade-and-load coroutine for the main menu.
 */
using UnityEngine;

public class HomeButton : Button
{
	private const int LEVEL_TO_LOAD = (int)CommonApp.Scenes.MainMenu;
	private bool isClicked;

	public override void ClickButton()
	{
		if (!isClicked)
		{
			isClicked = true;
			StageGeneration.RestoreInitialColor();
			UISceneColor.Instance.IsGoingToPlayOrHome = true;
			StartCoroutine(StartButton.Instance.LoadGameLevel(LEVEL_TO_LOAD));
		}
	}
}
