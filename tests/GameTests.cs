/*
 * Plays the game from start-up through a run, a crash, the end menu and back. Each test starts a
 * fresh Play, drives it with commands, and reads state from scene objects, static singletons, the
 * text that the "screen" command prints, and the log. Shown reads a number out of that screen
 * text, and the long-run test steers the ball with it one frame at a time.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The game from start-up to game over and back, through the example's scenes
public class GameTests
{
	[Fact]
	public void StartUpWithoutABannerGoesToTheMainMenu()
	{
		using (Play play = new Play())
		{
			play.Run("wait 1");
			Assert.True(play.Logged("No showable banner found"));
			// "screen" prints the scene and its labels; a first run has no best score yet, so no
			// BestScore label is shown.
			string screen = play.Run("screen");
			Assert.Contains("scene: MainMenu", screen);
			Assert.Contains("TapToPlay: \"Tap to play\"", screen);
			Assert.DoesNotContain("BestScore", screen);
			Assert.True(play.Logged("Audio: play InGame (loop)"));
		}
	}

	[Fact]
	public void TapToPlayStartsARunWhoseScoreRisesWithTheBall()
	{
		using (Play play = new Play())
		{
			// 0.2 s lets the main menu appear, and 1.5 s after the tap the MiniGame scene is
			// loaded.
			play.Run("wait 0.2", "click TapToPlay ClickButton", "wait 1.5");
			Assert.Equal("MiniGame", Application.loadedLevelName);
			Rigidbody ball = Play.Find<Rigidbody>("Ball");
			float start = ball.position.y;
			play.Run("wait 3.6");
			Assert.True(ball.position.y > 20f);
			Assert.True(ball.position.y > start + 70f);
			// The cast comes before the division, so the score is whole height units over 20: y =
			// 85.3 gives 85 / 20 = 4, shown as "4".
			Assert.Equal(((int)ball.position.y / 20).ToString(), Play.Find<TextMesh>("CurrentScore").text);
			// The neighbouring score labels are drawn faded, at alpha 0.3.
			Assert.Equal(0.3f, Play.Find<TextMesh>("PreviousScore").color.a);
			Assert.Equal(0.3f, Play.Find<TextMesh>("NextScore").color.a);
			Assert.True(play.Logged("Audio: play BallSound (loop) volume 1.00"));
		}
	}

	[Fact]
	public void ACrashEndsInTheEndMenuWithScoreAndBestScoreThatLasts()
	{
		using (Play play = new Play())
		{
			// Ten seconds without steering is enough to crash.
			play.Run("wait 0.2", "click TapToPlay ClickButton", "wait 10");
			Assert.True(play.Logged("Audio: play Crash once"));
			Assert.Equal("EndGameMenu", Application.loadedLevelName);
			int score = DataManager.m_score;
			Assert.True(score > 0);
			Assert.Equal(score.ToString(), Play.Find<Text>("ScoreText").text);
			Assert.Equal(score.ToString(), Play.Find<Text>("BestScoreText").text);

			// A new run over the same data folder must read the best score back from what was
			// stored.
			play.Start(null, false);
			Assert.Equal(score, DataManager.m_bestScore);
		}
	}

	[Fact]
	public void HomeGoesToTheMainMenuWithTheFirstColourAndReplayPlaysAgain()
	{
		using (Play play = new Play())
		{
			play.Run("wait 0.2", "click TapToPlay ClickButton", "wait 10", "click ReplayButton ClickButton", "wait 1.5");
			Assert.Equal("MiniGame", Application.loadedLevelName);
			// Replay moves on to a second colour; going home and playing again brings back the
			// first one, (0.3, 0.8, 1).
			Color second = GameStatics.Instance.SceneBrightColor;
			play.Run("wait 10", "click HomeButton ClickButton", "wait 1.5");
			Assert.Equal("MainMenu", Application.loadedLevelName);
			play.Run("click TapToPlay ClickButton", "wait 1.5");
			Assert.NotEqual(second, GameStatics.Instance.SceneBrightColor);
			Assert.Equal(new Color(0.3f, 0.8f, 1f), GameStatics.Instance.SceneBrightColor);
		}
	}

	[Fact]
	public void TheBackKeyAsksBeforeLeavingTheMainMenuAndLeavesAGame()
	{
		using (Play play = new Play())
		{
			// Escape on the main menu asks first; "No" closes the alert without quitting, while
			// escape in a game or on the end menu goes straight to the main menu.
			play.Run("wait 1", "key escape");
			Assert.Contains("alert: Exit game | Do you really want to leave the game? | Yes | No", play.Run("screen"));
			play.Run("alert No", "wait 0.5");
			Assert.False(Host.quitRequested);
			play.Run("click TapToPlay ClickButton", "wait 1.5", "key escape", "wait 0.5");
			Assert.Equal("MainMenu", Application.loadedLevelName);
			play.Run("scene EndGameMenu", "key escape", "wait 0.1");
			Assert.Equal("MainMenu", Application.loadedLevelName);
			play.Run("key escape", "alert Yes");
			Assert.True(Host.quitRequested);
		}
	}

	[Fact]
	public void LabelsShowTheLocalizedTexts()
	{
		using (Play play = new Play())
		{
			// Set after the Play is built, so the one-second wait lets the labels pick up the
			// language.
			Host.systemLanguage = SystemLanguage.Korean;
			play.Run("wait 1");
			LocalizationManager localization = LocalizationManager.GetInstance();
			Assert.Equal("korean", localization.GetCurrentLanguage());
			Assert.Equal("Yes", localization.GetText("Yes"));
			Assert.Equal("PORTAL RUN", Play.Find<Text>("Title").text);
			Assert.Equal("TAP TO PLAY", Play.Find<TextMesh>("Logo3D").text);

			// A label whose key has no text shows the key with "!!!" in front of it.
			InternationalLabel missing = new GameObject("Missing", typeof(RectTransform)).AddComponent<InternationalLabel>();
			missing.gameObject.AddComponent<Text>();
			missing.m_key = "Credits";
			play.Run("wait 0.1");
			Assert.Equal("!!!Credits", missing.GetComponent<Text>().text);
			// CapitalizeFirst gives "bEST SCORE" as "Best score", only the first letter in upper
			// case.
			Assert.Equal("Best score", InternationalLabel.ChangeCase("bEST SCORE", InternationalLabel.caseFormat.CapitalizeFirst));
		}
	}

	// a number that the screen prints after the words given
	private static float Shown(string screen, string words)
	{
		// The words must appear in the screen text and the number must end at a space or a
		// newline; for "ball: x 1.25 y" with words "ball: x ", the result is 1.25.
		int at = screen.IndexOf(words) + words.Length;
		return float.Parse(screen.Substring(at, screen.IndexOfAny(new char[] { ' ', '\n' }, at) - at), System.Globalization.CultureInfo.InvariantCulture);
	}

	[Fact]
	public void TouchesSteerTheBall()
	{
		using (Play play = new Play())
		{
			play.Run("wait 0.2", "click TapToPlay ClickButton", "wait 3", "touch right", "wait 0.1");
			Rigidbody ball = Play.Find<Rigidbody>("Ball");
			// Steering sets the sideways speed to 0.45 times the climbing speed, left or right,
			// compared to one decimal place.
			Assert.Equal(ball.velocity.y * 0.45f, ball.velocity.x, 1);
			play.Run("touch left", "wait 0.1");
			Assert.Equal(-ball.velocity.y * 0.45f, ball.velocity.x, 1);
			play.Run("touch none", "wait 0.1");
			Assert.Equal(0f, ball.velocity.x);
		}
	}

	[Fact]
	public void CeilingPiecesRollTheCameraUpAndBackAndACrashUpThereIsAnAchievement()
	{
		using (Play play = new Play())
		{
			play.Run("wait 0.2", "click TapToPlay ClickButton", "wait 2.5");
			Rigidbody ball = Play.Find<Rigidbody>("Ball");
			Transform camera = GameStatics.Instance.CameraTransform;
			// Puts the GoUp piece three units above the ball so that the ball reaches it within
			// the next second.
			Play.Find<Rigidbody>("GoUp").position = ball.position + new Vector3(0f, 3f, 0f);
			play.Run("wait 1");
			Assert.False(CameraRoad.IsCurrentRoadDown);
			// The ball runs at z -16.5 on the ceiling and at -0.087 on the floor.
			Assert.Equal(-16.5f, ball.position.z);
			Assert.Equal(Quaternion.Euler(CameraRoad.CameraUpEuler), camera.rotation);
			Assert.Equal(CameraRoad.CameraDownPosition.z, camera.position.z);
			Assert.True(play.Logged("Reported 1 steps of 25 for achievement_playing_on_ceiling"));

			Play.Find<Rigidbody>("GoDown").position = ball.position + new Vector3(0f, 3f, 0f);
			play.Run("wait 1");
			Assert.True(CameraRoad.IsCurrentRoadDown);
			Assert.Equal(-0.087f, ball.position.z);
			Assert.Equal(Quaternion.Euler(CameraRoad.CameraDownEuler), camera.rotation);
			Assert.Equal(CameraRoad.CameraUpPosition.z, camera.position.z);

			Play.Find<Rigidbody>("GoUp").position = ball.position + new Vector3(0f, 3f, 0f);
			play.Run("wait 0.5");
			// Moves the first pooled structure onto the ceiling's depth just ahead of the ball to
			// force a crash up there.
			GameObject.Find("Structure0(Clone)").GetComponent<Rigidbody>().position = new Vector3(0f, ball.position.y + 3f, -16.8f);
			play.Run("wait 0.5");
			Assert.True(GameStatics.Instance.IsGameOver);
			Assert.True(play.Logged("Unlocked achievement achievement_crash_on_ceiling"));
		}
	}

	// steers towards the next gap that the screen shows, through the side portal when it is too far
	[Fact]
	public void ALongRunGoesThroughWallPortalsAndCeilingsOnPooledPieces()
	{
		using (Play play = new Play())
		{
			play.Run("wait 0.2", "click TapToPlay ClickButton", "wait 1.5");
			int clones = 0;
			// The steering rule: a gap more than 9 units away is reached through the side portal
			// by steering away from it; otherwise the ball steers towards it and goes straight
			// within 0.4. For example dx = 12 gives "touch left", dx = 3 gives "touch right" and
			// dx = 0.2 gives "touch none".
			for (int frame = 0; frame < 2500; frame++)
			{
				string screen = play.Run("screen");
				float dx = Shown(screen, " gap x ") - Shown(screen, "ball: x ");
				play.Run(System.Math.Abs(dx) > 9f ? (dx > 0f ? "touch left" : "touch right") : (dx > 0.4f ? "touch right" : (dx < -0.4f ? "touch left" : "touch none")));
				// Advances the game by exactly one frame, so the steering is read afresh on every
				// frame.
				Host.RunFrame();
				if (frame == 500)
				{
					clones = System.Array.FindAll(Host.Objects(), go => go.name.EndsWith("(Clone)")).Length;
				}
			}
			Assert.False(GameStatics.Instance.IsGameOver);
			Assert.True(ScoreHelper.Instance.GetScore() > 80);
			Assert.True(play.Logged("Audio: play EnterPortalLeft once") && play.Logged("Audio: play EnterPortalRight once"));
			Assert.True(play.Logged("Audio: play GoUp once") && play.Logged("Audio: play GoDown once"));
			Assert.Equal(2, Tutorial.Instance.tutorialsShowed);
			// The same number of clones at frame 500 and at the end shows that the pieces are
			// reused rather than created again.
			Assert.Equal(clones, System.Array.FindAll(Host.Objects(), go => go.name.EndsWith("(Clone)")).Length);
		}
	}
}
