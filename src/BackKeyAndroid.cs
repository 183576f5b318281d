/*
 * Turns the Android back key (read as Escape) into navigation. On the main menu scene it shows a
 * native Yes/No exit alert; on other scenes it sends the configured message to the configured
 * script, or loads the main menu when none is set.
 */
using UnityEngine;

public class BackKeyAndroid : MonoBehaviour
{
	public CommonApp.Scenes mainMenuScene = CommonApp.Scenes.MainMenu;

	public string methodToCallOnBackKey = null;
	public MonoBehaviour scriptToCallOnBackKey = null;

	public bool loadAsyncWhenGoingBack = true;

	public bool enableBackKey = true;

	private string textNo;

	private void Update()
	{
		// Handle Back button: exit or go to main menu
		if (enableBackKey && Input.GetKeyDown(KeyCode.Escape))
		{
			// The scene is matched by comparing the loaded level name with the enum's name, so the
			// Unity scene must be named exactly like the Scenes value, e.g. "MainMenu".
			if (Application.loadedLevelName == mainMenuScene.ToString())
			{
				AskToExitGame();
			}
			else if (scriptToCallOnBackKey != null && !string.IsNullOrEmpty(methodToCallOnBackKey))
			{
				scriptToCallOnBackKey.SendMessage(methodToCallOnBackKey);
			}
			else
			{
				CommonApp.LoadScene(mainMenuScene, loadAsyncWhenGoingBack);
			}
		}
	}

	private void AskToExitGame()
	{
		textNo = LocalizationManager.GetInstance().GetText("No");
		string textYes = LocalizationManager.GetInstance().GetText("Yes");
		string titleText = LocalizationManager.GetInstance().GetText("ExitGameTitle");
		string messageText = LocalizationManager.GetInstance().GetText("ExitGameMessage");
		// The handlers are added each time the alert opens and are removed again in
		// AlertCancelled.
		EtceteraAndroidManager.alertButtonClickedEvent += AlertOk;
		EtceteraAndroidManager.alertCancelledEvent += AlertCancelled;
		EtceteraAndroid.showAlert(titleText, messageText, textYes, textNo);
	}

	private void AlertOk(string s)
	{
		// The button event passes the label of the pressed button, so No is told apart from Yes by
		// comparing it with the localized No text stored in AskToExitGame; any other label quits.
		if (s.Equals(textNo))
		{
			AlertCancelled();
		}
		else
		{
			Application.Quit();
		}
	}

	private void AlertCancelled()
	{
		EtceteraAndroidManager.alertButtonClickedEvent -= AlertOk;
		EtceteraAndroidManager.alertCancelledEvent -= AlertCancelled;
	}
}
