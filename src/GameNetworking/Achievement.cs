/*
 * Keeps achievements for whichever platform is running. Instance is made on first use: a Google
 * Play version on Android and a placeholder elsewhere. Initialize loads what was stored and adds a
 * handler to GameNetwork's sign-in delegate; each call adds another handler, so it should run
 * once. Subclasses report to their platform and then call ProgressReported. That records the
 * result in the store and raises onProgressReported with the success flag.
 */
namespace GameNetworking {
    
    
    using System;
    using UnityEngine;
    using UnityEngine.SocialPlatforms;
    
    
    public abstract class Achievement {
        
        private static Achievement instance;
        
        protected StorageAchievement stored = new StorageAchievement();
        
        public Action<bool> onProgressReported;
        
        public static Achievement Instance {
            get {
                if (instance == null) {
                    if (Application.platform == RuntimePlatform.Android) {
                        instance = new AchievementGPLAY();
                    }
                    else {
                        instance = new AchievementPlaceholder();
                    }
                }
                return instance;
            }
        }
        
        public void Initialize() {
            this.stored.Load();
            GameNetwork.Instance.onSignedIn += this.SignedIn;
        }
        
        public abstract void ReportProgress(string achievementId, int steps, int ofTotal);
        
        public abstract void Unlock(string achievementId);
        
        public abstract void Reveal(string achievementId);
        
        public abstract void OpenUI();
        
        protected abstract bool ShouldSendPendingAchievements();
        
        public virtual void ResetAchievements() {
            this.stored.Reset();
        }
        
        public abstract bool GetAchievementUnlocked(string achievementId);
        
        public abstract double GetAchievementCompletedPercent(string achievementId);
        
        /// <summary>
        /// The two overloads match the two ways progress is reported: steps out of a total, or a
        /// total percentage.
        /// </summary>
        protected void ProgressReported(string achievementId, int steps, int ofTotal, bool success) {
            this.stored.UpdateStatus(achievementId, steps, ofTotal, success);
            this.Reported(success);
        }
        
        protected void ProgressReported(string achievementId, double totalPercent, bool success) {
            this.stored.UpdateStatus(achievementId, totalPercent, success);
            this.Reported(success);
        }
        
        private void Reported(bool success) {
            if (this.onProgressReported != null) {
                this.onProgressReported(success);
            }
        }
        
        // After a sign-in: take the platform's progress, then send what is pending
        private void SignedIn(bool success) {
            if (success) {
                // Merging and sending both run inside the load callback, so pending items are sent
                // only after the platform's list has come back and been merged. A failed sign-in
                // does nothing.
                Social.LoadAchievements((IAchievement[] achievements) => {
                    this.stored.MergeAchievements(achievements);
                    if (this.ShouldSendPendingAchievements()) {
                        this.stored.SendPendingAchievements();
                    }
                });
            }
        }
    }
}
