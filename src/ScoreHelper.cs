/*
 * Turns the controlled ball's height into a score, one point per 20 units. When the score changes,
 * it rewrites the previous, current and next labels, places each at the middle of its 20-unit
 * piece, and starts the blink. A label at or above the go-up portal position, and not above a
 * higher go-down position, is turned upside down, raised 1 unit and moved to z=-17. Scores 100 and
 * 200 unlock achievements, and 350 turns gravity off. Everything runs each frame from Update
 * through the PlayerReflection, StageGeneration and ScoreBlink singletons.
 */
using GameNetworking;
using UnityEngine;

public class ScoreHelper : MonoBehaviour {

	private const int SCENE_PIECE_SIZE = 20;
	private const float SCORE_TEXT_POSITION_X = 0.4f;

	private static ScoreHelper instance;
	public static ScoreHelper Instance {
		get {
			return instance;
		}
	}
	
	[SerializeField]
	private TextMesh nextScoreTextMesh;
	[SerializeField]
	private TextMesh previousScoreTextMesh;
	[SerializeField]
	private Transform nextScoreTransform;
	[SerializeField]
	private Transform currentScoreTransform;
	[SerializeField]
	private Transform previousScoreTransform;

	public TextMesh currentScoreTextMesh;

	private bool isPreviousScoreRotated;
	private bool isCurrentScoreRotated;
	private bool isNextScoreRotated;
	private int score;
	private int currentScore;
	private Quaternion upRotation;
	private Quaternion downRotation;

	private PlayerReflection PlayerReflectionInstance {
		get {
			if (playerReflectionInstance == null) {
				playerReflectionInstance = PlayerReflection.Instance;
			}
			return playerReflectionInstance;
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
	private StageGeneration StageGenerationInstance {
		get {
			if (stageGenerationInstance == null) {
				stageGenerationInstance = StageGeneration.Instance;
			}
			return stageGenerationInstance;
		}
	}
	private ScoreBlink ScoreBlinkInstance {
		get {
			if (scoreBlinkInstance == null) {
				scoreBlinkInstance = ScoreBlink.Instance;
			}
			return scoreBlinkInstance;
		}
	}

	private PlayerReflection playerReflectionInstance;
	private GameNetworkingBehaviour gameNetworkingBehaviourInstance;
	private StageGeneration stageGenerationInstance;
	private ScoreBlink scoreBlinkInstance;

	void Awake () {
		instance = this;
	}

	void Start () {
		Initialize();
	}	

	void Update () {
		ManageScoreCount();
	}

	public int GetScore() {
		// The cast truncates before dividing, so y 59.9 gives 2. y -25 gives -1, which is clamped
		// to 0.
		int score = (int)PlayerReflectionInstance.GetPosition() / SCENE_PIECE_SIZE;
		if (score < 0) {
			score = 0;
		}
		return score;
	}

	private void Initialize() {
		score = 0;
		upRotation = Quaternion.Euler(0f, 180f, 180f);
		downRotation = Quaternion.Euler(0f, 0f, 0f);
	}

	private void ManageScoreCount() {
		int newScore = GetScore();
		// currentScore starts at 0, so nothing is written while the score stays at 0.
		if (currentScore != newScore) {
			switch (newScore) {
				case 100:
					Achievement.Instance.Unlock(GameNetworkingBehaviourInstance.GetAchievementId(0));
					break;
				case 200:
					Achievement.Instance.Unlock(GameNetworkingBehaviourInstance.GetAchievementId(1));
					break;
				case 350:
					// Sets world gravity to zero only on the change into score 350, and nothing
					// here restores it.
					Physics.gravity = Vector3.zero;
					break;
				default:
					break;
			}
			currentScore = newScore;
			previousScoreTextMesh.text = (newScore - 1).ToStringLookup();
			currentScoreTextMesh.text = newScore.ToStringLookup();
			nextScoreTextMesh.text = (newScore + 1).ToStringLookup();
			// Example for score 3: the labels sit at y 50, 70 and 90.
			float previousScorePosition = (newScore - 1) * SCENE_PIECE_SIZE + 10;
			float currentScorePosition = newScore * SCENE_PIECE_SIZE + 10;
			float nextScorePosition = (newScore + 1) * SCENE_PIECE_SIZE + 10;
			float previousScorePositionZ = 0f;
			float currentScorePositionZ = 0f;
			float nextScorePositionZ = 0f;

			float currentGoUpPosition = StageGenerationInstance.goUpPortalPosition;
			float currentGoDownPosition = StageGenerationInstance.goDownPortalPosition;
			// The rotation pass runs only when goUpPortalPosition is non-zero; otherwise the
			// labels stay at depth 0.
			if (currentGoUpPosition != 0) {
				ModifyScoreRotation(currentGoDownPosition, currentGoUpPosition, ref previousScoreTransform, ref isPreviousScoreRotated, ref previousScorePosition, ref previousScorePositionZ);
				ModifyScoreRotation(currentGoDownPosition, currentGoUpPosition, ref currentScoreTransform, ref isCurrentScoreRotated, ref currentScorePosition, ref currentScorePositionZ);
				ModifyScoreRotation(currentGoDownPosition, currentGoUpPosition, ref nextScoreTransform, ref isNextScoreRotated, ref nextScorePosition, ref nextScorePositionZ);
			}

			previousScoreTransform.position = new Vector3(SCORE_TEXT_POSITION_X, previousScorePosition, previousScorePositionZ);
			currentScoreTransform.position = new Vector3(SCORE_TEXT_POSITION_X, currentScorePosition, currentScorePositionZ);
			nextScoreTransform.position = new Vector3(SCORE_TEXT_POSITION_X, nextScorePosition, nextScorePositionZ);
			ScoreBlinkInstance.IsBlinking = true;
		}
	}
	
	/// <summary>
	/// An up label gets the flipped rotation on every call, y plus 1 and z -17, and the ref
	/// parameters carry these values back to the caller. A label that leaves the up range is
	/// rotated back once, tracked by its flag.
	/// </summary>
	private void ModifyScoreRotation(float currentGoDownPosition, float currentGoUpPosition, ref Transform scoreTransform, ref bool isScoreRotated, ref float y, ref float z) {
		if (IsScoreUp(currentGoUpPosition, currentGoDownPosition, y)) {
			if (!isScoreRotated) {
				scoreTransform.rotation = upRotation;
				isScoreRotated = true;
			}

			scoreTransform.rotation = upRotation;
			y += 1;
			z = -17;
		}
		else if (isScoreRotated) {
			scoreTransform.rotation = downRotation;
			isScoreRotated = false;
		}
	}

	/// <summary>
	/// Example with go-up 100 and go-down 200: a label at 150 is up, and one at 210 is not. A
	/// go-down of 0, or one not above go-up, is ignored.
	/// </summary>
	private bool IsScoreUp(float currentGoUpPosition, float currentGoDownPosition, float scoreMeshPosition) {
		bool result = scoreMeshPosition >= currentGoUpPosition;
		if (currentGoDownPosition != 0f && currentGoDownPosition > currentGoUpPosition && scoreMeshPosition > currentGoDownPosition) {
			result = false;
		}
		return result;
	}
}
