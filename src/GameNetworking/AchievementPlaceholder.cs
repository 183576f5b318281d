/*
 * Stands in for an achievement service without contacting one: each call writes a line to the
 * Unity console and then calls ProgressReported, with success equal to whether GameNetwork reports
 * a signed-in user. Unlock and Reveal are reported as 100 and 0 percent, the same values the Play
 * Games version uses, and lookups come from this.stored.
 */
namespace GameNetworking {
    
    
	using UnityEngine;

    public class AchievementPlaceholder : Achievement {
        
        public AchievementPlaceholder() {
        }
        
        public override void ReportProgress(string achievementId, int steps, int ofTotal) {
            // Placeholder for achievement reporting
            Debug.Log("Reported " + steps + " steps of " + ofTotal + " for " + achievementId);
            // ProgressReported runs before this method returns, and steps is passed as given even
            // when it reaches ofTotal.
            this.ProgressReported(achievementId, steps, ofTotal, GameNetwork.Instance.IsSignedIn());
        }
        
        public override void Unlock(string achievementId) {
            // Placeholder for achievement unlocking
            Debug.Log("Unlocked achievement " + achievementId);
            this.ProgressReported(achievementId, 100d, GameNetwork.Instance.IsSignedIn());
        }
        
        public override void Reveal(string achievementId) {
            // Placeholder for revelating
            Debug.Log("Revealed achievement " + achievementId);
            this.ProgressReported(achievementId, 0d, GameNetwork.Instance.IsSignedIn());
        }
        
        /// <summary>
        /// Opening the UI only logs; it does not call ProgressReported.
        /// </summary>
        public override void OpenUI() {
            // Placeholder for opening achievements UI
            if (GameNetwork.Instance.IsSignedIn()) {
                Debug.Log("Achievements gui opened ");
            }
            else {
                Debug.Log("Error: Used not signed in");
            }
        }
        
        protected override bool ShouldSendPendingAchievements() {
            return true;
        }
        
        public override bool GetAchievementUnlocked(string achievementId) {
            return this.stored.GetAchievement(achievementId).IsCompleted();
        }
        
        public override double GetAchievementCompletedPercent(string achievementId) {
            return this.stored.GetAchievement(achievementId).GetCompletedPercent();
        }
    }
}
