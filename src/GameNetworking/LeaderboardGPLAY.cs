/*
 * Sends scores and opens leaderboard screens through Unity's Social API and the Play Games plugin,
 * passing each score's result to ScoreSent from the ReportScore callback. SendScore does not check
 * sign-in before calling the platform.
 */
namespace GameNetworking {
    
    
	using UnityEngine;
    using GooglePlayGames;
    using GooglePlayGames.BasicApi;
    
    
    public class LeaderboardGPLAY : Leaderboard {
        
        private StorageLeaderboard stored;
        
        public LeaderboardGPLAY() {
        }
        
        public override void OpenUI() {
			// Open UI for all leaderboards
            UnityEngine.Social.ShowLeaderboardUI();
        }
        
        /// <summary>
        /// Opens one leaderboard by id through the Play Games instance, while the other overload
        /// uses the generic Social call.
        /// </summary>
        public override void OpenUI(string leaderboardId) {
			// Open leaderboard of this specific id
            PlayGamesPlatform.Instance.ShowLeaderboardUI(leaderboardId);
        }
        
        public override void SendScore(string leaderboardId, long score) {
            Social.ReportScore(score, leaderboardId, (bool success) => {
                this.ScoreSent(leaderboardId, score, success);
            });
        }
        
        protected override bool ShouldSendPendingLeaderboards() {
            return true;
        }
        
        public override void ResetLeaderboards() {
		}
    }
}
