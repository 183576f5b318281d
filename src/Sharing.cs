/*
 * Android sharing helpers that write images as PNG to persistentDataPath and pass the path to the
 * native share sheet through SharingPluginManager. With no texture, ShareImage captures the screen
 * at end of frame through nested coroutines run on SharingPluginManager's instance, saves it as
 * screenshot.png, and then shares that path. RateApp opens the Play Store review page.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;

public static class Sharing
{
	public static void ShareImage(Texture2D tex = null, string chooserText = "")
	{
		string imagePath = string.Empty;
		if (tex == null)
		{
			SharingPluginManager.Instance.StartCoroutine(
				takeScreenShot("screenshot.png", (path) => {
				// Share the image with the dialog which let you choose apps that you want to use
					SharingPluginManager.ShareImageWithNativeShareIntent(path, chooserText);
				}));
		}
		else
		{
			imagePath = SaveImageOnPath(tex, "screenshot.png");

			// Share the image with the dialog which let you choose apps that you want to use
			SharingPluginManager.ShareImageWithNativeShareIntent(imagePath, chooserText);
		}
	}

	private static string SaveImageOnPath(Texture2D tex, string filename)
	{
		string path = Path.Combine(Application.persistentDataPath, filename);
		File.WriteAllBytes(path, tex.EncodeToPNG());
		return path;
	}

	public static void ShareTextWithImage(string text, string subject = "", Texture2D tex = null, string chooserText = "")
	{
		string imagePath = null;
		if (tex != null)
		{
			imagePath = SaveImageOnPath(tex, "screenshot.png");
		}
		// Passes a null image path when no texture is given.
		SharingPluginManager.ShareWithNativeShareIntent(text, subject, chooserText, imagePath);
	}

	public static void RateApp(string id = "")
	{
		EtceteraAndroid.openReviewPageInPlayStore(false);
	}

	public static IEnumerator takeScreenShot(string filename, Action<string> completionHandler)
	{
		// The capture texture is destroyed right after encoding, so the handler receives only the
		// file path.
		yield return SharingPluginManager.Instance.StartCoroutine(getScreenShotTexture((tex) => {
			string path = Path.Combine(Application.persistentDataPath, filename);
			File.WriteAllBytes (path, tex.EncodeToPNG ());
			UnityEngine.Object.Destroy(tex);
			if (completionHandler != null)
			{
				completionHandler(path);
			}
		}));
	}

	public static IEnumerator getScreenShotTexture(Action<Texture2D> completionHandler)
	{
		// ReadPixels needs the frame to be fully rendered, hence the wait for end of frame.
		yield return new WaitForEndOfFrame();
		Texture2D tex = new Texture2D (Screen.width, Screen.height, TextureFormat.RGB24, false);
		tex.ReadPixels (new Rect (0f, 0f, Screen.width, Screen.height), 0, 0);
		tex.Apply ();

		// The handler receives the new texture and is responsible for destroying it.
		completionHandler(tex);
	}
}
