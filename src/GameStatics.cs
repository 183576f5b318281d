/*
 * Holds the main and screenshot cameras and the state shared by the current run. Awake sets
 * Instance to whichever object woke last, with no duplicate check.
 */
using System.Collections;
using UnityEngine;

public class GameStatics : MonoBehaviour {
	private const float SECONDS_TO_SHOW_CRASH = 1.5f;

	private static GameStatics instance;
	public static GameStatics Instance {
		get {
			return instance;
		}
	}

	[SerializeField]
	private Camera cameraMain;
	[SerializeField]
	private Camera screenshotCamera;

	[HideInInspector] public bool IsGameOver;
	[HideInInspector] public bool IsOnPortalStage;
	[HideInInspector] public Color FogColor;
	[HideInInspector] public Color SceneBrightColor;
	[HideInInspector] public Color SceneDarkerColor;
	[HideInInspector] public Color InvertColor;
	[HideInInspector] public int StructuresGenerated;

	public Camera CameraMain {
		get {
			return cameraMain;
		}
	}

	public Transform CameraTransform {
		get {
			return cameraMain.transform;
		}
	}

	public Camera ScreenshotCamera {
		get {
			return screenshotCamera;
		}
	}

	private void Awake () {
		instance = this;
	}

	/// <summary>
	/// The score and colours are copied into statics before the wait, so the end menu can read them
	/// after this scene is gone. The menu loads after 1.5 seconds unless this object is disabled or
	/// destroyed first, which stops the coroutine.
	/// </summary>
	public void ChangeToGameOverState () {
		DataManager.m_score = ScoreHelper.Instance.GetScore();
		UISceneColor.DecorationColor = SceneBrightColor;
		UISceneColor.InvertColor = InvertColor;
		StartCoroutine(LoadEndGameMenu());
	}

	private IEnumerator LoadEndGameMenu () {
		yield return new WaitForSeconds(SECONDS_TO_SHOW_CRASH);
		CommonApp.LoadScene(CommonApp.Scenes.EndGameMenu, true);
	}
}
