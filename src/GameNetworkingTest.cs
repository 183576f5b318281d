/*
 * Drives the GameNetworking singletons from an immediate-mode test screen. Start subscribes to the
 * network, leaderboard and achievement events, whose handlers set lastMessage for display. OnGUI
 * shows an Initialize button until the network is initialized, then sign-in or sign-out plus
 * controls to unlock, increment, reveal and reset the selected achievement and to send scores to
 * and open the selected leaderboard. The layout is drawn at a 600-unit-high virtual size scaled to
 * the screen.
 */
using UnityEngine;


using GameNetworking;



public class GameNetworkingTest : MonoBehaviour {
	
	private bool firstLoginFailed = false;
	
	private string[] achievements = { "ACHIEVEMENT_ID_1",
	                                  "ACHIEVEMENT_ID_2",
	                                  "ACHIEVEMENT_ID_3",
	                                  "ACHIEVEMENT_ID_4",
	                                  "ACHIEVEMENT_ID_5",
	                                  "ACHIEVEMENT_ID_6"};
	
	private string[] leaderboards = { "LEADERBOARD_ID_1",
	                                  "LEADERBOARD_ID_2",
	                                  "LEADERBOARD_ID_3",
	                                  "LEADERBOARD_ID_4",};
	
	private string[] achievementTypes = { "Unlock once", 
										  "Incremental (7 steps)", 
										  "Unlock once (Hidden)", 
										  "Incremental (7 steps, hidden)", 
										  "Unlock once", 
										  "Incremental (7 steps)"};
	
	private string[] leaderboardTypes = { "Highest score", 
										  "Richer player", 
										  "Lifes wasted (lower is better)", 
										  "Survival time (Higher is better)"};
	
	/// <summary>
	/// Starts at 20000 and is multiplied by the list length in Start, giving 120000 here, a
	/// multiple of 6, so the modulo in OnGUI selects the first entry and Prev can be pressed many
	/// times before the counter goes negative, where C#'s % would yield a negative index.
	/// </summary>
	private int achievementSelected = 2 * 10000;
	
	private int leaderboardSelected = 2 * 10000;

	string lastMessage = "Game network not initialized";
	
	private int inputScore = 5000;

	private string inputScoreText = "5000";

	int baseWidth = 480;

	int baseHeight = 600;

	void Start () {
		this.achievementSelected *= this.achievements.Length;
		this.leaderboardSelected *= this.leaderboards.Length;
		GameNetwork.Instance.onInitialize += this.GNInitialized;
		GameNetwork.Instance.onSignedIn += this.GNSignedIn;
		GameNetwork.Instance.onSignedOut += this.GNSignedOut;
		Leaderboard.Instance.onScoreSent += this.LBScoreSent;
		Achievement.Instance.onProgressReported += this.ACReported;
	}
	
	void GNInitialized(bool success){
		if(success){
			this.lastMessage = "Game network succefully initialized";
		}else{
			this.lastMessage = "Game network failed to initialize";
		}
	}
	
	void GNSignedIn(bool success){
		this.firstLoginFailed = !success;
		if(success){
			Debug.Log("USER ID: " + GameNetwork.Instance.GetUserId());
			this.lastMessage = "User signed in";
		}else{
			this.lastMessage = "User failed to sign in";
		}
	}
	
	void GNSignedOut(){
		this.lastMessage = "User signed out";
	}
	
	void LBScoreSent(bool success){
		if(success){
			this.lastMessage = "Score succefully sent";
		}else{
			this.lastMessage = "Failed to send score";
		}
	}
	
	void ACReported(bool success){
		if(success){
			this.lastMessage = "Achievement succefully reported";
		}else{
			this.lastMessage = "Failed to report achievement";
		}
	}

	void OnGUI(){
		this.ScaleGUI();
		GUILayout.BeginVertical();
		GUILayout.Label(this.lastMessage);
		if(!GameNetwork.Instance.IsInitialized()){
			// While initialization is under way no button is drawn, so Initialize cannot be
			// requested again.
			if(GameNetwork.Instance.IsInitializing()){
				
			}else if(GUILayout.Button("Initialize game network")){
				this.lastMessage = "Game network initializing...";
				GameNetwork.Instance.Initialize();
			}
		}else{
			if(!GameNetwork.Instance.IsSignedIn()){
				if(GameNetwork.Instance.IsSigningIn()){
					
				}else if(GUILayout.Button("Sign-in")){
					this.lastMessage = "User signing in...";
					GameNetwork.Instance.SignIn();
				}
			}else{
				if(GUILayout.Button("Sing out")){
					GameNetwork.Instance.SignOut();
				}
			}
			GUILayout.Label("\n-- ACHIEVEMENTS --");
			// Prev and Next change the raw counter and the shown index is its remainder, so 120001
			// gives entry 2 of 6 and stepping wraps round.
			int achSelected = this.achievementSelected % this.achievements.Length;
			GUILayout.BeginHorizontal();
				if(GUILayout.Button("Prev"))this.achievementSelected--;
				GUILayout.Label("Achievement selected: " + (achSelected + 1));
				if(GUILayout.Button("Next"))this.achievementSelected++;
			GUILayout.EndHorizontal();
			GUILayout.Label("Type: " + this.achievementTypes[achSelected]);
			if(GUILayout.Button("Unlock")){
				this.lastMessage = "Unlocking achievement " + (achSelected + 1);
				Achievement.Instance.Unlock(this.achievements[achSelected]);
			}
			if(GUILayout.Button("Increase 1/7")){
				this.lastMessage = "Increasing achievement " + (achSelected + 1);
				Achievement.Instance.ReportProgress(this.achievements[achSelected], 1, 7);
			}
			if(GUILayout.Button("Reveal (if hidden)")){
				this.lastMessage = "Revealing achievement " + (achSelected + 1);
				Achievement.Instance.Reveal(this.achievements[achSelected]);
			}
			if(GUILayout.Button("Show achievements UI")){
				Achievement.Instance.OpenUI();
			}
			if(GUILayout.Button("Reset achievements")){
				this.lastMessage = "Restrting achievements";
				Achievement.Instance.ResetAchievements();
			}
			GUILayout.Label("\n-- LEADERBOARDS --");
			// Same scheme as for achievements: 80000 starts at the first of the 4 leaderboards.
			int lbSelected = this.leaderboardSelected % this.leaderboards.Length;
			GUILayout.BeginHorizontal();
				if(GUILayout.Button("Prev"))this.leaderboardSelected--;
				GUILayout.Label("Leaderboard selected: " + (lbSelected + 1));
				if(GUILayout.Button("Next"))this.leaderboardSelected++;
			GUILayout.EndHorizontal();
			GUILayout.Label("Type: " + this.leaderboardTypes[lbSelected]);
			GUILayout.BeginHorizontal();
				if(GUILayout.Button("Send this score ->")){
					// The score sent is inputScore, widened from int to long.
					Leaderboard.Instance.SendScore(this.leaderboards[lbSelected], this.inputScore);
				}
				this.inputScoreText = GUILayout.TextField(this.inputScoreText);
				int score;
				// inputScore keeps its last parsed value while the text is not a valid int, so the
				// button sends the last number that parsed.
				if(int.TryParse(this.inputScoreText, out score))this.inputScore = score;
			GUILayout.EndHorizontal();
			GUILayout.BeginHorizontal();
				if(GUILayout.Button("Open this leaderboard UI")){
					Leaderboard.Instance.OpenUI(this.leaderboards[lbSelected]);
				}
				if(GUILayout.Button("Open main UI")){
					Leaderboard.Instance.OpenUI();
				}
			GUILayout.EndHorizontal();
			if(GUILayout.Button("Reset leaderboards")){
				this.lastMessage = "Restrting leaderboards";
				Leaderboard.Instance.ResetLeaderboards();
			}
		}
		GUILayout.EndVertical();
		this.ResetGUI();
	}
	
	void ScaleGUI(){
		// Holds baseHeight at 600 and derives baseWidth from the screen aspect, so both axes scale
		// by the same factor: an 800 by 1200 screen gives a base width of 400 and a scale of 2 on
		// each axis.
		this.baseWidth = Mathf.RoundToInt(this.baseHeight / ((float)Screen.height / Screen.width));
		Vector2 ratio = new Vector2((float)Screen.width / this.baseWidth, (float)Screen.height / this.baseHeight);
		Matrix4x4 identityMatrix = Matrix4x4.identity;
		identityMatrix.SetTRS(Vector3.one, Quaternion.identity , new Vector3(ratio.x, ratio.y, 1));
		GUI.matrix = identityMatrix;
	}
	
	void ResetGUI(){
		// Restores the identity matrix after drawing so later GUI code in the same frame is not
		// scaled.
		GUI.matrix = Matrix4x4.identity;
	}
}
