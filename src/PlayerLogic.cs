/*
 * Drives one ball: after a short delay it pushes the ball upward, then on each physics step, while
 * the ball is visible and the game is running, it steers the ball sideways from the first touch
 * and tracks a side-to-side crossing for an achievement. The first collision ends the game, places
 * and plays the crash particles, and hides the mesh. When the active ball enters a trigger, the
 * camera flips between the lower and upper road: the camera rotate and move coroutines restart and
 * the ball moves to the matching depth. Update stops those shared coroutine handles once after
 * game over.
 */
using GameNetworking;
using UnityEngine;

public class PlayerLogic : MonoBehaviour {

	private const int STARTER_SPEED = 1100;
	/// <summary>
	/// Sideways speed is this fraction of the current vertical speed, so steering keeps a fixed
	/// angle: at a y-velocity of 20 the x-velocity becomes 9 or -9.
	/// </summary>
	private const float SIDE_MOVEMENT_MULTIPLIER = 0.45f;
	/// <summary>
	/// Ball depth on z for the lower and upper road; SetPlayerComponentsPosition writes one of them
	/// on each camera flip.
	/// </summary>
	private const float PLAYER_DOWN_POSITION = -0.087f;
	private const float PLAYER_UP_POSITION = -16.5f;
	private const float COLLIDER_SIZE_X = 20f;
	private const float CAMERA_STARTING_DEVIATION = 30f;

	[SerializeField]
	private ParticleSystem particles;
	[SerializeField]
	private Transform particlesTransform;
	[SerializeField]
	private int playerId;

	/// <summary>
	/// PlayerReflection sets this, and only the active ball reacts to triggers.
	/// </summary>
	public bool isActive;
	public bool isVisible;
	[HideInInspector]
	public PlayerComponents playerComponents;

	/// <summary>
	/// Each accessor caches a singleton on first read. Awake reads GameStatics through this one, so
	/// GameStatics.Instance must already be set by then.
	/// </summary>
	private GameStatics GameStaticsInstance {
		get {
			if (gameStaticsInstance == null) {
				gameStaticsInstance = GameStatics.Instance;
			}
			return gameStaticsInstance;
		}
	}
	private GameNetworkingBehaviour GameNetworkingBehaviourInstance {
		get {
			if (gameNetworkingBehaviourInstance == null) {
				gameNetworkingBehaviourInstance = GameNetworkingBehaviour.Instance;
			}
			return gameNetworkingBehaviourInstance;
		}
	}
	private PlayerReflection PlayerReflectionInstance {
		get {
			if (playerReflectionInstance == null) {
				playerReflectionInstance = PlayerReflection.Instance;
			}
			return playerReflectionInstance;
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

	private Coroutine move;
	private Coroutine rotateCamera;

	/// <summary>
	/// -1 steering left, 1 steering right, 0 no touch; TouchInput writes it and
	/// VerifyDiagonalAchievement reads it.
	/// </summary>
	private int direction = 0;
	/// <summary>
	/// x where a side crossing began beyond ±8; 0 means no crossing is in progress.
	/// </summary>
	private float diagonalStart = 0f;

	private bool hasCollided;
	private bool isGameOverUpdated;
	private bool isDiagonalAchievementReported;
	private bool isPlayingOnCeilingAchievementReported;

	private GameStatics gameStaticsInstance;
	private GameNetworkingBehaviour gameNetworkingBehaviourInstance;
	private PlayerReflection playerReflectionInstance;
	private StageGeneration stageGenerationInstance;
	private AudioManager audioManagerInstance;

	private void Awake() {
		playerComponents = new PlayerComponents(playerId, gameObject, GameStaticsInstance.CameraTransform.position.y + CAMERA_STARTING_DEVIATION);
	}

	private void Start () {
		StartCoroutine(LaunchBall());
	}

	private void FixedUpdate () {
		if (isVisible && !GameStaticsInstance.IsGameOver) {
			Vector2 velocity = playerComponents.rigidbody.velocity;

			TouchInput(velocity);

			VerifyDiagonalAchievement();
		}
	}

	private void Update() {
		// OnTriggerEnter raises this flag and the report happens here, with the flag cleared, so
		// each ceiling entry reports only once.
		if (isPlayingOnCeilingAchievementReported) {
			isPlayingOnCeilingAchievementReported = false;
			Achievement.Instance.ReportProgress(GameNetworkingBehaviourInstance.GetAchievementId(4), 1, 25);
		}

		if (GameStaticsInstance.IsGameOver && !isGameOverUpdated) {
			if (playerComponents.meshRenderer.enabled) {
				playerComponents.meshRenderer.enabled = false;
			}
			// The handles are stopped only if a camera flip ever started; otherwise
			// isGameOverUpdated stays false and this check repeats every frame.
			if (rotateCamera != null) {
				StopCoroutine(rotateCamera);
				StopCoroutine(move);
				isGameOverUpdated = true;
			}
		}
	}

	private System.Collections.IEnumerator LaunchBall () {
		// Waits 0.8 s, then applies a single upward push and starts the looping ball sound.
		yield return new WaitForSeconds(0.8f);
		playerComponents.rigidbody.AddForce(Vector2.up * STARTER_SPEED);

        AudioManagerInstance.PlayLoopGame(AudioClips.Clip.BallSound, 0f);
	}

	private void KeyboardInput(Vector2 velocity) {
	}

	/// <summary>
	/// Only touch 0 counts. The x-velocity is rewritten only while the ball is not already moving
	/// toward the touched half, so a held touch sets the diagonal once and later steps keep the
	/// physics velocity. With no touch, x is zeroed on every step. Example: y-velocity 20 with a
	/// right-half touch gives (9, 20).
	/// </summary>
	private void TouchInput(Vector2 velocity) {
		if (Input.touchCount > 0) {
			Vector2 touchPosition = Input.GetTouch(0).position;
			// Integer halving: on a 1081-pixel-wide screen the split falls at 540.
			bool touchIsRightSide = touchPosition.x > Screen.width / 2;
			if (touchIsRightSide && velocity.x <= 0f) {
				direction = 1;
				playerComponents.rigidbody.velocity = new Vector2(velocity.y * SIDE_MOVEMENT_MULTIPLIER, velocity.y);
			}
			else if (!touchIsRightSide && velocity.x >= 0f) {
				playerComponents.rigidbody.velocity = new Vector2(-velocity.y * SIDE_MOVEMENT_MULTIPLIER, velocity.y);
				direction = -1;
			}
		}
		else {
			if (direction != 0) {
				direction = 0;
			}
			playerComponents.rigidbody.velocity = new Vector2(0, velocity.y);
		}
	}

	/// <summary>
	/// Unlocks once, when a steered ball goes from beyond one side (|x| &gt; 8) to beyond the other
	/// in the matching direction. Releasing the touch resets the start. Example: start at x=-9,
	/// hold right, reach x=8.5 with direction 1, and the achievement unlocks.
	/// </summary>
	private void VerifyDiagonalAchievement() {
		if (!isDiagonalAchievementReported) {
			if (direction == 0) {
				diagonalStart = 0f;
			}
			float xPosition = playerComponents.rigidbody.position.x;
			if (diagonalStart == 0f) {
				if (xPosition < -8f || xPosition > 8f) {
					diagonalStart = xPosition;
				}
			}
			else if ((diagonalStart < 0f && xPosition > 8f && direction == 1) ||
				(diagonalStart > 0f && xPosition < -8f && direction == -1)) {
				Achievement.Instance.Unlock(GameNetworkingBehaviourInstance.GetAchievementId(2));
				isDiagonalAchievementReported = true;
			}
		}
	}

	private void OnCollisionEnter(Collision collision) {
		// hasCollided makes this body run only once per ball.
		if (!hasCollided) {
			hasCollided = true;
			float pPosition;
			Vector3 position = playerComponents.rigidbody.position;
			// Particle height depends on where the truncated y sits in a 20-unit piece. At y=40.7,
			// 40 gives 38.6. At 39.2, 39+1 is divisible by 20, giving 38.5. Otherwise the
			// particles go 0.3 below the actual y.
			int position_y = (int)position.y;
			if (position_y % 20 == 0) {
				pPosition = position_y - 1.4f;
			}
			else if ((position_y + 1) % 20 == 0) {
				pPosition = position_y - 0.5f;
			}
			else {
				pPosition = position.y - 0.3f;
			}
			particlesTransform.position = new Vector3(position.x, pPosition, position.z);
			// Past z=-10, which the upper-road depth of -16.5 is, the particles are rotated.
			if (position.z < -10f) {
				particlesTransform.rotation = Quaternion.Euler(270f, 180f, 0f);
			}
			particles.Play();
			if (playerComponents.meshRenderer.enabled) {
				playerComponents.meshRenderer.enabled = false;
			}
			// PlayerReflection and this class's Update read this flag to freeze the balls and stop
			// the camera.
			GameStaticsInstance.IsGameOver = true;
			GameStaticsInstance.ChangeToGameOverState();

			if (!CameraRoad.IsCurrentRoadDown) {
				Achievement.Instance.Unlock(GameNetworkingBehaviourInstance.GetAchievementId(3));
			}
		}
	}

	void OnTriggerEnter (Collider collider) {
		// Any trigger the active ball enters flips the view, choosing the direction from the
		// current road.
		if (isActive) {
			if (CameraRoad.IsCurrentRoadDown) {
				isPlayingOnCeilingAchievementReported = true;
				AnimateLookUp();
				AudioManagerInstance.PlayAudioOnce(AudioClips.Clip.GoUp, 1f, 1f);
			}
			else {
				AnimateLookDown();
				AudioManagerInstance.PlayAudioOnce(AudioClips.Clip.GoDown, 1f, 1f);
			}
		}
	}

	private bool IsPortalStageCollider(Vector3 boundsSize) {
		return boundsSize.x == COLLIDER_SIZE_X;
	}

	private bool IsPortalCeiling(Vector3 boundsSize) {
		return boundsSize.y == 1f;
	}

	/// <summary>
	/// True when y is less than 9 above or less than 10 below the given position; exact equality
	/// counts as outside.
	/// </summary>
	private bool IsOnPortalZone(float lastDequeuedPosition) {
		float playerY = playerComponents.rigidbody.position.y;
		return (playerY > lastDequeuedPosition && playerY - lastDequeuedPosition < 9f) || (playerY < lastDequeuedPosition && lastDequeuedPosition - playerY < 10f);
	}

	private void AnimateLookUp() {
		playerComponents.trailRenderer.Reset(this);

		// The previous flip's coroutines are stopped first so two animations never drive the
		// camera at once. Both handles are always assigned together, so checking rotateCamera
		// covers move as well.
		if (rotateCamera != null) {
			StopCoroutine(rotateCamera);
			StopCoroutine(move);
		}
		rotateCamera = StartCoroutine(CameraRoad.Rotate(GameStaticsInstance.CameraTransform, CameraRoad.CameraUpEuler, true, false));
		move = StartCoroutine(CameraRoad.Move(CameraRoad.CameraDownPosition, -Vector3.up));

		SetPlayerComponentsPosition(PLAYER_UP_POSITION, 180f);
	}

	private void AnimateLookDown() {
		if (rotateCamera != null) {
			StopCoroutine(rotateCamera);
			StopCoroutine(move);
		}
		rotateCamera = StartCoroutine(CameraRoad.Rotate(GameStaticsInstance.CameraTransform, CameraRoad.CameraDownEuler, true, true));
		move = StartCoroutine(CameraRoad.Move(CameraRoad.CameraUpPosition, Vector3.up));

		playerComponents.trailRenderer.Reset(this);

		SetPlayerComponentsPosition(PLAYER_DOWN_POSITION, 0f);
	}

	/// <summary>
	/// Changes only depth and yaw; x, y and velocity are kept.
	/// </summary>
	private void SetPlayerComponentsPosition(float zPosition, float yRotation) {
		Vector3 position = playerComponents.rigidbody.position;
		playerComponents.rigidbody.position = new Vector3(position.x, position.y, zPosition);
		playerComponents.rigidbody.rotation = Quaternion.Euler(0, yRotation, 0);
	}
}
