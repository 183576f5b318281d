/*
 * Builds an endless vertical level ahead of the camera. Every tenth physics step it checks whether
 * the newest structure is close enough above the camera and, if so, places one more structure, a
 * scenario piece and sometimes a portal, 20 units above the last. Objects come from per-type
 * DataStructure pools filled at Start. Each Update hands one pool, in a fixed rotation, its
 * visibility check against the camera height. Start also picks a random colour palette, writes it
 * into shared materials and GameStatics, and fades the fog in with a coroutine, while Update
 * animates the tutorial arrows by camera height.
 */
using System;
using System.Collections;
using UnityEngine;

public class StageGeneration : MonoBehaviour {
	#region CONSTANTS
	/// <summary>
	/// Used both as the number of path types (pool array sizes and the rotation in ManageStacks)
	/// and as the number of parts the plane width is split into.
	/// </summary>
	private const int NUMBER_OF_BLOCKS_OF_EACH_SIZE_AT_START = 5;
	private const int NUMBER_OF_PORTALS_AT_START = 3;
	/// <summary>
	/// Vertical gap added to yPositionGenerated for each structure; IsGoCeilingStructure also uses
	/// it as the streak length needed before a ceiling switch can be rolled.
	/// </summary>
	private const int DISTANCE_BETWEEN_STRUCTURES = 20;
	private const float Z_POSITION_WHEN_IS_ON_CEILING = -16.8f;
	private const float Y_ROTATION_WHEN_IS_ON_CEILING = 180f;
	/// <summary>
	/// Generation continues while the newest structure is less than this far above the camera; e.g.
	/// camera at 50 and last structure at 160 gives 110 &lt; 120, so another one is built.
	/// </summary>
	private const float DISTANCE_TO_START_CREATING_BLOCKS = 120f;
	private const float SCENE_POSITION_WHEN_UP = -17f;
	#endregion

	#region VARIABLES

	#region singleton
	public static StageGeneration Instance { get { return instance; } }
	private static StageGeneration instance;
	#endregion

	#region inspector properties
	[SerializeField] private MeshRenderer planeMeshRenderer;
	[SerializeField] private GameObject blockPrefab;
	[SerializeField] private GameObject[] portalPrefabs;
	[SerializeField] private GameObject[] structurePrefabs;
	[SerializeField] private GameObject[] scenarioPiece;
	[SerializeField] private GameObject scenarioPortalPiece;
	[SerializeField] private Rigidbody goUpPiece;
	[SerializeField] private Rigidbody goDownPiece;
	[SerializeField] private Color[] fogColors;
	[SerializeField] private Color[] sceneColors;
	[SerializeField] private Color[] sceneDarkerColors;
	[SerializeField] private Color[] invertColors;
	[SerializeField] private Material[] toFogColorsMats;
	[SerializeField] private Material[] toFogDarkerColorsMats;
	[SerializeField] private Material[] toInvertColorsMats;
	[SerializeField] private Rigidbody[] portalStageColliders;
	[SerializeField] private ParticleSystem[] lightningExplosionParts;
	[SerializeField] private Transform parentTransform;
	[SerializeField] private Material UITutorialArrowMaterial;
	[SerializeField] private GameObject UITutorialArrow;
	[SerializeField] private Transform UITutorialArrowLeftTransform;
	[SerializeField] private Transform UITutorialArrowRightTransform;
	#endregion

	#region public nullable properties
	[HideInInspector] public bool? NeedToMovePortalZoneColliders;
	#endregion

	#region public properties
	[HideInInspector] public float PlaneSize;
	[HideInInspector] public float PartSize;
	/// <summary>
	/// Y positions of placed wall portals, enqueued by SetPortalPosition and checked against the
	/// player height in ManageStacks.
	/// </summary>
	[HideInInspector] public CustomQueue<float> queueOfPortalPositions;
	/// <summary>
	/// Y where GenerateStructure last placed the go-up piece; goDownPortalPosition does the same
	/// for the go-down piece.
	/// </summary>
	[HideInInspector] public float goUpPortalPosition;
	[HideInInspector] public float goDownPortalPosition;
	#endregion
	
	#region private properties
	/// <summary>
	/// Y of the most recently generated structure; it grows by DISTANCE_BETWEEN_STRUCTURES per
	/// structure and drives NeedToGenerateNextStructure.
	/// </summary>
	private float yPositionGenerated;
	/// <summary>
	/// Streak counters for IsGoCeilingStructure; a ceiling switch zeros one and sets the other to
	/// 1.
	/// </summary>
	private int numberOfStructuresWithoutGoingUp;
	private int numberOfStructuresWithoutGoingDown;
	/// <summary>
	/// Index of the pool ManageStacks handles this frame, cycling from 0 to
	/// NUMBER_OF_BLOCKS_OF_EACH_SIZE_AT_START + 3.
	/// </summary>
	private int structureTypeToManage;
	/// <summary>
	/// Counts FixedUpdate calls so the generation check runs on every tenth one.
	/// </summary>
	private int fpsCounter;
	private int colorNumber;
	/// <summary>
	/// Static, so it outlives this instance; 255 marks that no palette has been chosen yet, which
	/// makes ChangeAmbientColors use index 0.
	/// </summary>
	private static int lastColorNumber = 255;
	// data structures
	private DataStructure<TransgoComponents> dsPortals;
	/// <summary>
	/// Second portal pool, built from portalPrefabs[1], taken when a wall portal directly follows
	/// another.
	/// </summary>
	private DataStructure<TransgoComponents> dsPortalsFollowing;
	private DataStructure<StructureComponents>[] dsStructures;
	private DataStructure<RigidgoComponents>[] dsScenarioPiece;
	private DataStructure<TransgoComponents> dsScenarioPortalPiece;
	private Quaternion isDownRotation;
	private Quaternion isUpRotation;
	/// <summary>
	/// True when the previous structure got a wall portal; it makes the next wall portal come from
	/// dsPortalsFollowing.
	/// </summary>
	private bool justCreatedWallPortal;
	/// <summary>
	/// Stays false while the tutorial arrow fades in; TurnOnTutorial sets it once the arrow reaches
	/// full brightness.
	/// </summary>
	private bool isActiveUITutorial;
	
	// references
	private Tutorial tutorialInstance;
	private GameStatics gameStaticsInstance;
	private PlayerReflection playerReflectionInstance;
	private Camera cameraMain;
	private Transform cameraTransform;
	private AudioManager audioManagerInstance;

	/// <summary>
	/// Set on the check cycle that generates a structure; while set, Update skips tutorial and pool
	/// work until a later check finds nothing to generate.
	/// </summary>
	private bool isLocked;

	/// <summary>
	/// Two brightness values that the tutorial fades change at different speeds; usedA picks which
	/// one tints the arrow next.
	/// </summary>
	private float alphaA;
	private float alphaB;
	private bool usedA = true;
	private int tutorialFpsCounter;
	/// <summary>
	/// Flags driving the press animation in PressTutorial: direction of each arrow, which arrow is
	/// moving, and whether the first left press has finished.
	/// </summary>
	private bool isPressingLeft = true;
	private bool isPressingRight = true;
	private bool isPressingLeftActive = true;
	private bool isPressingRightActive;
	private bool isPressingLeftTutorialActive = true;
	private bool isFirstTime = true;

	// properties to read from other classes
	private Tutorial TutorialInstance {
		// This getter and the ones below cache a singleton or camera on first use, and ask again
		// whenever the cached reference is null.
		get {
			if (tutorialInstance == null) {
				tutorialInstance = Tutorial.Instance;
			}
			return tutorialInstance;
		}
	}

	private GameStatics GameStaticsInstance {
		get {
			if (gameStaticsInstance == null) {
				gameStaticsInstance = GameStatics.Instance;
			}
			return gameStaticsInstance;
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

	private Camera CameraMain {
		get {
			if (cameraMain == null) {
				cameraMain = GameStaticsInstance.CameraMain;
			}
			return cameraMain;
		}
	}

	private Transform CameraTransform {
		get {
			if (cameraTransform == null) {
				cameraTransform = GameStaticsInstance.CameraTransform;
			}
			return cameraTransform;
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
	#endregion
	#endregion

	#region METHODS
	/// <summary>
	/// Resets the palette marker, so the next ChangeAmbientColors uses index 0 again.
	/// </summary>
	public static void RestoreInitialColor () {
		lastColorNumber = 255;
	}

	private void Awake () {
		instance = this;
		// Only warns; Awake continues with fewer than two colliders attached.
		if (portalStageColliders.Length < 2) {
			Debug.LogWarning("plz, attach the two portal stage rigidbody objects");
		}
		CameraRoad.IsCurrentRoadDown = true;
	}

	private void Start () {
		// Order matters: the palette is chosen before the fog coroutine reads colorNumber, and the
		// rotations must exist before GenerateFirstStructure calls SetStructurePosition.
		CameraRoad.GameStaticsInstance = GameStaticsInstance;
		ChangeAmbientColors();
		Initialization();
		ChangeFogDensity();
		isDownRotation = Quaternion.Euler(0f, 0f, 0f);
		isUpRotation = Quaternion.Euler(0f, Y_ROTATION_WHEN_IS_ON_CEILING, 0f);
		GenerateFirstStructure();
	}

	private void Update () {
		if (!GameStaticsInstance.IsGameOver && !isLocked) {
			var cameraY = CameraTransform.position.y;
			ManageTutorial(cameraY);
			ManageStacks(cameraY);
		}
	}

	private void FixedUpdate () {
		// At most one structure is generated per ten fixed steps; isLocked stays true while
		// generation keeps being needed, so Update pauses its work during catch-up.
		fpsCounter++;
		if (fpsCounter >= 10) {
			if (NeedToGenerateNextStructure()) {
				GenerateNextStructure();
				isLocked = true;
			} else if (isLocked) {
				isLocked = false;
			}
            fpsCounter = 0;
		}
	}

	private void Initialization () {
		// Sizes are computed before the pools, and PlatformTypeHelper receives the same block
		// count.
		InitializePlaneAndPartSize();
		InitializePortals();
		int numberOfBlocks = NUMBER_OF_BLOCKS_OF_EACH_SIZE_AT_START;
		InitializeAllStacks(numberOfBlocks);
		PlatformTypeHelper.InitializeHelper(numberOfBlocks);
	}

	private void InitializePlaneAndPartSize () {
		PlaneSize = planeMeshRenderer.bounds.size.x;
		// The plane's world-space x size is split into equal parts; e.g. a 10-unit plane gives
		// 2-unit parts.
		PartSize = PlaneSize / NUMBER_OF_BLOCKS_OF_EACH_SIZE_AT_START;
	}

	private void InitializePortals () {
		queueOfPortalPositions = new CustomQueue<float>();
		dsPortals.SetDefaultQueue();
		// Prefab indices 0 and 1 select the portalPrefabs entries for the two portal pools, each
		// given NUMBER_OF_PORTALS_AT_START as its count.
		dsPortals.SetDefaultStack(CreatePortal, 0, NUMBER_OF_PORTALS_AT_START);
		dsPortalsFollowing.SetDefaultQueue();
		dsPortalsFollowing.SetDefaultStack(CreatePortal, 1, NUMBER_OF_PORTALS_AT_START);
	}

	private void InitializeAllStacks (int numberOfBlocks) {
		// One structure pool and one scenario pool per path type, indexed by the type; scenario
		// pools get three times the block count, e.g. 15 for 5.
		dsStructures = new DataStructure<StructureComponents>[NUMBER_OF_BLOCKS_OF_EACH_SIZE_AT_START];
		dsScenarioPiece = new DataStructure<RigidgoComponents>[NUMBER_OF_BLOCKS_OF_EACH_SIZE_AT_START];
		dsScenarioPortalPiece.SetDefaultQueue();
		dsScenarioPortalPiece.SetDefaultStack(CreateScenarioPortalPiece, numberOfBlocks);
		for (int i = 0; i < NUMBER_OF_BLOCKS_OF_EACH_SIZE_AT_START; i++) {
			// create queues
			dsStructures[i].SetDefaultQueue();
			dsStructures[i].SetDefaultStack(CreateStructureOfType, i, numberOfBlocks);
			dsScenarioPiece[i].SetDefaultQueue();
			dsScenarioPiece[i].SetDefaultStack(CreateScenarioPiece, i, numberOfBlocks * 3);
		}
	}

	private void ChangeAmbientColors () {
		// Picks a palette index different from the previous one, except on the first run (marker
		// 255), where index 0 is used. It then writes that palette into the shared materials and
		// GameStatics.
		if (AreColorsFilled()) {
			if (lastColorNumber != 255) {
				do {
					colorNumber = UnityEngine.Random.Range(0, fogColors.Length);
				} while (colorNumber == lastColorNumber);
				lastColorNumber = colorNumber;
			}
			else {
				lastColorNumber = 0;
			}

			// variables that are changed before applying
			var tempSceneColor = sceneColors[colorNumber];
			var tempInvertColor = invertColors[colorNumber];
			// change color and emission to FogColor
			for (int i = 0; i < toFogColorsMats.Length; i++) {
				// Only the material at the Brightener index is changed here. When that slot
				// exists, a black scene colour becomes white, and because tempSceneColor itself is
				// replaced, SceneBrightColor receives white too.
				if (i == (int) ColorableMaterialType.Brightener) {
                    if (tempSceneColor == Color.black) {
                        tempSceneColor = Color.white;
                    }

                    toFogColorsMats[i].color = tempSceneColor;
					toFogColorsMats[i].SetColor("_Emission", tempSceneColor);
				}
			}

			// change color and emission to invertColor
			for (int i = 0; i < toInvertColorsMats.Length; i++) {
              	toInvertColorsMats[i].color = tempInvertColor;
				// The same colour is written to both emission property names, _Emission and
				// _EmisColor.
				toInvertColorsMats[i].SetColor("_Emission", tempInvertColor);
				toInvertColorsMats[i].SetColor("_EmisColor", tempInvertColor);
			}

			// game static variables
			GameStaticsInstance.FogColor = fogColors[colorNumber];
			GameStaticsInstance.SceneBrightColor = tempSceneColor;
			GameStaticsInstance.SceneDarkerColor = sceneDarkerColors[colorNumber];
			GameStaticsInstance.InvertColor = tempInvertColor;

			// lightning explosion
			SetLightningExplosionColors(tempInvertColor);
		}
	}

	private void SetLightningExplosionColors (Color invertColor) {
		// color1 scales each RGB channel by 1.5, e.g. r 0.4 becomes 0.6; color2 and color3 keep
		// the RGB but use alpha 0.2 and 0.4.
		var color1 = new Color(invertColor.r + invertColor.r * 0.5f, invertColor.g + invertColor.g * 0.5f, invertColor.b + invertColor.b * 0.5f, invertColor.a);
		var color2 = new Color(invertColor.r, invertColor.g, invertColor.b, 0.2f);
		var color3 = new Color(invertColor.r, invertColor.g, invertColor.b, 0.4f);
		// Exactly five particle systems are expected; with any other count their colours are left
		// unchanged.
		if (lightningExplosionParts.Length == 5) {
			lightningExplosionParts[0].startColor = GetRandomBool() ? invertColor : color1;
	        lightningExplosionParts[1].startColor = GetRandomBool() ? color2 : color3;
	        lightningExplosionParts[2].startColor = GetRandomBool() ? invertColor : color1;
	        lightningExplosionParts[3].startColor = GetRandomBool() ? invertColor : color1;
	        lightningExplosionParts[4].startColor = GetRandomBool() ? invertColor : color1;
		}
		else {
			Debug.LogWarning("lightning explosion would have 5 parts");
		}
	}

	private bool GetRandomBool () {
		// The int overload returns 0 to 99, so values below 50 give even odds.
		return UnityEngine.Random.Range(0, 100) < 50;
	}

	private void ChangeFogDensity () {
		StartCoroutine(SendFogFarAway()); // no Update
	}

	private bool AreColorsFilled () {
		return fogColors != null && fogColors.Length > 0;
	}

	/// <summary>
	/// Fades fog, camera backgrounds and darker materials in from black, one step per frame. Each
	/// step adds 1/75 of the target colour and pushes fogEndDistance out by 1 until it reaches 100.
	/// The colour lands exactly on target only if the fog starts 75 units short, so the final
	/// colours are set explicitly after the loop.
	/// </summary>
	private IEnumerator SendFogFarAway () {
		var fc = fogColors[colorNumber];
		var dc = sceneDarkerColors[colorNumber]; // dc = dark color / darker color
		var blackFogColor = Color.black;
		// The darker colour starts at one fifth of its target and gains 1/75 of the target per
		// frame.
		var blackDarkerColor = sceneDarkerColors[colorNumber] / 5;
		AudioManagerInstance.PlayAudioOnce(AudioClips.Clip.SwitchLightsOn, 1, 1);
		while (RenderSettings.fogEndDistance < 100) {
			blackFogColor = new Color(blackFogColor.r + fc.r / 75, blackFogColor.g + fc.g / 75, blackFogColor.b + fc.b / 75, blackFogColor.a);
			RenderSettings.fogColor = blackFogColor;
			CameraMain.backgroundColor = blackFogColor;
			GameStaticsInstance.ScreenshotCamera.backgroundColor = blackFogColor;
			RenderSettings.fogEndDistance += 1;
			blackDarkerColor += dc / 75;
			for (int i = 0; i < toFogDarkerColorsMats.Length; i++) {
				toFogDarkerColorsMats[i].color = blackDarkerColor;
			}

			yield return null;
		}

		// in order to be sure that the colors are correctly defined
		for (int i = 0; i < toFogDarkerColorsMats.Length; i++) {
			toFogDarkerColorsMats[i].color = sceneDarkerColors[colorNumber];
		}

		RenderSettings.fogColor = fc;
		CameraMain.backgroundColor = fc;
	}

	/// <summary>
	/// Handles one pool per call: indices 0 to 4 are the structure and scenario pools of that path
	/// type, 5 is the portal Y queue, 6 and 7 are the two portal pools, and 8 is the portal
	/// scenario pool. After 8 it wraps back to 0, so each pool is visited every ninth frame with a
	/// null check and a visibility test for its last dequeued item.
	/// </summary>
	private void ManageStacks (float camY) {
		if (structureTypeToManage < NUMBER_OF_BLOCKS_OF_EACH_SIZE_AT_START) {
			dsStructures[structureTypeToManage].ManageDequeuedWithStack(() => dsStructures[structureTypeToManage].queue.LastDequeued.gameObject != null, IsLastDequeuedStructureVisible, structureTypeToManage, camY);
			dsScenarioPiece[structureTypeToManage].ManageDequeuedWithStack(() => dsScenarioPiece[structureTypeToManage].queue.LastDequeued.gameObject != null, IsLastDequeuedScenarioPieceVisible, structureTypeToManage, camY);
		}
		else if (structureTypeToManage == NUMBER_OF_BLOCKS_OF_EACH_SIZE_AT_START) { // here is portal position
			// Portal positions use 0 as the empty value and are tested against the player's height
			// instead of the camera's.
			queueOfPortalPositions.ManageDequeued(e => e != 0f, IsLastDequeuedPortalPositionVisible, PlayerReflectionInstance.PlayerY);
		}
		else if (structureTypeToManage == NUMBER_OF_BLOCKS_OF_EACH_SIZE_AT_START + 1) { // here is portal
			dsPortals.ManageDequeuedWithStack(() => dsPortals.queue.LastDequeued.gameObject != null, IsLastDequeuedPortalVisible, camY);
		}
		else if (structureTypeToManage == NUMBER_OF_BLOCKS_OF_EACH_SIZE_AT_START + 2) { // here is a portal following
			dsPortalsFollowing.ManageDequeuedWithStack(() => dsPortalsFollowing.queue.LastDequeued.gameObject != null, IsLastDequeuedPortalFollowingVisible, camY);
		}
		else if (structureTypeToManage == NUMBER_OF_BLOCKS_OF_EACH_SIZE_AT_START + 3) { // here is a portal scenario
			dsScenarioPortalPiece.ManageDequeuedWithStack(() => dsScenarioPortalPiece.queue.LastDequeued.gameObject != null, IsLastDequeuedScenarioPortalPieceVisible, structureTypeToManage, camY);
		}

		structureTypeToManage += 1;
		if (structureTypeToManage == (NUMBER_OF_BLOCKS_OF_EACH_SIZE_AT_START + 4)) {
			structureTypeToManage = 0;
		}
	}

	private void ManageTutorial (float camY) {
		// Until the arrow has faded in, TurnOnTutorial runs each frame. After that, camera Y picks
		// fade-out for (-10, 0], the press animation for (-45, -10], and hiding otherwise; since
		// the fade-out range already covers up to 0, hiding only happens above 0.
		if (isActiveUITutorial == false) {
			TurnOnTutorial();
		}
		else if (camY <= 0f && camY > -10f) {
			TurnOffTutorial();
		}
		else if (camY <= -10f && camY > -45f) {
			PressTutorial();
		}
		else if (camY > -10f) {
			UITutorialArrow.SetActive(false);
		}
	}
	
	/// <summary>
	/// Every third call lowers both alphas by random amounts, alphaA faster, and alternates which
	/// one tints the arrow, so it flickers while dimming.
	/// </summary>
	private void TurnOffTutorial () {
		tutorialFpsCounter++;
		if (tutorialFpsCounter == 3) {
			alphaA -= UnityEngine.Random.Range(0.2f, 0.3f);
			alphaB -= UnityEngine.Random.Range(0.05f, 0.1f);
			var alpha = usedA ? alphaA : alphaB;
			usedA = !usedA;
			
			// lastColorNumber is used as the palette index; ChangeAmbientColors keeps it equal to
			// colorNumber.
			UITutorialArrowMaterial.color = new Color(invertColors[lastColorNumber].r * alpha, invertColors[lastColorNumber].g * alpha, invertColors[lastColorNumber].b * alpha, 1f);
			tutorialFpsCounter = 0;
		}
	}

	/// <summary>
	/// Every third call raises alphaB by 0.2 to 0.3 and alphaA by 0.05 to 0.1, alternating between
	/// them for a flicker. Once the value in use reaches 3 (a tenth of 0.3), both are set to 1 and
	/// the tutorial becomes active; e.g. alphaB gets there after about twelve raises.
	/// </summary>
	private void TurnOnTutorial () {
		tutorialFpsCounter++;
		if (tutorialFpsCounter == 3) {
			alphaB += UnityEngine.Random.Range(0.2f, 0.3f);
			alphaA += UnityEngine.Random.Range(0.05f, 0.1f);
			var alpha = usedA ? alphaA : alphaB;
			var alphaOverTen = usedA ? alphaA / 10 : alphaB / 10;
			if (alphaOverTen >= 0.3f) {
				alphaA = 1f;
				alphaB = 1f;
				alpha = 1f;
				alphaOverTen = 0.3f;
				isActiveUITutorial = true;
			}

			// Before activation the alphas can exceed 1, so the tint factor is capped here.
			if (alpha > 1f) {
				alpha = 1f;
			}

			usedA = !usedA;

			UITutorialArrowMaterial.color = new Color(invertColors[lastColorNumber].r * alpha, invertColors[lastColorNumber].g * alpha, invertColors[lastColorNumber].b * alpha, 1f);
			tutorialFpsCounter = 0;
		}
	}
	
	/// <summary>
	/// Moves an arrow's local z up to 11 and back down to 10 in steps of 0.1 per frame. isFirstTime
	/// lets the left arrow hand over to the right only on its first pass, so the sequence runs
	/// left, right, left, and then both arrows stay still.
	/// </summary>
	private void PressTutorial () {
		if (isPressingLeftActive) {
			var arrowPosition = UITutorialArrowLeftTransform.localPosition;
			if (isPressingLeft) {
				if (arrowPosition.z < 11f) {
					// The compound assignment inside the constructor both bumps the local copy and
					// passes the new z.
					UITutorialArrowLeftTransform.localPosition = new Vector3(arrowPosition.x, arrowPosition.y, arrowPosition.z += 0.1f);
				} 
				else {
					isPressingLeft = false;
				}
			}
			else if (UITutorialArrowLeftTransform.localPosition.z > 10f) {
				UITutorialArrowLeftTransform.localPosition = new Vector3(arrowPosition.x, arrowPosition.y, arrowPosition.z -= 0.1f);
			}
			else {
				if (isFirstTime) {
					isPressingRightActive = true;
				}
				isPressingLeftActive = false;
			}
		}

		if (isPressingRightActive) {
			Vector3 arrowPosition = UITutorialArrowRightTransform.localPosition;
			if (isPressingRight) {
				if (UITutorialArrowRightTransform.localPosition.z < 11f) {
					UITutorialArrowRightTransform.localPosition = new Vector3(arrowPosition.x, arrowPosition.y, arrowPosition.z += 0.1f);
				}
				else {
					isPressingRight = false;
				}
			}
			else if (UITutorialArrowRightTransform.localPosition.z > 10f) {
				UITutorialArrowRightTransform.localPosition = new Vector3(arrowPosition.x, arrowPosition.y, arrowPosition.z -= 0.1f);
			}
			else {
				isPressingRightActive = false;
				isPressingLeftActive = true;
				isPressingLeft = true;
				isFirstTime = false;
			}
		}
	}

	/// <summary>
	/// Instantiating runs the Structure's Awake, so its components are already built when they are
	/// returned.
	/// </summary>
	private StructureComponents CreateStructureOfType(int type) {
		var go = Instantiate(GetPrefabStructureOfType(type)) as GameObject;
		go.transform.parent = parentTransform;
		return go.GetComponent<Structure>().components;
	}

	private RigidgoComponents CreateScenarioPiece(int type) {
		// The nested object initializer sets the parent on the existing transform rather than
		// replacing the gameObject or transform reference.
		return new RigidgoComponents(Instantiate(GetPrefabScenarioOfType(type)) as GameObject) {
			gameObject = {
				transform = {
					parent = parentTransform
				}
			}
		};
	}

	private TransgoComponents CreateScenarioPortalPiece () {
		return new TransgoComponents(Instantiate(scenarioPortalPiece) as GameObject) {
			transform = {
				parent = parentTransform
			}
		};
	}

	private GameObject GetPrefabStructureOfType (int type) {
		return structurePrefabs[type];
	}

	private GameObject GetPrefabScenarioOfType (int type) {
		return scenarioPiece[type];
	}

	private TransgoComponents CreatePortal (int portalType) {
		GameObject go = Instantiate(portalPrefabs[portalType]) as GameObject;
		return new TransgoComponents(go) {
			transform = {
				parent = parentTransform
			}
		};
	}

	/// <summary>
	/// The first structure is always on the Center path.
	/// </summary>
	private void GenerateFirstStructure () {
		var pathPart = (int) PlatformType.Center;
		GenerateStructure(pathPart);
	}

	private void GenerateNextStructure () {
		var pathPart = PlatformTypeHelper.GetNextPath();
		GenerateStructure(pathPart);
	}

	/// <summary>
	/// Places one structure above the previous one. A ceiling switch, only possible when the
	/// previous path was not Center, alternates between the go-up and go-down piece and flips which
	/// side later structures use. Otherwise a path jump of more than 2 adds a wall portal 11 units
	/// below, e.g. a structure at 200 puts the portal at 189. Last, either the portal scenario
	/// piece or a path scenario piece is placed.
	/// </summary>
	private void GenerateStructure (int pathPart) {
		var hasWallPortal = false;
        GameStaticsInstance.StructuresGenerated += 1;
        yPositionGenerated += DISTANCE_BETWEEN_STRUCTURES;
		if (IsGoCeilingStructure(PlatformTypeHelper.LastPath != (int) PlatformType.Center)) { // if is ceiling-ground structure
			// Ceiling switches alternate, so the first one moves the go-up piece and the next
			// moves the go-down piece.
			if (PlatformTypeHelper.HasCreatedGoUpPortal == false) {
				goUpPiece.position = new Vector3(0f, yPositionGenerated, 0f);
				goUpPortalPosition = yPositionGenerated;
			}
			else {
				goDownPiece.position = new Vector3(0f, yPositionGenerated, 0f);
				goDownPortalPosition = yPositionGenerated;
			}
			var c = dsStructures[(int) PlatformType.Center].GetAndEnqueue(CreateStructureOfType, (int) PlatformType.Center);
			// isDown is read before HasCreatedGoUpPortal flips on the next line, so the switching
			// structure still uses the old side.
			SetStructurePosition(c, yPositionGenerated, !PlatformTypeHelper.HasCreatedGoUpPortal);
			PlatformTypeHelper.HasCreatedGoUpPortal = !PlatformTypeHelper.HasCreatedGoUpPortal;
			PlatformTypeHelper.JustCreatedCeilingPortal = true;
			justCreatedWallPortal = false;
		}
		else { // if is center-left or center-right structure
			var c = dsStructures[pathPart].GetAndEnqueue(CreateStructureOfType, pathPart);
			SetStructurePosition(c, yPositionGenerated, !PlatformTypeHelper.HasCreatedGoUpPortal);
			// Path indices more than 2 apart, e.g. 0 and 3, get a wall portal.
			if (PlatformTypeHelper.LastPath - PlatformTypeHelper.CurrentPath > 2 || PlatformTypeHelper.CurrentPath - PlatformTypeHelper.LastPath > 2) {
				hasWallPortal = true;
				PlatformTypeHelper.AddNumberOfNonStopPortals();
				PlatformTypeHelper.ClearNumberOfStructuresWithoutPortals();
                TransgoComponents tc;
                // Consecutive wall portals take the second prefab pool.
                if (justCreatedWallPortal) {
                	tc = dsPortalsFollowing.GetAndEnqueue(CreatePortal, 1);
                }
                else {
                	tc = dsPortals.GetAndEnqueue(CreatePortal, 0);
                }
                // The portal goes 11 below the structure; SetPortalPosition also records this Y in
                // queueOfPortalPositions.
                SetPortalPosition(tc, yPositionGenerated - 10f - 1);
                // The tutorial marker follows wall portals only while fewer than two tutorials
                // have been shown.
                if (TutorialInstance.tutorialsShowed < 2) {
                	TutorialInstance.MoveTutorial(TutorialInstance.GetXPosition(PlatformTypeHelper.LastPath, PlatformTypeHelper.CurrentPath), yPositionGenerated - 10f + TutorialInstance.GetYModifier());
                }
                justCreatedWallPortal = true;
			}
			else {
				PlatformTypeHelper.ClearNumberOfNonStopPortals();
				PlatformTypeHelper.AddNumberOfStructuresWithoutPortals();
				justCreatedWallPortal = false;
			}
			
			if (PlatformTypeHelper.JustCreatedCeilingPortal) {
				PlatformTypeHelper.JustCreatedCeilingPortal = false;
			}
		}

		if (hasWallPortal) {
			TransgoComponents sc = dsScenarioPortalPiece.GetAndEnqueue(CreateScenarioPortalPiece);
            SetScenarioPiecePosition(sc, yPositionGenerated - 1);
		}
		else {
            RigidgoComponents rc = dsScenarioPiece[PlatformTypeHelper.CurrentPath].GetAndEnqueue(CreateScenarioPiece, PlatformTypeHelper.CurrentPath);
            // The piece goes on the ceiling side when exactly one of HasCreatedGoUpPortal and
            // JustCreatedCeilingPortal is true. Right after a go-up switch both are true, so it
            // stays down like that structure. On the next normal structure only
            // HasCreatedGoUpPortal is true, so it goes up.
            SetScenarioPiecePosition(rc, yPositionGenerated - 1, PlatformTypeHelper.HasCreatedGoUpPortal && !PlatformTypeHelper.JustCreatedCeilingPortal || !PlatformTypeHelper.HasCreatedGoUpPortal && PlatformTypeHelper.JustCreatedCeilingPortal);
		}
	}

	/// <summary>
	/// Keeps the pooled object's x and sets the new Y. It uses z 0 with no rotation on the floor,
	/// or z -16.8 turned 180 degrees on the ceiling, and writes the rotation only when it differs.
	/// </summary>
	private void SetStructurePosition (StructureComponents sc, float yPositionGenerated, bool isDown) {
		Vector3 structurePosition = sc.position;
		var finalPosition = new Vector3(structurePosition.x, yPositionGenerated, isDown ? 0f : Z_POSITION_WHEN_IS_ON_CEILING);
		sc.SetPosition(finalPosition);
		Quaternion rotation = sc.rigidbody.rotation;
		if ((isDown && rotation != isDownRotation) || (!isDown && rotation != isUpRotation)) {
			sc.rigidbody.rotation = isDown ? isDownRotation : isUpRotation;
		}
	}

	private void SetScenarioPiecePosition (RigidgoComponents rc, float yPosition, bool isUp) {
		Vector3 pieceposition = rc.position;
		// Pieces sit 10 below the given Y, so with the caller's -1 they end 11 below the
		// structure; ceiling pieces use z -17 and a 180-degree turn.
		var finalPosition = new Vector3(pieceposition.x, yPosition - 10f, isUp ? SCENE_POSITION_WHEN_UP : 0f);
		if (isUp) {
			rc.transform.rotation = Quaternion.Euler(0f, Y_ROTATION_WHEN_IS_ON_CEILING, 0f);
		}
		else {
			rc.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
		}

		rc.SetPosition(finalPosition);
	}

	private void SetScenarioPiecePosition (TransgoComponents tc, float yPosition) {
		var piecePosition = tc.position;
		// The portal scenario piece keeps its x and z and is placed 11 below the structure, like
		// the other pieces.
		var finalPosition = new Vector3(piecePosition.x, yPosition - 10f, piecePosition.z);
		tc.SetPosition(finalPosition);
	}

	private void SetPortalPosition (TransgoComponents tc, float yPosition) {
		var portalPosition = tc.position;
		var finalPosition = new Vector3(portalPosition.x, yPosition, portalPosition.z);
		tc.SetPosition(finalPosition);

        queueOfPortalPositions.Enqueue(yPosition);
	}

	private bool NeedToGenerateNextStructure () {
		var cameraY = CameraTransform.position.y;
		var distanceFromCameraY = yPositionGenerated - cameraY;
		return distanceFromCameraY < DISTANCE_TO_START_CREATING_BLOCKS;
	}

	private bool IsGoCeilingStructure (bool canCreateCeilingPortal) {
		// Decides whether this structure becomes a ceiling switch. Once the up streak passes 20,
		// each call has a 1 in 10 chance. While the down streak counts, a switch is forced at 10
		// and rolled from 6. Switches need canCreateCeilingPortal, but the counters still grow
		// without it.
		if (canCreateCeilingPortal && numberOfStructuresWithoutGoingUp > DISTANCE_BETWEEN_STRUCTURES) {
			if (GetTrueIfTenPerCent()) {
				numberOfStructuresWithoutGoingUp = 0;
				numberOfStructuresWithoutGoingDown = 1;
				return true;
			}
			else{
				numberOfStructuresWithoutGoingUp += 1;
				return false;
			}
		}
		if (numberOfStructuresWithoutGoingDown >= 1) {
			if ((numberOfStructuresWithoutGoingDown >= 10 || (numberOfStructuresWithoutGoingDown >= 6 && GetTrueIfTenPerCent())) && canCreateCeilingPortal) {
				numberOfStructuresWithoutGoingDown = 0;
				numberOfStructuresWithoutGoingUp = 1;
				return true;
			}
			else {
				numberOfStructuresWithoutGoingDown += 1;
				return false;
			}
		}
		numberOfStructuresWithoutGoingUp += 1;
		return false;
	}

	private bool GetTrueIfTenPerCent () {
		// The int overload returns 0 to 9, so matching 1 happens one time in ten.
		return UnityEngine.Random.Range(0, 10) == 1;
	}

	/// <summary>
	/// "Visible" here means above the camera height; each predicate reads the item most recently
	/// dequeued from its own pool.
	/// </summary>
	private bool IsLastDequeuedScenarioPieceVisible (int pathPart, float camY) {
		return dsScenarioPiece[pathPart].queue.LastDequeued.rigidbody.position.y > camY;
	}
	
	private bool IsLastDequeuedScenarioPortalPieceVisible (int pathPart, float camY) {
		return dsScenarioPortalPiece.queue.LastDequeued.transform.position.y > camY;
	}

	private bool IsLastDequeuedStructureVisible (int pathPart, float camY) {
		return dsStructures[pathPart].queue.LastDequeued.rigidbody.position.y > camY;
	}
	
	private bool IsLastDequeuedPortalVisible (float camY) {
		return dsPortals.queue.LastDequeued.transform.position.y > camY;
	}

	private bool IsLastDequeuedPortalFollowingVisible (float camY) {
		return dsPortalsFollowing.queue.LastDequeued.transform.position.y > camY;
	}

	private bool IsLastDequeuedPortalPositionVisible (float playerY) {
		// A portal position counts as visible until the player is more than 8.5 above it; e.g. a
		// portal at 189 stays visible while player Y is below 197.5.
		return queueOfPortalPositions.LastDequeued > playerY - 8.5f;
	}
	#endregion
}
