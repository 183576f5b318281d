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
			string screen = play.Run("screen");
			Assert.Contains("scene: MainMenu", screen);
			Assert.Contains("TapToPlay: \"Tap to play\"", screen);
			Assert.True(play.Logged("Audio: play InGame (loop)"));
		}
	}

	[Fact]
	public void TapToPlayStartsARunWhoseScoreRisesWithTheBall()
	{
		using (Play play = new Play())
		{
			play.Run("wait 0.2", "click TapToPlay ClickButton", "wait 1.5");
			Assert.Equal("MiniGame", Application.loadedLevelName);
			Rigidbody ball = Play.Find<Rigidbody>("Ball");
			float start = ball.position.y;
			play.Run("wait 3.6");
			Assert.True(ball.position.y > 20f);
			Assert.True(ball.position.y > start + 70f);
			Assert.Equal(((int)ball.position.y / 20).ToString(), Play.Find<TextMesh>("CurrentScore").text);
		}
	}

	[Fact]
	public void ACrashEndsInTheEndMenuWithScoreAndBestScoreThatLasts()
	{
		using (Play play = new Play())
		{
			play.Run("wait 0.2", "click TapToPlay ClickButton", "wait 10");
			Assert.True(play.Logged("Audio: play Crash once"));
			Assert.Equal("EndGameMenu", Application.loadedLevelName);
			int score = DataManager.m_score;
			Assert.True(score > 0);
			Assert.Equal(score.ToString(), Play.Find<Text>("ScoreText").text);
			Assert.Equal(score.ToString(), Play.Find<Text>("BestScoreText").text);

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
			play.Run("wait 1", "key escape");
			Assert.Contains("alert: Exit game | Do you really want to leave the game? | Yes | No", play.Run("screen"));
			play.Run("alert No", "wait 0.5");
			Assert.False(Host.quitRequested);
			play.Run("click TapToPlay ClickButton", "wait 1.5", "key escape", "wait 0.5");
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
			Host.systemLanguage = SystemLanguage.Korean;
			play.Run("wait 1");
			LocalizationManager localization = LocalizationManager.GetInstance();
			Assert.Equal("korean", localization.GetCurrentLanguage());
			Assert.Equal("Yes", localization.GetText("Yes"));
			Assert.Equal("PORTAL RUN", Play.Find<Text>("Title").text);
			Assert.Equal("TAP TO PLAY", Play.Find<TextMesh>("Logo3D").text);

			InternationalLabel missing = new GameObject("Missing", typeof(RectTransform)).AddComponent<InternationalLabel>();
			missing.gameObject.AddComponent<Text>();
			missing.m_key = "Credits";
			play.Run("wait 0.1");
			Assert.Equal("!!!Credits", missing.GetComponent<Text>().text);
			Assert.Equal("Best score", InternationalLabel.ChangeCase("bEST SCORE", InternationalLabel.caseFormat.CapitalizeFirst));
		}
	}
}
