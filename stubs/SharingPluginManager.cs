// Stand-in for the native sharing plug-in (Android share intents, which cannot be had here):
// a MonoBehaviour that exists when asked for; a share logs what it was given.
using UnityEngine;

public class SharingPluginManager : MonoBehaviour
{
	private static SharingPluginManager instance;

	public static SharingPluginManager Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject go = new GameObject("SharingPluginManager");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<SharingPluginManager>();
			}
			return instance;
		}
	}

	public static void ShareImageWithNativeShareIntent(string imagePath, string chooserText)
	{
		Debug.Log("Share image: " + imagePath + ", chooser: " + chooserText);
	}

	public static void ShareWithNativeShareIntent(string text, string subject, string chooserText, string imagePath)
	{
		Debug.Log("Share: " + text + ", subject: " + subject + ", chooser: " + chooserText + ", image: " + imagePath);
	}
}
