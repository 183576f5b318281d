/*
 * Fades the three score labels in at start and flickers the middle one when ScoreHelper reports a
 * new score. Update waits 120 frames, then TurnOnScores raises alternating alpha values each frame
 * until the outer labels reach 0.3 and the middle one turns fully opaque. Setting IsBlinking
 * primes the alphas. CanBlink then lets UpdateScoreMesh run only every few frames, until the first
 * alpha reaches 1, which ends the blink and plays the score sound.
 */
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

	/// <summary>
	/// Setting true restarts the blink from alphas 0.4 and 0.
	/// </summary>
	[HideInInspector]
	public bool IsBlinking {
		get {
			return isBlinking;
		}
		set {
			isBlinking = value;
			if (isBlinking) {
				alphaA = 0.4f;
				alphaB = 0f;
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

	private float alphaA;
	private float alphaB;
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
		// Instance is assigned in Start, so it is null to callers before this object's Start runs.
		instance = this;
		scoreColor = currentScoreMesh.color;
		// All three labels start fully transparent in the middle label's color.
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
		// The first blink waits 9 frames; later waits are 5 to 8, since the integer Range upper
		// bound is exclusive.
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

		// On low-end devices a single step jumps straight to full alpha.
		if (!isLowDevice) {
			alphaA += Random.Range(0.2f, 0.5f);
			alphaB += Random.Range(0.05f, 0.1f);
		}
		else {
			if (!usedA) {
				usedA = true;
			}
			alphaA = 1f;
		}

		// The two alpha tracks alternate frame by frame, giving the flicker; once alphaA reaches
		// 1, it is shown.
		float alpha = usedA || alphaA >= 1f ? alphaA : alphaB;
		usedA = !usedA;

		currentScoreMesh.color = new Color(scoreColor.r, scoreColor.g, scoreColor.b, alpha);

		if (alphaA >= 1f) {
			alphaA = 0f;
			alphaB = 0f;
			isBlinking = false;
			AudioManagerInstance.PlayAudioOnce(AudioClips.Clip.Score, 1f, 1f);
		}
	}

	private void TurnOnScores() {
		alphaA += Random.Range(0.2f, 0.3f);
		alphaB += Random.Range(0.05f, 0.1f);

		float currentScoreAlpha = usedA ? alphaA : alphaB;
		// The outer labels get a tenth of the chosen alpha, so the fade ends when that alpha
		// reaches 3.
		float nextAndPreviousScoreAlpha = usedA ? alphaA / 10 : alphaB / 10;

		if (nextAndPreviousScoreAlpha >= 0.3f) {
			alphaA = 0f;
			alphaB = 0f;
			currentScoreAlpha = 1f;
			nextAndPreviousScoreAlpha = 0.3f;
			isStarting = false;
		}

		usedA = !usedA;
		
		previousScoreMesh.color = new Color(scoreColor.r, scoreColor.g, scoreColor.b, nextAndPreviousScoreAlpha);
		currentScoreMesh.color = new Color(scoreColor.r, scoreColor.g, scoreColor.b, currentScoreAlpha);
		nextScoreMesh.color = new Color(scoreColor.r, scoreColor.g, scoreColor.b, nextAndPreviousScoreAlpha);
	}

}
