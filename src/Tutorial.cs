/*
 * Places up to two tutorial markers beside the path and scrolls their textures until each one
 * falls below the camera. The first MoveTutorial call moves TutorialOne and later calls move
 * TutorialTwo, each counted in tutorialsShowed. Every ten frames Update checks the markers against
 * the camera and records the result in tutorialsStoped. AnimateTutorial reads both counters to
 * choose which half of the child meshes to scroll, and it is stopped once the second marker
 * passes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Tutorial : MonoBehaviour
{
	private const float X_POSITION = 7f;
	private const float Y_POSITION_MODIFIER = -0.5f;
	private static Tutorial instance;
	public Transform TutorialOne, TutorialTwo;
	public int tutorialsShowed;
	public int tutorialsStoped;
	private MeshRenderer[] meshes;
	private Material[] materials;
	private int fpsCounter;
	private int meshesLength;
	private bool isAnimationDelayed;
	private Quaternion quaternionLeft;
	private Transform cameraTransform;

	public static Tutorial Instance
	{
		get { return instance; }
	}
	private Transform CameraTransform
	{
		get
		{
			if (cameraTransform == null)
			{
				cameraTransform = GameStatics.Instance.CameraTransform;
			}
			return cameraTransform;
		}
	}

	private void Awake()
	{
		instance = this;
	}

	private void Start()
	{
		meshes = GetComponentsInChildren<MeshRenderer>();
		// Materials must be gathered before StartCoroutine, because the coroutine runs at once up
		// to its first yield and reads meshesLength.
		GetMeshesLengthAndMaterials();
		StartCoroutine("AnimateTutorial");
		quaternionLeft = Quaternion.Euler(300, 0, 0);
		for (int i = 0; i < meshesLength; i++)
		{
			Vector2 offset = materials[i].mainTextureOffset;
			materials[i].mainTextureOffset = new Vector2(offset.x - 0.1f, offset.y);
		}
	}

	private void Update()
	{

		fpsCounter++;
		if (fpsCounter == 10)
		{
			fpsCounter = 0;
			if (tutorialsShowed > 0)
			{
				if (TutorialOne.position.y < CameraTransform.position.y && tutorialsStoped == 0)
				{
					tutorialsStoped = 1;
				}
				else if (tutorialsShowed > 1)
				{
					if (TutorialTwo.position.y < CameraTransform.position.y)
					{
						// This increments on every check while the marker stays below the camera;
						// StopCoroutine by name works only because Start launched the coroutine by
						// the same name.
						tutorialsStoped++;
						StopCoroutine("AnimateTutorial");
					}
				}
			}
		}
	}

	public float GetXPosition(float lastX, float nextX)
	{
		// Moving right (lastX < nextX) places the marker at x = -7, otherwise at x = 7;
		// MoveTutorial rotates it when x is positive.
		if (lastX < nextX)
		{
			return -X_POSITION;
		}
		return X_POSITION;
	}

	public float GetYModifier()
	{
		return Y_POSITION_MODIFIER;
	}

	public void MoveTutorial(float x, float y)
	{
		Transform actualTutorial = GetTutorialTransform();
		if (x > 0f)
		{
			actualTutorial.rotation = quaternionLeft;
		}
		actualTutorial.position = new Vector3(x, y, -1f);
		tutorialsShowed++;
	}

	public Transform GetTutorialTransform()
	{
		return tutorialsShowed < 1 ? TutorialOne : TutorialTwo;
	}

	private void GetMeshesLengthAndMaterials()
	{
		meshesLength = meshes.Length;
		materials = new Material[meshesLength];
		for (int i = 0; i < meshesLength; i++)
		{
			materials[i] = meshes[i].material;
		}
	}

	private IEnumerator AnimateTutorial()
	{
		while (true)
		{
			if (tutorialsShowed > 0)
			{
				if (isAnimationDelayed)
				{
					for (int i = 0; i < meshesLength; i++)
					{
						// The first half of the meshes scrolls until the first marker stops, and
						// the second half scrolls once a second marker is shown; with 5 meshes the
						// halves are indices 0 to 1 and 2 to 4.
						if ((i < meshesLength / 2 && tutorialsStoped < 1) || (i >= meshesLength / 2 && tutorialsShowed > 1))
						{
							Vector2 offset = materials[i].mainTextureOffset;
							materials[i].mainTextureOffset = new Vector2(offset.x - 0.1f, offset.y);
						}
					}
				}
				else
				{
					// Skips one 0.05 s tick after the first marker appears.
					isAnimationDelayed = true;
				}
			}
			yield return new WaitForSeconds(.05f);
		}
	}
}
