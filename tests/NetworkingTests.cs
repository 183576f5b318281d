/*
 * Drives the GameNetworkingTest screen with "gui" commands, which press the button with that exact
 * label, and with "type", then checks the status text and the log. Runs without Android use the
 * placeholder provider, and Android runs use Google Play. Progress made while signed out must go
 * out at the sign-in, and the stored progress file is read back only when it is unchanged and on
 * the same device. SentAfterANewRun and StoredFile reuse the Play's data folder across runs.
 */
using System.IO;
using GameNetworking;
using UnityEngine;
using Xunit;

// Game networking through the GameNetworkingTest screen, both providers, and stored progress
public class NetworkingTests
{
	private static string Screen(Play play)
	{
		return play.Run("screen");
	}

	[Fact]
	public void ThePlaceholderInitializesSignsInUnlocksAndSendsAScore()
	{
		using (Play play = new Play())
		{
			play.Run("scene GameNetworkingTest", "gui Initialize game network");
			Assert.Contains("gui: Game network succefully initialized", Screen(play));
			play.Run("gui Sign-in");
			Assert.Contains("gui: User signed in", Screen(play));
			play.Run("gui Next", "gui Unlock");
			Assert.Contains("gui: Achievement succefully reported", Screen(play));
			Assert.True(Achievement.Instance.GetAchievementUnlocked("ACHIEVEMENT_ID_2"));
			// Types the score into the field before the send button is pressed.
			play.Run("type 1234", "gui Send this score ->");
			Assert.Contains("gui: Score succefully sent", Screen(play));
			Assert.True(play.Logged("Send 1234 score to leaderboardLEADERBOARD_ID_1"));
			play.Run("gui Sing out");
			Assert.Contains("gui: User signed out", Screen(play));
		}
	}

	[Fact]
	public void ProgressMadeSignedOutIsSentAfterTheSignIn()
	{
		using (Play play = new Play())
		{
			// Unlocking and sending while signed out fail, yet both are kept and then sent at the
			// sign-in: 100000 steps and a score of 5000.
			play.Run("scene GameNetworkingTest", "gui Initialize game network", "gui Unlock");
			Assert.Contains("gui: Failed to report achievement", Screen(play));
			play.Run("gui Send this score ->");
			Assert.Contains("gui: Failed to send score", Screen(play));
			Assert.False(play.Logged("Reported 100000 steps of 100000 for ACHIEVEMENT_ID_1"));
			play.Run("gui Sign-in");
			Assert.True(play.Logged("Reported 100000 steps of 100000 for ACHIEVEMENT_ID_1"));
			Assert.True(play.Logged("Send 5000 score to leaderboardLEADERBOARD_ID_1"));
			Assert.Equal(100d, Achievement.Instance.GetAchievementCompletedPercent("ACHIEVEMENT_ID_1"));

			// a lower score sent later leaves the unsent best score pending
			StorageLeaderboard store = new StorageLeaderboard();
			// An unsent 9000 followed by a sent 100 must leave the leaderboard pending.
			store.UpdateStatus("LEADERBOARD_ID_2", 9000, false);
			store.UpdateStatus("LEADERBOARD_ID_2", 100, true);
			Assert.True(store.GetLeaderboard("LEADERBOARD_ID_2").IsPending());
		}
	}

	private static bool SentAfterANewRun(Play play)
	{
		// A new run over the same folder that signs in; true when the stored achievement is
		// reported again.
		play.Start(null, false);
		play.Run("scene GameNetworkingTest", "gui Initialize game network", "gui Sign-in");
		return play.Logged("Reported 100000 steps of 100000 for ACHIEVEMENT_ID_1");
	}

	private static string StoredFile(Play play)
	{
		play.Run("scene GameNetworkingTest", "gui Initialize game network", "gui Unlock");
		// Unlocking writes the stored file, whose name starts with "data04568"; the first match is
		// taken.
		return Directory.GetFiles(play.Data, "data04568*")[0];
	}

	[Fact]
	public void TheStoredFileIsReadBackOnThisDeviceOnly()
	{
		using (Play play = new Play())
		{
			StoredFile(play);
			Assert.True(SentAfterANewRun(play));
		}
		using (Play play = new Play())
		{
			string file = StoredFile(play);
			byte[] bytes = File.ReadAllBytes(file);
			// Flips one bit near the end of the stored file; the changed file must not be read
			// back.
			bytes[bytes.Length - 9] ^= 1;
			File.WriteAllBytes(file, bytes);
			Assert.False(SentAfterANewRun(play));
		}
		using (Play play = new Play())
		{
			string file = StoredFile(play);
			string otherDevice = "0123456789abcdef0123456789abcdef";
			// Gives the file the name expected for the other device, then runs as that device; the
			// progress must still not be read back.
			File.Move(file, Path.Combine(play.Data, "data04568" + otherDevice.GetHashCode()));
			play.Start(null, false);
			// Set after Start, which resets Host.
			Host.deviceUniqueIdentifier = otherDevice;
			play.Run("scene GameNetworkingTest", "gui Initialize game network", "gui Sign-in");
			Assert.False(play.Logged("Reported 100000 steps"));
			Assert.False(Achievement.Instance.GetAchievementUnlocked("ACHIEVEMENT_ID_1"));
		}
	}

	[Fact]
	public void GooglePlayTakesTheReportsOnceSignedIn()
	{
		using (Play play = new Play(null, true))
		{
			play.Run("scene GameNetworkingTest", "gui Initialize game network", "gui Sign-in");
			Assert.True(play.Logged("User signed in with google play: True"));
			Assert.Equal(GameNetwork.Provider.GooglePlayGamesServices, GameNetwork.Instance.GetProvider());
			play.Run("gui Unlock", "gui Show achievements UI", "gui Send this score ->", "gui Open main UI");
			Assert.True(play.Logged("Google Play achievements: ACHIEVEMENT_ID_1 100%"));
			Assert.True(play.Logged("Google Play leaderboards: LEADERBOARD_ID_1 5000"));
			Assert.Contains("gui: Score succefully sent", Screen(play));
		}
	}
}
