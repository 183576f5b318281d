// Stand-in for Unity's Social API (Unity cannot be had here). Social forwards to the active platform;
// until a plug-in activates one, the default platform has nobody signed in and nothing stored.
using System;

namespace UnityEngine.SocialPlatforms
{
	public interface IAchievement
	{
		string id { get; }
		double percentCompleted { get; }
	}

	/// <summary>
	/// Only an id here; Unity's ILocalUser also has authenticated, userName and Authenticate.
	/// </summary>
	public interface ILocalUser
	{
		string id { get; }
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ReportScore(long score, string board, Action<bool> callback);
		void LoadAchievements(Action<IAchievement[]> callback);
		void ShowAchievementsUI();
		void ShowLeaderboardUI();
	}

	internal sealed class DefaultPlatform : ISocialPlatform, ILocalUser
	{
		public string id
		{
			get { return "0"; }
		}

		public ILocalUser localUser
		{
			get { return this; }
		}

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			callback(false);
		}

		public void LoadAchievements(Action<IAchievement[]> callback)
		{
			callback(new IAchievement[0]);
		}

		public void ShowAchievementsUI()
		{
			Debug.Log("Social: no platform to show achievements");
		}

		public void ShowLeaderboardUI()
		{
			Debug.Log("Social: no platform to show leaderboards");
		}
	}
}

namespace UnityEngine
{
	using UnityEngine.SocialPlatforms;

	public static class Social
	{
		private static ISocialPlatform active = new DefaultPlatform();

		/// <summary>
		/// Write-only here, whereas Unity's Social.Active can also be read.
		/// </summary>
		public static ISocialPlatform Active
		{
			set { active = value; }
		}

		public static ILocalUser localUser
		{
			get { return active.localUser; }
		}

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			active.ReportScore(score, board, callback);
		}

		public static void LoadAchievements(Action<IAchievement[]> callback)
		{
			active.LoadAchievements(callback);
		}

		public static void ShowAchievementsUI()
		{
			active.ShowAchievementsUI();
		}

		public static void ShowLeaderboardUI()
		{
			active.ShowLeaderboardUI();
		}
	}
}
