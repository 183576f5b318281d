// Stand-in for Unity's rendering, sound and IMGUI (Unity cannot be had here): state, not pixels.
// Materials, renderers, text meshes, cameras and render settings keep what is set on them; audio
// sources log what they play; GUILayout records the controls drawn so that the host can print them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		public Vector2 mainTextureOffset;

		public Material(string name)
		{
			this.name = name;
		}

		public Color color
		{
			set { SetColor("_Color", value); }
		}

		public void SetColor(string propertyName, Color value)
		{
			colors[propertyName] = value;
		}
	}

	public class Font : Object
	{
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material;

		// a unit mesh scaled by the transform
		public Bounds bounds
		{
			get { return new Bounds(transform.position, transform.lossyScale); }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class TrailRenderer : Renderer
	{
		public float time;
	}

	public class ParticleSystem : Component
	{
		public Color startColor;

		public void Play()
		{
		}
	}

	public class TextMesh : Component
	{
		public string text = string.Empty;
		public Color color = Color.white;
		public Font font;
	}

	public class GUITexture : Behaviour
	{
	}

	public class Camera : Behaviour
	{
		public Color backgroundColor;
		public RenderTexture targetTexture;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public bool orthographic;

		public bool isOrthoGraphic
		{
			get { return orthographic; }
		}

		public static Camera main
		{
			get
			{
				foreach (GameObject go in Host.world)
				{
					Camera camera = go.GetComponent<Camera>();
					if (camera != null && camera.isActiveAndEnabled && go.tag == "MainCamera")
					{
						return camera;
					}
				}
				return null;
			}
		}

		// Draws nothing: what is rendered is blank
		public void Render()
		{
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			float tan = (float)Math.Tan(fieldOfView * Math.PI / 360.0);
			float aspect = (float)Screen.width / Screen.height;
			Vector3 direction = new Vector3((2f * position.x / Screen.width - 1f) * tan * aspect, (2f * position.y / Screen.height - 1f) * tan, 1f);
			return new Ray(transform.position, transform.rotation * direction);
		}
	}

	public static class RenderSettings
	{
		public static float fogStartDistance;
		public static float fogEndDistance;
		public static Color fogColor;

		internal static void Reset()
		{
			fogStartDistance = 0f;
			fogEndDistance = 0f;
			fogColor = Color.black;
		}
	}

	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float volume = 1f;
		public float pitch = 1f;
		public bool isPlaying;

		public void PlayDelayed(float delay)
		{
			isPlaying = true;
			Debug.Log("Audio: play " + (clip == null ? "nothing" : clip.name) + (loop ? " (loop)" : string.Empty) + string.Format(" volume {0:F2}", volume) + (delay > 0f ? string.Format(" after {0:F2} s", delay) : string.Empty));
		}

		public void PlayOneShot(AudioClip once, float volumeScale)
		{
			Debug.Log("Audio: play " + once.name + " once");
		}

		public void Stop()
		{
			isPlaying = false;
			Debug.Log("Audio: stop " + (clip == null ? "nothing" : clip.name));
		}
	}

	public class GUI
	{
		public static Matrix4x4 matrix = Matrix4x4.identity;
	}

	// Records each control of the OnGUI pass; a button returns true, or a text field returns new text,
	// when the host has queued that press or text for this pass.
	public static class GUILayout
	{
		private static int horizontal;

		private static void Add(string text)
		{
			List<string> lines = Host.guiLines;
			if (horizontal > 0)
			{
				lines[lines.Count - 1] += text + " ";
			}
			else
			{
				lines.Add(text);
			}
		}

		public static void BeginVertical()
		{
		}

		public static void EndVertical()
		{
		}

		public static void BeginHorizontal()
		{
			horizontal++;
			Host.guiLines.Add(string.Empty);
		}

		public static void EndHorizontal()
		{
			horizontal--;
			Host.guiLines[Host.guiLines.Count - 1] = Host.guiLines[Host.guiLines.Count - 1].Trim();
		}

		public static void Label(string text)
		{
			Add(text.Trim());
		}

		public static bool Button(string text)
		{
			Add("[" + text + "]");
			return Host.guiPresses.Remove(text);
		}

		public static string TextField(string text)
		{
			if (Host.guiTexts.Count > 0)
			{
				text = Host.guiTexts[0];
				Host.guiTexts.RemoveAt(0);
			}
			Add("<" + text + ">");
			return text;
		}
	}
}
