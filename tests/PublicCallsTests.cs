/*
 * Drives the public calls of the game's sharing, screenshot, alert, scene-loading, saving, audio
 * and GUI helpers inside a Play session, which each test opens in a using block so that disposing
 * it ends the session. Host.RunFrame advances one frame and play.Run("wait n") advances simulated
 * time. Asserts placed before and after them show which calls act at once and which wait for a
 * frame or a delay. Results are read back through play.Log, files under
 * Application.persistentDataPath, the loaded scene name and objects found by name.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// The public calls that other scripts use, called as their users call them
public class PublicCallsTests
{
	[Fact]
	public void SharingWritesAPngAndHandsItToTheShareIntent()
	{
		using (Play play = new Play())
		{
			// ShareImage with a texture writes it to this fixed path, so the later calls below
			// overwrite the same file.
			string path = Path.Combine(Application.persistentDataPath, "screenshot.png");
			Sharing.ShareImage(new Texture2D(4, 3), "Share with");
			Assert.True(play.Logged("Share image: " + path + ", chooser: Share with"));
			byte[] png = File.ReadAllBytes(path);
			// A PNG starts with the signature bytes 137 80 78 71, and its header stores the width
			// big-endian in bytes 16 to 19, so the 4-wide texture leaves 4 in byte 19.
			Assert.Equal(new byte[] { 137, 80, 78, 71 }, new byte[] { png[0], png[1], png[2], png[3] });
			Assert.Equal(4, png[19]);

			File.Delete(path);
			// Without a texture the screen is captured, and the file is still missing right after
			// the call, so the capture and the share wait for the next frame.
			Sharing.ShareImage();
			Assert.False(File.Exists(path));
			Host.RunFrame();
			// Bytes 18 and 19 are the low half of the big-endian width, read as high * 256 + low
			// and compared with the screen width.
			Assert.Equal(Screen.width, File.ReadAllBytes(path)[18] * 256 + File.ReadAllBytes(path)[19]);
			// Two share lines name the same path: one from the texture call and one written after
			// the frame.
			Assert.Equal(2, play.Log.FindAll(l => l.StartsWith("Share image: " + path)).Count);

			Sharing.ShareTextWithImage("my score", "subject", new Texture2D(2, 2), "chooser");
			// The text share reuses the same screenshot path for its image.
			Assert.True(play.Logged("Share: my score, subject: subject, chooser: chooser, image: " + path));
			Sharing.RateApp();
			Assert.True(play.Logged("open review page"));
		}
	}

	[Fact]
	public void ScreenshotMakerCapturesAtTheAskedSizeAndPutsTheCameraBack()
	{
		using (Play play = new Play())
		{
			ScreenshotMaker.InstantCapture();
			// Calling the static capture before any ScreenshotMaker exists only logs a warning.
			Assert.True(play.Logged("Warning: ScreenshotMaker not initialized"));

			GameObject go = new GameObject("Shooter");
			Camera camera = go.AddComponent<Camera>();
			// The camera starts disabled so the test can check that capturing leaves it that way.
			camera.enabled = false;
			ScreenshotMaker maker = go.AddComponent<ScreenshotMaker>();
			Texture2D image = maker.Capture(240);
			Assert.Equal(240, image.width);
			// Given only a width, the height follows the screen aspect: 240 wide gives 400 high.
			Assert.Equal(400, image.height);
			image = maker.Capture(100, 50, 2f);
			Assert.Equal(50, image.height);
			// After a capture with a custom height and a third argument, the camera's field of
			// view and disabled state are as they were.
			Assert.Equal(60f, camera.fieldOfView);
			Assert.False(camera.enabled);

			Host.RunFrame();
			ScreenshotMaker.InstantCapture();
			// After a frame, InstantCapture stores an image 512 wide at the same aspect: 512 * 400
			// / 240 = 853.3, cut to 853.
			Assert.Equal(512, ScreenshotMaker.GetImage().width);
			Assert.Equal(853, ScreenshotMaker.GetImage().height);
		}
	}

	[Fact]
	public void AnAlertShowsOkWhenNoConfirmationIsGiven()
	{
		using (Play play = new Play())
		{
			CommonUI.Instance.ShowAlert("Saved");
			// alertOnScreen holds title, message and button; with only a message, the title is
			// empty and the button reads OK.
			Assert.Equal(new string[] { "", "Saved", "OK" }, EtceteraAndroid.alertOnScreen);
			CommonUI.Instance.ShowAlert("Sure?", "Title", "Yes");
			Assert.Equal(new string[] { "Title", "Sure?", "Yes" }, EtceteraAndroid.alertOnScreen);
		}
	}

	[Fact]
	public void CommonAppLoadsScenesInEachFormAndTellsWhichLoaded()
	{
		using (Play play = new Play())
		{
			play.Run("wait 0.2");
			string heard = string.Empty;
			CommonApp.Instance.onSceneLoaded += scene => heard += scene + " ";
			// The form with false switches scene one frame later, while the form with true below
			// needs two frames.
			CommonApp.LoadScene(CommonApp.Scenes.EndGameMenu, false);
			Host.RunFrame();
			Assert.Equal("EndGameMenu", Application.loadedLevelName);
			CommonApp.LoadScene(CommonApp.Scenes.MainMenu, true);
			Host.RunFrame();
			Assert.Equal("EndGameMenu", Application.loadedLevelName);
			Host.RunFrame();
			Assert.Equal("MainMenu", Application.loadedLevelName);
			// The third flag adds EndGameMenu on top of the current scene. The loaded name stays
			// MainMenu while objects of both scenes exist, and onSceneLoaded still reports the
			// added scene.
			CommonApp.LoadScene(CommonApp.Scenes.EndGameMenu, false, true);
			Host.RunFrame();
			Assert.Equal("MainMenu", Application.loadedLevelName);
			Assert.NotNull(GameObject.Find("EndGameMenu"));
			Assert.NotNull(GameObject.Find("TapToPlay"));
			Assert.Equal("EndGameMenu MainMenu EndGameMenu ", heard);

			// Preloading returns an action. The scene does not switch, even after a second, until
			// that action runs, and then it loads on the next frame.
			Action activate = CommonApp.LoadSceneAsyncPreloading(CommonApp.Scenes.EndGameMenu);
			play.Run("wait 1");
			Assert.Equal("MainMenu", Application.loadedLevelName);
			activate();
			Host.RunFrame();
			Assert.Equal("EndGameMenu", Application.loadedLevelName);
			Assert.Equal("EndGameMenu MainMenu EndGameMenu EndGameMenu ", heard);
			bool inPlace = false;
			// This handler runs inside onSceneLoaded and already finds TapToPlay, so the event
			// fires once the new scene's objects exist.
			CommonApp.Instance.onSceneLoaded += scene => inPlace = GameObject.Find("TapToPlay") != null;
			activate = CommonApp.LoadSceneAsyncPreloading(CommonApp.Scenes.MainMenu, true);
			play.Run("wait 0.5");
			activate();
			play.Run("wait 0.1");
			Assert.True(inPlace);
			Assert.Equal("EndGameMenu MainMenu EndGameMenu EndGameMenu MainMenu ", heard);

			GameObject prefab = new GameObject("Prefab");
			Host.MakeAsset(prefab);
			prefab.transform.localPosition = new Vector3(1f, 2f, 3f);
			prefab.layer = 5;
			prefab.tag = "Player";
			GameObject parent = new GameObject("Parent");
			parent.transform.position = new Vector3(10f, 0f, 0f);
			// CreateObject parents the copy under parent and keeps the prefab's local position, so
			// world x is 10 + 1 = 11; layer and tag carry over.
			GameObject child = CommonApp.CreateObject(parent, prefab);
			Assert.Same(parent.transform, child.transform.parent);
			Assert.Equal(new Vector3(11f, 2f, 3f), child.transform.position);
			Assert.Equal(5, child.layer);
			Assert.Equal("Player", child.tag);
		}
	}

	[Fact]
	public void TheLoadSceneComponentWaitsItsDelayAndDontDestroyOnLoadKeepsItsObject()
	{
		using (Play play = new Play())
		{
			play.Run("wait 0.2");
			GameObject loader = new GameObject("Loader");
			loader.AddComponent<global::DontDestroyOnLoad>();
			LoadScene load = loader.AddComponent<LoadScene>();
			load.sceneToLoad = CommonApp.Scenes.EndGameMenu;
			load.loadAfter = 1f;
			// loadAfter is 1 second: at 0.9 seconds the scene is unchanged, and by 1.2 it has
			// switched.
			play.Run("wait 0.9");
			Assert.Equal("MainMenu", Application.loadedLevelName);
			play.Run("wait 0.3");
			Assert.Equal("EndGameMenu", Application.loadedLevelName);
			// A destroyed Unity object converts to false, so true here means DontDestroyOnLoad
			// kept the loader across the scene switch.
			Assert.True(loader);
		}
	}

	[Fact]
	public void PersistentDataKeepsTheBestScoreEncryptedWithTheDeviceId()
	{
		using (Play play = new Play())
		{
			PersistentData first = new GameObject("Data").AddComponent<PersistentData>();
			// Data.txt exists after the first frame, even before any save.
			Host.RunFrame();
			string file = Path.Combine(Application.persistentDataPath, "Data.txt");
			Assert.True(File.Exists(file));
			Assert.Equal(0, first.GetBestScore());
			first.SetBestScore(4321);
			first.SaveData();
			// The saved text does not hold the score as plain digits.
			Assert.DoesNotContain("4321", File.ReadAllText(file));

			PersistentData second = new GameObject("Data").AddComponent<PersistentData>();
			Host.RunFrame();
			// A new instance reads the saved file on its first frame and gets the score back.
			Assert.Equal(4321, second.GetBestScore());
		}
	}

	[Fact]
	public void DataManagerKeepsTheBestScoreAndTheSoundSetting()
	{
		using (Play play = new Play())
		{
			play.Run("wait 0.2");
			DataManager.m_score = 7;
			// Lowering the score keeps the best at the highest value reached, 7.
			DataManager.m_score = 3;
			Assert.Equal(3, DataManager.m_score);
			Assert.Equal(7, DataManager.m_bestScore);
			DataManager.m_isSoundActive = false;
			AudioManager.Instance.PlayAudioOnce(AudioClips.Clip.Score, 1f, 1f);
			// With sound off, PlayAudioOnce logs nothing.
			Assert.False(play.Logged("Audio: play Score"));
			// Restarting the session keeps both the best score and the sound setting.
			play.Start(null, false);
			Assert.Equal(7, DataManager.m_bestScore);
			Assert.False(DataManager.m_isSoundActive);
		}
	}

	[Fact]
	public void GuiHelpersScaleTouchableTakesRaycastsAndLocalizeAllCharactersRemovesItself()
	{
		using (Play play = new Play())
		{
			GUI2.ScaleGUI(400f);
			// A reference size of 400 gives scale 2 on x and y here, while z stays 1.
			Assert.Equal(new Vector3(2f, 2f, 1f), GUI.matrix.scale);
			GUI2.ResetGUI();
			Assert.Equal(Vector3.one, GUI.matrix.scale);

			GameObject go = new GameObject("Blocker", typeof(RectTransform));
			Touchable touchable = go.AddComponent<Touchable>();
			// Touchable reports a hit for a point even with a null camera.
			Assert.True(touchable.Raycast(new Vector2(1f, 1f), null));

			LocalizeAllCharacters localize = go.AddComponent<LocalizeAllCharacters>();
			Host.RunFrame();
			// LocalizeAllCharacters removes its own component after one frame, and the destroyed
			// component converts to false.
			Assert.False(localize);
		}
	}
}
