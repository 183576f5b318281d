/*
 * Lazily created plain-class singleton that shows a native Android alert with one button, labelled
 * "OK" when no label is given.
 */
using UnityEngine;

public class CommonUI {
	private static CommonUI _instance;

	public static CommonUI Instance {
		get {
			if(_instance == null) {
				CreateInstance();
			}
			return _instance;
		}
	}

	private static void CreateInstance()
	{
		_instance = new CommonUI();
	}

	public void ShowAlert(string message, string title="", string confirmation="")
	{
		if (string.IsNullOrEmpty(confirmation)) {
			confirmation = "OK";
		}
		EtceteraAndroid.showAlert(title, message, confirmation);
	}
}
