/*
 * Simulates a game network with two flags. Initialize sets up the achievement and leaderboard
 * singletons once and reports success, and SignIn and SignOut flip signedIn and fire
 * onSignedIn(true) or onSignedOut before returning. Nothing here waits on a callback, so
 * IsInitializing and IsSigningIn return false.
 */
namespace GameNetworking {
    
    
	using UnityEngine;
    
    
    public class GameNetworkPlaceholder : GameNetwork {
        
        private bool initialized;
        
        private bool signedIn;
        
        public GameNetworkPlaceholder() {
        }
        
        public override void Initialize() {
            // Repeat calls do nothing, so the singletons are initialized and PlatformInitialized
            // is raised only on the first call.
            if (!this.initialized) {
                this.initialized = true;
                Achievement.Instance.Initialize();
                Leaderboard.Instance.Initialize();
                this.PlatformInitialized(true);
            }
        }
        
        protected override bool IsPlatformInitialized() {
            return this.initialized;
        }
        
        public override bool IsInitializing() {
            return false;
        }
        
        public override bool IsSignedIn() {
            return this.signedIn;
        }
        
        public override bool IsSigningIn() {
            return false;
        }
        
        /// <summary>
        /// Sign-in here cannot fail, so the failure path of onSignedIn is not exercised.
        /// </summary>
        public override void SignIn() {
            // Placeholder for user signing in (true or false)
            this.signedIn = true;
            if (this.onSignedIn != null) {
                this.onSignedIn(true);
            }
        }
        
        public override void SignOut() {
            // Placeholder for user signing out
            this.signedIn = false;
            if (this.onSignedOut != null) {
                this.onSignedOut();
            }
        }
        
        public override string GetUserId() {
            return "PlaceholderUser";
        }
        
        public override GameNetwork.Provider GetProvider() {
            return GameNetwork.Provider.Placeholder;
        }
    }
}
