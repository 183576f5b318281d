/*
 * Stands in for the Unity player so the game can be driven from a console. Main turns the options
 * into Host settings, Start sets the project's values and loads scene 0, and each later input line
 * goes to Run. Run turns a command into Host input and runs frames. Run and ScreenText share
 * Host's static state, so the effects of a command show in the next "screen". The loop ends at the
 * end of input or when Host.quitRequested is set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

// Plays Unity's part: registers the scenes, loads scene 0, runs frames and reads commands, one a line.
public static class Program
{
	/// <summary>
	/// Printed for any command word that Run does not know.
	/// </summary>
	private static readonly string Usage = "commands: wait SECONDS | touch left|right|none | key escape | click OBJECT METHOD | mouse X Y | gui LABEL | type TEXT | alert BUTTON|cancel | scene NAME | screen";

	public static int Main(string[] args)
	{
		string data = Path.Combine(Path.GetTempPath(), "example-data");
		string channel = null;
		for (int i = 0; i < args.Length; i++)
		{
			// An option that needs a value but is the last argument becomes "?". That falls to the
			// default case, so "--data" alone prints the options and exits with 2 instead of
			// reading past the array.
			if (args[i] != "--android" && i + 1 == args.Length)
			{
				args[i] = "?";
			}
			switch (args[i])
			{
				case "--android":
					Host.platform = RuntimePlatform.Android;
					break;
				case "--data":
					data = args[++i];
					break;
				case "--channel":
					channel = args[++i];
					break;
				case "--installed":
					Host.installedPackages.Add(args[++i]);
					break;
				case "--seed":
					// The same seed gives the same sequence of Random draws, so runs can be
					// repeated.
					UnityEngine.Random.seed = int.Parse(args[++i]);
					break;
				default:
					Console.Error.WriteLine("options: --android --data DIR --channel FILE --installed PACKAGE --seed N");
					return 2;
			}
		}
		Start(data, channel);
		string line;
		// Blank lines and lines starting with # are skipped. Every other line is echoed with "> "
		// before its output, so a transcript pairs each command with its result.
		while (!Host.quitRequested && (line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#"))
			{
				continue;
			}
			Console.WriteLine("> " + line);
			Console.Write(Run(line));
		}
		return 0;
	}

	// The project's settings, as Unity's player would have them, and scene 0
	public static void Start(string data, string channel)
	{
		// These Host values are set before Host.LoadScene, so they are already in place when the
		// scripts of scene 0 first run.
		Host.persistentDataPath = data;
		Host.temporaryCachePath = Path.Combine(data, "cache");
		Host.network = new OmniataServers(channel).Answer;
		Physics.gravity = new Vector3(0f, 0.5f, 0f);
		Host.bundleIdentifier = "com.galnoza.portalrun";
		Scenes.Register();
		Host.LoadScene(0, false);
	}

	// Runs one command; returns what it prints
	public static string Run(string line)
	{
		// Splitting into at most two parts keeps the spaces in the argument: "type hello world"
		// gives "hello world".
		string[] words = line.Split(new char[] { ' ' }, 2);
		string argument = words.Length > 1 ? words[1] : string.Empty;
		switch (words[0])
		{
			case "wait":
				Host.Run(float.Parse(argument, System.Globalization.CultureInfo.InvariantCulture));
				break;
			case "touch":
				// Touch replaces the held touches and runs no frame; the touch stays held until
				// the next touch command.
				Host.touches.Clear();
				if (argument != "none")
				{
					// Any argument other than "left" and "none" touches the right side. On an
					// 800x600 screen, left is (200, 300) and right is (600, 300).
					Host.touches.Add(new Vector2(argument == "left" ? Screen.width / 4f : Screen.width * 3f / 4f, Screen.height / 2f));
				}
				break;
			case "key":
				// Escape is added whatever the argument is, then one frame runs.
				Host.keysDown.Add(KeyCode.Escape);
				Host.RunFrame();
				break;
			case "click":
				string[] target = argument.Split(' ');
				GameObject go = GameObject.Find(target[0]);
				if (go == null)
				{
					return "no object " + target[0] + "\n";
				}
				go.SendMessage(target[1]);
				break;
			case "mouse":
				string[] xy = argument.Split(' ');
				// Parsing uses the invariant culture, so "12.5" reads the same under any locale.
				Host.mousePosition = new Vector3(float.Parse(xy[0], System.Globalization.CultureInfo.InvariantCulture), float.Parse(xy[1], System.Globalization.CultureInfo.InvariantCulture), 0f);
				Host.mouseDown = true;
				Host.RunFrame();
				break;
			case "gui":
				Host.guiPresses.Add(argument);
				Host.RunFrame();
				Host.RunFrame();
				break;
			case "type":
				Host.guiTexts.Add(argument);
				Host.RunFrame();
				Host.RunFrame();
				break;
			case "alert":
				// "cancel" answers with null, which raises the cancel event; any other word is
				// passed on as the pressed button.
				EtceteraAndroidManager.AnswerAlert(argument == "cancel" ? null : argument);
				break;
			case "scene":
				Application.LoadLevel(argument);
				Host.RunFrame();
				break;
			case "screen":
				// Only screen, unknown commands and a missing click target return text; every
				// other command prints nothing.
				return ScreenText();
			default:
				return Usage + "\n";
		}
		return string.Empty;
	}

	// What a player would see: the scene, the active texts with their alpha, the alert, the last OnGUI controls
	public static string ScreenText()
	{
		StringBuilder shown = new StringBuilder();
		shown.AppendLine("scene: " + Application.loadedLevelName);
		foreach (GameObject go in Host.Objects())
		{
			// Objects that are inactive in the hierarchy are left out.
			if (!go.activeInHierarchy)
			{
				continue;
			}
			Text text = go.GetComponent<Text>();
			TextMesh mesh = go.GetComponent<TextMesh>();
			RawImage image = go.GetComponent<RawImage>();
			if (image != null && image.texture != null)
			{
				Rect rect = image.GetPixelAdjustedRect();
				shown.AppendLine(string.Format("  {0}: image {1}x{2} shown {3:F0}x{4:F0}", go.name, image.texture.width, image.texture.height, rect.width, rect.height));
			}
			if (text != null)
			{
				// The alpha of a Text is multiplied by every CanvasGroup above it, so fades done
				// through groups show. An object with both a Text and a TextMesh prints only the
				// Text.
				shown.AppendLine(string.Format("  {0}: \"{1}\" alpha {2:F2} scale {3:F2}", go.name, text.text, text.color.a * GroupAlpha(go.transform), go.transform.localScale.x));
			}
			else if (mesh != null)
			{
				shown.AppendLine(string.Format("  {0}: \"{1}\" alpha {2:F2}", go.name, mesh.text, mesh.color.a));
			}
		}
		AppendTrack(shown);
		if (EtceteraAndroid.alertOnScreen != null)
		{
			shown.AppendLine("  alert: " + string.Join(" | ", EtceteraAndroid.alertOnScreen));
		}
		foreach (string control in Host.guiLines)
		{
			shown.AppendLine("  gui: " + control);
		}
		return shown.ToString();
	}

	// In MiniGame: the active ball, and the next two walls above it with the x of their gap
	private static void AppendTrack(StringBuilder shown)
	{
		PlayerLogic ball = null;
		List<Transform> walls = new List<Transform>();
		foreach (GameObject go in Host.Objects())
		{
			PlayerLogic player = go.GetComponent<PlayerLogic>();
			// The ball is found without checking activeInHierarchy; if several players are active,
			// the last one in Host.Objects wins.
			if (player != null && player.isActive)
			{
				ball = player;
			}
			if (go.activeInHierarchy && go.GetComponent<Structure>() != null)
			{
				walls.Add(go.transform);
			}
		}
		if (ball == null)
		{
			return;
		}
		Vector3 position = ball.transform.position;
		// A z below -10 counts as the ceiling.
		shown.AppendLine(string.Format("  ball: x {0:F1} y {1:F1} on the {2}", position.x, position.y, position.z < -10f ? "ceiling" : "floor"));
		// Only walls strictly above the ball remain, sorted nearest first, and at most two are
		// printed.
		walls.RemoveAll(wall => wall.position.y <= position.y);
		walls.Sort((a, b) => a.position.y.CompareTo(b.position.y));
		for (int i = 0; i < walls.Count && i < 2; i++)
		{
			// The gap sits (structureType - Center) lanes from the centre of the wall in its local
			// x. So FarRight (4) is 2 * LANE_WIDTH to the right, and then TransformPoint applies
			// the position, rotation and scale of the wall.
			Vector3 gap = walls[i].TransformPoint(new Vector3((walls[i].GetComponent<Structure>().structureType - (int)PlatformType.Center) * Scenes.LANE_WIDTH, 0f, 0f));
			shown.AppendLine(string.Format("  wall: y {0:F1} gap x {1:F1}", walls[i].position.y, gap.x));
		}
	}

	/// <summary>
	/// Multiplies the alpha of each CanvasGroup from t up to the root: groups at 0.5 and 0.8 give
	/// 0.4.
	/// </summary>
	private static float GroupAlpha(Transform t)
	{
		float alpha = 1f;
		for (; t != null; t = t.parent)
		{
			CanvasGroup group = t.GetComponent<CanvasGroup>();
			if (group != null)
			{
				alpha *= group.alpha;
			}
		}
		return alpha;
	}
}
