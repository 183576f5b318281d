/*
 * Base for the sign-in service. Instance is created on first use, a Google Play version on Android
 * and a placeholder elsewhere, and each subclass does the work behind Initialize, SignIn and the
 * state checks. A subclass calls PlatformInitialized to raise onInitialize. onSignedIn and
 * onSignedOut are public delegates that users such as Achievement and Leaderboard add handlers to.
 */
namespace GameNetworking {
    
    
    using System;
    using UnityEngine;
    
    
    public abstract class GameNetwork {
        
        private static GameNetwork instance;
        
        public Action<bool> onInitialize;
        
        public Action<bool> onSignedIn;
        
        public Action onSignedOut;
        
        public enum Provider {
            Placeholder,
            GooglePlayGamesServices,
        }
        
        public static GameNetwork Instance {
            get {
                if (instance == null) {
                    if (Application.platform == RuntimePlatform.Android) {
                        instance = new GameNetworkGPLAY();
                    }
                    else {
                        instance = new GameNetworkPlaceholder();
                    }
                }
                return instance;
            }
        }
        
        public abstract void Initialize();
        
        /// <summary>
        /// Only forwards to the subclass's own answer.
        /// </summary>
        public bool IsInitialized() {
            return this.IsPlatformInitialized();
        }
        
        protected abstract bool IsPlatformInitialized();
        
        public abstract bool IsInitializing();
        
        public abstract bool IsSignedIn();
        
        public abstract bool IsSigningIn();
        
        public abstract void SignIn();
        
        public abstract void SignOut();
        
        public abstract string GetUserId();
        
        // Does not change with signing in: it names the stored files
        public string GetDefaultUserId() {
            return SystemInfo.deviceUniqueIdentifier;
        }
        
        public abstract GameNetwork.Provider GetProvider();
        
        /// <summary>
        /// Raising is skipped when no handler is attached.
        /// </summary>
        protected void PlatformInitialized(bool success) {
            if (this.onInitialize != null) {
                this.onInitialize(success);
            }
        }
    }
}
