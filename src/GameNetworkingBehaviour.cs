/*
 * Signs the player in once the network layer is ready, from one object kept across scenes. It also
 * holds the achievement ids set in the Inspector.
 */
using GameNetworking;
using UnityEngine;

public class GameNetworkingBehaviour : MonoBehaviour {
	private static GameNetworkingBehaviour instance;
	public static GameNetworkingBehaviour Instance {
		get {
			return instance;
		}
	}

	[SerializeField]
	private string[] achievementIds;

	private void Awake () {
		if (instance != null && instance != this) {
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	private void Start () {
		if (GameNetwork.Instance.IsInitialized()) {
			SignIn(true);
		}
		else {
			// The handler is added before Initialize, so a result raised during that call is not
			// missed. SignIn removes the handler, so it runs once.
			GameNetwork.Instance.onInitialize += SignIn;
			GameNetwork.Instance.Initialize();
		}
	}

	private void SignIn (bool initialized) {
		GameNetwork.Instance.onInitialize -= SignIn;
		if (initialized && !GameNetwork.Instance.IsSignedIn()) {
			GameNetwork.Instance.SignIn();
		}
	}

	public string GetAchievementId (int index) {
		return achievementIds[index];
	}
}
