/*
 * Renders a camera into an offscreen texture and copies its pixels into a Texture2D. The static
 * path uses one render texture and image, created by the first Start. InstantCapture renders into
 * them and marks them dirty. GetImage copies pixels only when they are dirty, so it returns new
 * content only after a capture. Capture instead makes a new texture pair on each call, and it
 * enables and resizes the camera for that call only.
 */
using UnityEngine;

public class ScreenshotMaker : MonoBehaviour
{
	private static bool m_ready = true;
	public Camera cam;
	public int imageWidth = 512;
	private static Texture2D m_image;
	private static RenderTexture m_renderTexture;
	private static Camera m_camera;
	private static int m_imageWidth, m_imageHeight;

	public static void InstantCapture(Camera[] cameras = null)
	{
		// Make snapshot
		if (cameras == null)
		{
			// m_camera is set only in Start, so a static capture before any instance has started
			// logs a warning and returns.
			if (m_camera == null)
			{
				Debug.LogWarning("Warning: ScreenshotMaker not initialized. " +
								 "Add a camera from the inspector or attach this script to a camera.");
				return;
			}
			m_ready = false;
			m_camera.targetTexture = m_renderTexture;
			m_camera.Render();
			m_camera.targetTexture = null;
		}
		else
		{
			// Every listed camera renders into the same shared texture, in array order; an empty
			// array renders nothing and leaves m_ready unchanged.
			for (int i = 0; i < cameras.Length; i++)
			{
				m_ready = false;
				cameras[i].targetTexture = m_renderTexture;
				cameras[i].Render();
				cameras[i].targetTexture = null;
			}
		}
	}

	public static Texture2D GetImage()
	{
		if (!m_ready)
		{
			m_ready = true;

			RenderTexture.active = m_renderTexture;
			m_image.ReadPixels(new Rect(0, 0, m_imageWidth, m_imageHeight), 0, 0, false);
			m_image.Apply();
		}
		return m_image;
	}

	public Texture2D Capture(int width, int height = 0, float sizeMultiplier = 1.0f, Camera withCamera = null)
	{
		if (height == 0)
		{
			// Height follows the screen aspect: width 512 on a 1920x1080 screen gives
			// round(1080*512/1920) = 288.
			height = Mathf.RoundToInt((float)Screen.height * width / Screen.width);
		}

		if (cam == null)
		{
			cam = gameObject.camera;
		}

		if (withCamera == null)
		{
			withCamera = cam;
		}

		var originalEnabled = withCamera.enabled;
		withCamera.enabled = true;

		var originalDimensions = withCamera.orthographicSize;
		var originalFOV = withCamera.fieldOfView;
		SetupCameraSize(withCamera, sizeMultiplier);

		var rt = new RenderTexture(width, height, 24);
		var image = new Texture2D(width, height, TextureFormat.RGB24, false);
		withCamera.targetTexture = rt;
		withCamera.Render();

		RenderTexture.active = rt;
		image.ReadPixels(new Rect(0, 0, width, height), 0, 0);
		image.Apply();

		RenderTexture.active = null;
		withCamera.targetTexture = null;
		Destroy(rt);

		withCamera.enabled = originalEnabled;

		// Size and field of view are restored only when SetupCameraSize changed them.
		if (sizeMultiplier != 1.0f)
		{
			withCamera.orthographicSize = originalDimensions;
			withCamera.fieldOfView = originalFOV;
		}

		return image;
	}

	private void Start()
	{
		m_camera = cam == null ? gameObject.camera : cam;
		// The shared textures are created once; later instances still set m_camera, but their
		// imageWidth is ignored.
		if (m_renderTexture == null)
		{
			m_imageWidth = imageWidth;
			m_imageHeight = Mathf.RoundToInt((float)Screen.height * m_imageWidth / Screen.width);
			m_renderTexture = new RenderTexture(m_imageWidth, m_imageHeight, 24);
			m_image = new Texture2D(m_imageWidth, m_imageHeight, TextureFormat.RGB24, false);
		}
	}

	private void SetupCameraSize(Camera cam, float percent)
	{
		if (percent != 1.0f)
		{
			// Orthographic cameras scale their size and perspective ones their field of view; 0.5
			// halves either one.
			if (cam.isOrthoGraphic)
			{
				cam.orthographicSize *= percent;
			}
			else
			{
				cam.fieldOfView *= percent;
			}
		}
	}
}
