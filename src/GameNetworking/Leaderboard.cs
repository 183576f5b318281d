/*
 * Keeps leaderboard scores for the running platform: Google Play on Android or a placeholder
 * elsewhere, made on first use. Initialize loads the stored scores and adds a sign-in handler, so
 * call it once, after GameNetwork exists. Subclasses send scores and report back through
 * ScoreSent, which records the outcome in the store and raises onScoreSent.
 */
namespace GameNetworking {
    
    
    using System;
    using UnityEngine;
    
    
    public abstract class Leaderboard {
        
        private static Leaderboard instance;
        
        private StorageLeaderboard stored = new StorageLeaderboard();
        
        public Action<bool> onScoreSent;
        
        public static Leaderboard Instance {
            get {
                if (instance == null) {
                    if (Application.platform == RuntimePlatform.Android) {
                        instance = new LeaderboardGPLAY();
                    }
                    else {
                        instance = new LeaderboardPlaceholder();
                    }
                }
                return instance;
            }
        }
        
        public void Initialize() {
            this.stored.Load();
            GameNetwork.Instance.onSignedIn += this.SignedIn;
        }
        
        public abstract void SendScore(string leaderboardId, long score);
        
        public abstract void OpenUI();
        
        public abstract void OpenUI(string leaderboardId);
        
        protected abstract bool ShouldSendPendingLeaderboards();
        
        public virtual void ResetLeaderboards() {
            this.stored.Reset();
        }
        
        protected void ScoreSent(string leaderboardId, long score, bool success) {
            this.stored.UpdateStatus(leaderboardId, score, success);
            if (this.onScoreSent != null) {
                this.onScoreSent(success);
            }
        }
        
        /// <summary>
        /// Unlike Achievement, nothing is loaded from the platform before pending scores are sent.
        /// They go out only on a successful sign-in, and only when the subclass allows it.
        /// </summary>
        private void SignedIn(bool success) {
            if (success && this.ShouldSendPendingLeaderboards()) {
                this.stored.SendPendingLeaderboards();
            }
        }
    }
}
