// Stand-in for the Google Play Games plug-in (a sign-in service that cannot be had here): Authenticate
// signs in a local player; achievements and scores are kept in memory; callbacks say false while nobody
// is signed in; showing a UI logs what it holds. Activate makes it UnityEngine.Social's active platform.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform
	{
		private static PlayGamesPlatform instance;
		private readonly BasicApi.LocalUser user = new BasicApi.LocalUser();
		private readonly Dictionary<string, double> progress = new Dictionary<string, double>();
		private readonly Dictionary<string, int> steps = new Dictionary<string, int>();
		private readonly Dictionary<string, long> scores = new Dictionary<string, long>();

		public static PlayGamesPlatform Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new PlayGamesPlatform();
				}
				return instance;
			}
		}

		internal static void Forget()
		{
			instance = null;
		}

		public static PlayGamesPlatform Activate()
		{
			Social.Active = Instance;
			return Instance;
		}

		public ILocalUser localUser
		{
			get { return user; }
		}

		/// <summary>
		/// Unlike the real plug-in, which contacts Google's service and can fail, this always
		/// succeeds and signs in a player named from the device id.
		/// </summary>
		public void Authenticate(Action<bool> callback)
		{
			user.id = "player" + SystemInfo.deviceUniqueIdentifier.Substring(0, 8);
			callback(true);
		}

		public bool IsAuthenticated()
		{
			return user.id.Length > 0;
		}

		public void SignOut()
		{
			user.id = string.Empty;
		}

		public void ReportProgress(string achievementId, double percent, Action<bool> callback)
		{
			if (IsAuthenticated())
			{
				double old;
				progress.TryGetValue(achievementId, out old);
				progress[achievementId] = Math.Max(old, percent);
			}
			callback(IsAuthenticated());
		}

		/// <summary>
		/// Steps are kept apart from percentages here, so increments never show in
		/// LoadAchievements, unlike the real service.
		/// </summary>
		public void IncrementAchievement(string achievementId, int stepsToIncrement, Action<bool> callback)
		{
			if (IsAuthenticated())
			{
				int old;
				steps.TryGetValue(achievementId, out old);
				steps[achievementId] = old + stepsToIncrement;
			}
			callback(IsAuthenticated());
		}

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			if (IsAuthenticated())
			{
				long old;
				scores[board] = scores.TryGetValue(board, out old) ? Math.Max(old, score) : score;
			}
			callback(IsAuthenticated());
		}

		public void LoadAchievements(Action<IAchievement[]> callback)
		{
			List<IAchievement> list = new List<IAchievement>();
			if (IsAuthenticated())
			{
				foreach (KeyValuePair<string, double> pair in progress)
				{
					list.Add(new BasicApi.AchievementProgress(pair.Key, pair.Value));
				}
			}
			callback(list.ToArray());
		}

		public void ShowAchievementsUI()
		{
			List<string> shown = new List<string>();
			foreach (KeyValuePair<string, double> pair in progress)
			{
				shown.Add(pair.Key + " " + pair.Value + "%");
			}
			foreach (KeyValuePair<string, int> pair in steps)
			{
				shown.Add(pair.Key + " " + pair.Value + " steps");
			}
			Debug.Log("Google Play achievements: " + string.Join(", ", shown.ToArray()));
		}

		public void ShowLeaderboardUI()
		{
			ShowLeaderboardUI(null);
		}

		public void ShowLeaderboardUI(string board)
		{
			List<string> shown = new List<string>();
			foreach (KeyValuePair<string, long> pair in scores)
			{
				if (board == null || board == pair.Key)
				{
					shown.Add(pair.Key + " " + pair.Value);
				}
			}
			Debug.Log("Google Play leaderboards: " + string.Join(", ", shown.ToArray()));
		}
	}
}

namespace GooglePlayGames.BasicApi
{
	public class LocalUser : ILocalUser
	{
		public string id = string.Empty;

		string ILocalUser.id
		{
			get { return id; }
		}
	}

	public class AchievementProgress : IAchievement
	{
		private readonly string achievementId;
		private readonly double percent;

		public AchievementProgress(string id, double percent)
		{
			achievementId = id;
			this.percent = percent;
		}

		public string id
		{
			get { return achievementId; }
		}

		public double percentCompleted
		{
			get { return percent; }
		}
	}
}
