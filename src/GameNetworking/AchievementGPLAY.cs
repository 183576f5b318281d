/*
 * Reports achievement progress to Google Play Games through PlayGamesPlatform and hands each
 * outcome to ProgressReported, including an immediate false result when no user is signed in.
 * Partial progress goes through IncrementAchievement, while progress that reaches its total,
 * Unlock and Reveal become percentage reports of 100 or 0 through the private Report method.
 * Unlocked state and completion percent are read from this.stored, not asked of the service.
 */
namespace GameNetworking {
    
    
    using UnityEngine;
    using GooglePlayGames;
    
    
    public class AchievementGPLAY : Achievement {
        
        public AchievementGPLAY() {
        }
        
        public override void OpenUI() {
            if (GameNetwork.Instance.IsSignedIn()) {
                Social.ShowAchievementsUI();
            }
        }
        
        public override void ReportProgress(string achievementId, int steps, int ofTotal) {
			// Report only if signed in
            if (GameNetwork.Instance.IsSignedIn()) {
                // Steps at or above the total, for example 7 of 7, are sent as a 100 percent
                // report; otherwise steps goes to IncrementAchievement as an increment, not as an
                // absolute count.
                if (steps >= ofTotal) {
                    this.Report(achievementId, 100);
                }
                else {
                    PlayGamesPlatform.Instance.IncrementAchievement(achievementId, steps, (bool success) => {
                        this.ProgressReported(achievementId, steps, ofTotal, success);
                    });
                }
            }
            else {
                // The failure is reported synchronously, so callers still get a result while
                // signed out.
                this.ProgressReported(achievementId, steps, ofTotal, false);
            }
        }
        
        public override void Unlock(string achievementId) {
            this.Report(achievementId, 100);
        }
        
        public override void Reveal(string achievementId) {
            this.Report(achievementId, 0);
        }
        
        private void Report(string achievementId, double totalPercent) {
			// Report only if signed in
            if (GameNetwork.Instance.IsSignedIn()) {
                PlayGamesPlatform.Instance.ReportProgress(achievementId, totalPercent, (bool success) => {
                    this.ProgressReported(achievementId, totalPercent, success);
                });
            }
            else {
                this.ProgressReported(achievementId, totalPercent, false);
            }
        }
        
        protected override bool ShouldSendPendingAchievements() {
            return true;
        }
        
        public override void ResetAchievements() {
            base.ResetAchievements();
        }
        
        public override bool GetAchievementUnlocked(string achievementId) {
            return this.stored.GetAchievement(achievementId).IsCompleted();
        }
        
        public override double GetAchievementCompletedPercent(string achievementId) {
            return this.stored.GetAchievement(achievementId).GetCompletedPercent();
        }
    }
}
