using UnityEngine;

public class ScoreBlink : MonoBehaviour {

	private const int SCORE_FPS_UNTIL_START_BLINKING = 120;

	private static ScoreBlink instance;
	public static ScoreBlink Instance {
		get {
			return instance;
		}
	}

	[SerializeField]
	private TextMesh previousScoreMesh;
	[SerializeField]
	private TextMesh currentScoreMesh;
	[SerializeField]
	private TextMesh nextScoreMesh;

	[HideInInspector]
	public bool IsBlinking {
		get {
			return isBlinking;
		}
		set {
			isBlinking = value;
			if (isBlinking) {
				a = 0.4f;
				b = 0f;
			}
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

	private float a;
	private float b;
	private bool usedA = true;
	private bool isBlinking;
	private bool isStarting = true;
	private bool isLowDevice;
	private int blinkingTime = 0;
	private int maxBlinkingTime = 9;
	private int fpsCounter = 0;
	private Color scoreColor;

	private AudioManager audioManagerInstance;

	private void Start() {
		instance = this;
		scoreColor = currentScoreMesh.color;
		Color newColor = new Color(scoreColor.r, scoreColor.g, scoreColor.b, 0f);
		
		previousScoreMesh.color = newColor;
		currentScoreMesh.color = newColor;
		nextScoreMesh.color = newColor;
	}

	private void Update() {
		if (isBlinking && CanBlink()) {
			UpdateScoreMesh();
		}
		else if (isStarting) {
			fpsCounter++;
			if (fpsCounter >= SCORE_FPS_UNTIL_START_BLINKING) {
				TurnOnScores();
			}
		}
	}

	private bool CanBlink() {
		blinkingTime++;
		if (blinkingTime == maxBlinkingTime) {
			blinkingTime = 0;
			maxBlinkingTime = Random.Range(5, 9);
			return true;
		}
		return false;
	}

	private void UpdateScoreMesh() {
		isStarting = false;

		if (!isLowDevice) {
			a += Random.Range(0.2f, 0.5f);
			b += Random.Range(0.05f, 0.1f);
		}
		else {
			if (!usedA) {
				usedA = true;
			}
			a = 1f;
		}

		float floatToUpdate = usedA || a >= 1f ? a : b;
		usedA = !usedA;

		currentScoreMesh.color = new Color(scoreColor.r, scoreColor.g, scoreColor.b, floatToUpdate);

		if (a >= 1f) {
			a = 0f;
			b = 0f;
			isBlinking = false;
			AudioManagerInstance.PlayAudioOnce(AudioClips.Clip.Score, 1f, 1f);
		}
	}

	private void TurnOnScores() {
		a += Random.Range(0.2f, 0.3f);
		b += Random.Range(0.05f, 0.1f);

		float currentScore = usedA ? a : b;
		float nextAndPreviousScore = usedA ? a / 10 : b / 10;

		if (nextAndPreviousScore >= 0.3f) {
			a = 0f;
			b = 0f;
			currentScore = 1f;
			nextAndPreviousScore = 0.3f;
			isStarting = false;
		}

		usedA = !usedA;
		
		previousScoreMesh.color = new Color(scoreColor.r, scoreColor.g, scoreColor.b, nextAndPreviousScore);
		currentScoreMesh.color = new Color(scoreColor.r, scoreColor.g, scoreColor.b, currentScore);
		nextScoreMesh.color = new Color(scoreColor.r, scoreColor.g, scoreColor.b, nextAndPreviousScore);
	}

}
