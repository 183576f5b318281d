// Stand-in for the Prime31 Etcetera plug-in (native Android dialogs and the store page, which cannot be
// had here): showAlert logs and holds the alert; the host answers it as the native dialog would.
using System;
using UnityEngine;

public static class EtceteraAndroid
{
	// the alert on screen: title, message and buttons; null when none
	public static string[] alertOnScreen;

	public static void showAlert(string title, string message, string positiveButton)
	{
		showAlert(title, message, positiveButton, null);
	}

	public static void showAlert(string title, string message, string positiveButton, string negativeButton)
	{
		alertOnScreen = negativeButton == null ? new string[] { title, message, positiveButton } : new string[] { title, message, positiveButton, negativeButton };
		Debug.Log("Alert: " + string.Join(" | ", alertOnScreen));
	}

	public static void openReviewPageInPlayStore(bool openedFromAppStore)
	{
		Debug.Log("Etcetera: open review page in Play Store");
	}
}

public static class EtceteraAndroidManager
{
	public static event Action<string> alertButtonClickedEvent;
	public static event Action alertCancelledEvent;

	// The player presses a button of the alert, or cancels it (null)
	public static void AnswerAlert(string button)
	{
		EtceteraAndroid.alertOnScreen = null;
		if (button == null)
		{
			if (alertCancelledEvent != null)
			{
				alertCancelledEvent();
			}
		}
		else if (alertButtonClickedEvent != null)
		{
			alertButtonClickedEvent(button);
		}
	}
}
