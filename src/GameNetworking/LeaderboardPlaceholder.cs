/*
 * Simulates leaderboards by logging: SendScore succeeds exactly when GameNetwork reports a
 * signed-in user and passes the outcome to ScoreSent before returning, and both OpenUI overloads
 * only write a console line.
 */
namespace GameNetworking {
    
    
	using UnityEngine;
    
    
    public class LeaderboardPlaceholder : Leaderboard {
        
        public LeaderboardPlaceholder() {
        }
        
        public override void SendScore(string leaderboardId, long score) {
            // Placeholder for leaderboard, to send scores.
            if (GameNetwork.Instance.IsSignedIn()) {
                Debug.Log("Send " + score + " score to leaderboard" + leaderboardId);
                this.ScoreSent(leaderboardId, score, true);
            }
            else {
                Debug.Log("Error: Used not signed in");
                // A signed-out send is reported as failed with the same id and score, so the
                // caller's failure path still runs.
                this.ScoreSent(leaderboardId, score, false);
            }
        }
        
        protected override bool ShouldSendPendingLeaderboards() {
            return true;
        }
        
        public override void OpenUI() {
            // Placeholder for leaderboards UI
            Debug.Log("Opened main leaderboards UI");
        }
        
        public override void OpenUI(string leaderboardId) {
            // Placeholder for leaderboards UI
            Debug.Log("Opened " + leaderboardId + " leaderboard UI");
        }
    }
}
