/*
 * Binds GameNetwork to Google Play Games. Initialize activates PlayGamesPlatform once, keeps its
 * instance in gplay, initializes the leaderboard and achievement singletons and reports success
 * through PlatformInitialized. Sign-in state is read from the platform, isAuthenticating marks an
 * Authenticate call in flight, and outcomes go out through onSignedIn and onSignedOut. IsSignedIn,
 * SignIn and SignOut use gplay, so Initialize must run before them.
 */
namespace GameNetworking {
    
    
    using UnityEngine;
    using GooglePlayGames;
    using GooglePlayGames.BasicApi;
	using UnityEngine.SocialPlatforms;
    
    
    public class GameNetworkGPLAY : GameNetwork {
        
        private PlayGamesPlatform gplay;
        
        private bool isAuthenticating;
        
        private bool isInitialized;
        
        public GameNetworkGPLAY() {
        }
        
        public override void Initialize() {
            // Initialize only once
            if (!this.isInitialized) {
                // Activate makes Play Games the active Social platform, which the Social calls in
                // this file and the leaderboard and achievement classes go through.
                PlayGamesPlatform.Activate();
                this.gplay = PlayGamesPlatform.Instance;
                this.isInitialized = true;
                Leaderboard.Instance.Initialize();
                Achievement.Instance.Initialize();
                this.PlatformInitialized(true);
            }
        }
        
        protected override bool IsPlatformInitialized() {
            return this.isInitialized;
        }
        
        public override bool IsSignedIn() {
            return this.gplay.IsAuthenticated();
        }
        
        public override void SignIn() {
            this.isAuthenticating = true;
			// Authenticate to google play services
            this.gplay.Authenticate((bool success) => {
				// Cleared on success and failure alike, so IsSigningIn returns to false whatever
				// the result.
				this.isAuthenticating = false;
                Debug.Log("User signed in with google play: " + success);
                if (this.onSignedIn != null) {
                    this.onSignedIn(success);
                }
            });
        }
        
        public override bool IsSigningIn() {
            return this.isAuthenticating;
        }

        public override void SignOut() {
			// Signout
            this.gplay.SignOut();
            if (this.onSignedOut != null) {
                this.onSignedOut();
            }
        }
        
        public override bool IsInitializing() {
            return false;
        }

        public override string GetUserId() {
            return UnityEngine.Social.localUser.id;
        }
        
        public override GameNetwork.Provider GetProvider() {
            return GameNetwork.Provider.GooglePlayGamesServices;
        }
    }
}
