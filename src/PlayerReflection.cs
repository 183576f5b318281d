/*
 * Coordinates two balls so the controlled one wraps across the side edges like a portal. Each
 * physics step copies the controlled ball's position and checks whether it lies on a portal stage.
 * Near a side edge, the other ball is placed at the opposite edge and shown. Past a closer edge
 * trigger, control swaps to that ball, and the mirror is hidden once it leaves the plane. Update
 * makes the camera follow and recomputes the edge triggers until game over, then freezes both
 * balls once. currentPlayerComponents and notPlayerComponents hold the shared state, and
 * ChangeActivePlayer swaps them together with their trigger flags.
 */
using UnityEngine;

public class PlayerReflection : MonoBehaviour {

	/// <summary>
	/// The camera starts following once the controlled ball's y reaches this value, and it never
	/// stops afterwards.
	/// </summary>
	private const float PLAYER_POSITION_TO_START_MOVING_CAM = -30f;

	private static PlayerReflection instance;
	public static PlayerReflection Instance {
		get {
			return instance;
		}
	}

	/// <summary>
	/// Copied from the controlled ball on every physics step.
	/// </summary>
	[HideInInspector]
	public float PlayerX;
	[HideInInspector]
	public float PlayerY;

	[SerializeField]
	private PlayerLogic firstPlayer;
	[SerializeField]
	private PlayerLogic secondPlayer;
	[SerializeField]
	private Transform planeTransform;

	private GameStatics GameStaticsInstance {
		get {
			if (gameStaticsInstance == null) {
				gameStaticsInstance = GameStatics.Instance;
			}
			return gameStaticsInstance;
		}
	}
	private StageGeneration StageGenerationInstance {
		get {
			if (stageGenerationInstance == null) {
				stageGenerationInstance = StageGeneration.Instance;
			}
			return stageGenerationInstance;
		}
	}
	private AudioManager AudioManagerInstance {
		get {
			if (audioManagerInstance == null) {
				audioManagerInstance = AudioManager.Instance;
			}
			return audioManagerInstance;
		}
	}

	private PlayerComponents currentPlayerComponents;
	private PlayerComponents notPlayerComponents;
	private PlayerComponents firstPlayerComponents;
	private PlayerComponents secondPlayerComponents;

	private bool isReflexPlayerOnScreen;
	private bool isCamFollowing;
	private bool isGameOverStateActivated;

	/// <summary>
	/// Trail length the trail managers restore to the controlled ball.
	/// </summary>
	private float trailTime = 1.5f;
	private float leftReflectionTrigger;
	private float rightReflectionTrigger;
	private float leftTakeControlTrigger;
	private float rightTakeControlTrigger;
	private float planeSize;
	private float partSize;
	/// <summary>
	/// Counts physics steps while the controlled trail is shorter than trailTime; at 3 the full
	/// length is restored.
	/// </summary>
	private int timerMain;

	private GameStatics gameStaticsInstance;
	private StageGeneration stageGenerationInstance;
	private AudioManager audioManagerInstance;

	void Awake () {
		instance = this;
	}

	void Start () {
		isGameOverStateActivated = false;
		isCamFollowing = false;
		// PlayerLogic builds its playerComponents in Awake, so they exist when this Start copies
		// them.
		InitializePlayerComponents();
		planeSize = StageGenerationInstance.PlaneSize;
		partSize = StageGenerationInstance.PartSize;
	}

	void Update () {
		if (!GameStaticsInstance.IsGameOver) {
			SetCameraMovement();
			SetTriggers();
		}
		else {
			ManageGameOverState();
		}
	}

	void FixedUpdate() {
		Vector3 position = currentPlayerComponents.rigidbody.position;
		PlayerX = position.x;
		PlayerY = position.y;
		
		// Stored in GameStatics so other scripts see the same answer.
		GameStaticsInstance.IsOnPortalStage = IsPlayerOnPortalStage(PlayerY);
		if (GameStaticsInstance.IsOnPortalStage) {
			if (!isReflexPlayerOnScreen && PlayerHasPassedReflectionTrigger(PlayerX)) {
				ActiveReflection(PlayerX);
			} 
			else if (isReflexPlayerOnScreen) {
				if (PlayerHasPassedControlTrigger(PlayerX)) {
					ChangeActivePlayer();
				}
				// param: isReflectionLeft
				if (PlayerReflectionIsNotOnScreen(PlayerX > 0f)) {
					ReflexPlayerToVisibleState(false);
				}
			}
			ManageReflexTrail();
			ManageMainTrail();
		}
		else {
			// Off a portal stage, the mirror is hidden again on every step.
			ReflexPlayerToVisibleState(false);
		}
	}

	public float GetPosition() {
		return currentPlayerComponents.rigidbody.position.y;
	}

	private bool IsPlayerOnPortalStage(float playerY) {
		// LastDequeued must be above 0, and y must be less than 9 above or less than 10 below it.
		// Example with a portal at 100: y 108 is true, y 91 is true, y 90 is false.
		float lastDequeuedPosition = StageGenerationInstance.queueOfPortalPositions.LastDequeued;
		return lastDequeuedPosition > 0 && ((playerY > lastDequeuedPosition && playerY - lastDequeuedPosition < 9f) || 
		(playerY < lastDequeuedPosition && lastDequeuedPosition - playerY < 10f));
	}

	/// <summary>
	/// While the mirror is shown, the controlled trail is restored after 3 short steps. Otherwise
	/// the mirror's trail shrinks by 0.02 per step until it is no longer positive.
	/// </summary>
	private void ManageReflexTrail() {
		if (currentPlayerComponents.trailRenderer != null) {
			if (isReflexPlayerOnScreen) {
				if (currentPlayerComponents.trailRenderer.time < trailTime) {
					timerMain++;
				}
				if (timerMain == 3) {
					timerMain = 0;
					currentPlayerComponents.trailRenderer.time = trailTime;
				}
			}
			else if (notPlayerComponents.trailRenderer.time > 0f) {
				notPlayerComponents.trailRenderer.time -= 0.02f;
			}
		}
	}

	private void ManageMainTrail() {
		if (currentPlayerComponents.trailRenderer.time < trailTime) {
			timerMain++;
		}
		if (timerMain == 3) {
			timerMain = 0;
			currentPlayerComponents.trailRenderer.time = trailTime;
		}
	}

	private void InitializePlayerComponents() {
		firstPlayerComponents = firstPlayer.playerComponents;
		secondPlayerComponents = secondPlayer.playerComponents;

		currentPlayerComponents = firstPlayerComponents;
		notPlayerComponents = secondPlayer.playerComponents;
	}

	/// <summary>
	/// Tested on the side the ball is on: the left side needs x below the left trigger, the right
	/// side needs x above the right one.
	/// </summary>
	private bool PlayerHasPassedReflectionTrigger(float playerX) {
		return playerX < 0 ? playerX < leftReflectionTrigger : playerX > rightReflectionTrigger;
	}

	/// <summary>
	/// The control triggers sit nearer the edges than the reflection triggers (partSize/10 against
	/// partSize/5), so control swaps only after the mirror appears.
	/// </summary>
	private bool PlayerHasPassedControlTrigger(float playerX) {
		return playerX < 0 ? playerX < leftTakeControlTrigger : playerX > rightTakeControlTrigger;
	}

	private bool PlayerReflectionIsNotOnScreen(bool isReflectionLeft) {
		// Half the plane width, negated for the left. With planeSize 20, a left mirror counts as
		// off screen once x < -10.
		float limit = (isReflectionLeft ? -1 : 1) * (planeSize / 2);
		return isReflectionLeft ? notPlayerComponents.rigidbody.position.x < limit : notPlayerComponents.rigidbody.position.x > limit;
	}

	private void ActiveReflection(float playerX) {
		bool isToLeftSide = playerX < 0;
		MoveReflexPlayer(true, isToLeftSide);
		ReflexPlayerToVisibleState(true);
		isReflexPlayerOnScreen = true;

        AudioManagerInstance.PlayAudioOnce(isToLeftSide ? AudioClips.Clip.EnterPortalLeft : AudioClips.Clip.EnterPortalRight, 1f, 1f);
	}

	private void MoveReflexPlayer(bool isActive, bool leftSide) {
		Vector3 position = currentPlayerComponents.rigidbody.position;
		float sizeMultiple = leftSide ? 1f : -1f;
		// A left-side ball (multiplier 1) puts the mirror at planeSize/2 - 0.1, which is 9.9 for a
		// width of 20; a right-side ball gives -9.9. y and z copy the controlled ball.
		notPlayerComponents.rigidbody.position = new Vector3(-sizeMultiple * 0.1f + sizeMultiple * (planeSize / 2), position.y, position.z);
	}

	/// <summary>
	/// The mirror trail length is reset to 0 whether showing or hiding, so the ball starts without
	/// a trail.
	/// </summary>
	private void ReflexPlayerToVisibleState(bool isVisible) {
		isReflexPlayerOnScreen = isVisible;
		if (notPlayerComponents.playerLogic.isVisible != isVisible) {
			notPlayerComponents.playerLogic.isVisible = isVisible;
		}
		if (notPlayerComponents.meshRenderer.enabled != isVisible) {
			notPlayerComponents.meshRenderer.enabled = isVisible;
		}
		if (notPlayerComponents.trailRenderer.time != 0f) {
			notPlayerComponents.trailRenderer.time = 0f;
		}
	}
	
	/// <summary>
	/// Trigger flags follow control. The controlled ball gets a solid collider and the other
	/// becomes a trigger, so collision callbacks reach only the controlled ball.
	/// </summary>
	private void ChangeActivePlayer() {
		currentPlayerComponents.playerLogic.isActive = false;
		if (currentPlayerComponents.id == firstPlayerComponents.id) {
			currentPlayerComponents = secondPlayerComponents;
			notPlayerComponents = firstPlayerComponents;
		}
		else {
			currentPlayerComponents = firstPlayerComponents;
			notPlayerComponents = secondPlayerComponents;
		}
		currentPlayerComponents.boxCollider.isTrigger = false;
		notPlayerComponents.boxCollider.isTrigger = true;
		currentPlayerComponents.playerLogic.isActive = true;
	}

	private void SetCameraMovement() {
		// Once isCamFollowing is set it stays true, and the camera position comes from the
		// controlled ball on every frame.
		if (isCamFollowing) {
			GameStaticsInstance.CameraTransform.position = currentPlayerComponents.GetCamPosition(GameStaticsInstance.CameraTransform.position);
		}
		else if (!isCamFollowing) {
			if (currentPlayerComponents.rigidbody.position.y >= PLAYER_POSITION_TO_START_MOVING_CAM) {
				isCamFollowing = true;
			}
		}
	}

	private void SetTriggers() {
		// Example with planeSize 20 and partSize 20: the control triggers sit at ±8 and the
		// reflection triggers at ±6.
		leftTakeControlTrigger = -planeSize / 2f + partSize / 10f;
		leftReflectionTrigger = -planeSize / 2f + partSize / 5f;
		rightTakeControlTrigger = planeSize / 2f - partSize / 10f;
		rightReflectionTrigger = planeSize / 2f - partSize / 5f;
	}

	private void ChangeStatePlayerComponents(PlayerComponents playerComponentsToActive, PlayerComponents playerComponentsToInactive) {
		ChangeStateOfComponentsFrom(playerComponentsToActive, true);
		ChangeStateOfComponentsFrom(playerComponentsToInactive, false);
	}

	/// <summary>
	/// Activating makes the collider a trigger and disables the trail; deactivating does the
	/// reverse.
	/// </summary>
	private void ChangeStateOfComponentsFrom(PlayerComponents playerComponents, bool toActive) {
		playerComponents.boxCollider.isTrigger = toActive;
		playerComponents.trailRenderer.enabled = !toActive;
		playerComponents.playerLogic.isActive = toActive;
	}
	
	/// <summary>
	/// The body runs once: crash sound, ball loop stopped, both rigidbodies frozen as kinematic,
	/// and any leftover trail on a hidden mirror cleared.
	/// </summary>
	private void ManageGameOverState() {
		if (!isGameOverStateActivated) {
			isGameOverStateActivated = true;
            AudioManagerInstance.PlayAudioOnce(AudioClips.Clip.Crash, 1f, 1f);
            AudioManagerInstance.StopLoopGame(AudioClips.Clip.BallSound);

			StopPlayer(firstPlayerComponents);
			StopPlayer(secondPlayerComponents);

			if (!notPlayerComponents.playerLogic.isVisible && notPlayerComponents.trailRenderer.time > 0f) {
				notPlayerComponents.trailRenderer.time = 0f;
			}
		}
	}

	private void StopPlayer(PlayerComponents player) {
		player.rigidbody.isKinematic = true;
	}
}
