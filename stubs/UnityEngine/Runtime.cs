// Stand-in for Unity's UnityEngine runtime services (Unity cannot be had here): Application and its
// scene loading, Time, Screen, Input, PlayerPrefs kept in a file, Resources read from disk,
// SystemInfo, Debug, iPhone (no advertising id on a desktop player), and AndroidJavaClass: a plain
// Android device on Android, failing elsewhere.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		LinuxPlayer,
		IPhonePlayer,
		Android
	}

	public enum SystemLanguage
	{
		English,
		Korean
	}

	public enum KeyCode
	{
		Escape = 27
	}

	public enum LogType
	{
		Error,
		Warning,
		Log,
		Exception
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static event LogCallback logMessageReceived;

		public static RuntimePlatform platform { get { return Host.platform; } }
		public static SystemLanguage systemLanguage { get { return Host.systemLanguage; } }
		public static string persistentDataPath { get { return Folder(Host.persistentDataPath); } }
		public static string temporaryCachePath { get { return Folder(Host.temporaryCachePath); } }
		public static int loadedLevel { get { return Host.loadedLevel; } }
		public static string loadedLevelName { get { return Host.loadedLevelName; } }

		private static string Folder(string path)
		{
			Directory.CreateDirectory(path);
			return path;
		}

		public static void LoadLevel(int index)
		{
			Host.QueueLoad(index, false, false);
		}

		public static void LoadLevel(string name)
		{
			Host.QueueLoad(Host.SceneIndex(name), false, false);
		}

		public static void LoadLevelAdditive(string name)
		{
			Host.QueueLoad(Host.SceneIndex(name), true, false);
		}

		public static AsyncOperation LoadLevelAsync(int index)
		{
			return Host.QueueLoad(index, false, true);
		}

		public static AsyncOperation LoadLevelAsync(string name)
		{
			return Host.QueueLoad(Host.SceneIndex(name), false, true);
		}

		public static AsyncOperation LoadLevelAdditiveAsync(string name)
		{
			return Host.QueueLoad(Host.SceneIndex(name), true, true);
		}

		public static void Quit()
		{
			Debug.Log("Application.Quit");
			Host.quitRequested = true;
		}

		public static void OpenURL(string url)
		{
			// Only writes to the log in this stub; Unity opens the URL in the system browser or
			// matching app.
			Debug.Log("Application.OpenURL: " + url);
		}

		internal static void Logged(string message, LogType type)
		{
			if (logMessageReceived != null)
			{
				// The stack trace is always empty in this stub, where Unity passes the trace of
				// the logged call.
				logMessageReceived(message, string.Empty, type);
			}
		}
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static int frameCount { get; internal set; }

		public static float fixedDeltaTime
		{
			// Fixed at Unity's default of 0.02 s and cannot be set here, unlike Unity, where it is
			// settable.
			get { return 0.02f; }
		}
	}

	public static class Screen
	{
		public static int width = 480;
		public static int height = 800;
	}

	public struct Touch
	{
		public Vector2 position;
	}

	public static class Input
	{
		public static int touchCount
		{
			get { return Host.touches.Count; }
		}

		public static Vector3 mousePosition
		{
			get { return Host.mousePosition; }
		}

		public static Touch GetTouch(int index)
		{
			Touch touch = new Touch();
			touch.position = Host.touches[index];
			return touch;
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return Host.keysDown.Contains(key);
		}

		public static bool GetMouseButtonDown(int button)
		{
			return button == 0 && Host.mouseDown;
		}
	}

	// Kept in a file under persistentDataPath, written at each change
	public static class PlayerPrefs
	{
		private static Dictionary<string, int> values;

		private static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); }
		}

		private static Dictionary<string, int> Values
		{
			get
			{
				if (values == null)
				{
					values = new Dictionary<string, int>();
					if (File.Exists(FilePath))
					{
						foreach (string line in File.ReadAllLines(FilePath))
						{
							string[] parts = line.Split('=');
							values[parts[0]] = int.Parse(parts[1]);
						}
					}
				}
				return values;
			}
		}

		internal static void Forget()
		{
			values = null;
		}

		public static int GetInt(string key, int defaultValue)
		{
			int value;
			return Values.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Values[key] = value;
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, int> pair in values)
			{
				lines.Add(pair.Key + "=" + pair.Value);
			}
			File.WriteAllLines(FilePath, lines.ToArray());
		}
	}

	public class TextAsset : Object
	{
		public byte[] bytes;

		public string text
		{
			get { return System.Text.Encoding.UTF8.GetString(bytes); }
		}
	}

	// Reads Resources/<path>.<any extension> beside the program
	public static class Resources
	{
		public static Object Load(string path, Type systemTypeInstance)
		{
			string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources");
			string directory = Path.GetDirectoryName(Path.Combine(folder, path));
			if (!Directory.Exists(directory))
			{
				return null;
			}
			// The requested type is ignored, and the first file of that name becomes a TextAsset
			// whatever it holds; Unity returns null when the asset is not of the type asked for.
			foreach (string file in Directory.GetFiles(directory, Path.GetFileName(path) + ".*"))
			{
				TextAsset asset = new TextAsset();
				asset.name = Path.GetFileNameWithoutExtension(file);
				asset.bytes = File.ReadAllBytes(file);
				return asset;
			}
			return null;
		}
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier
		{
			get { return Host.deviceUniqueIdentifier; }
		}

		public static string operatingSystem
		{
			get { return Environment.OSVersion.ToString(); }
		}

		public static string deviceModel
		{
			get { return "PC"; }
		}
	}

	public static class Debug
	{
		public static bool isDebugBuild
		{
			// Always true in this stub; in Unity it is true only in the editor and development
			// builds.
			get { return true; }
		}

		private static void Write(string text, LogType type)
		{
			Console.WriteLine(string.Format("[{0,7:F2}] {1}", Time.time, text));
			Application.Logged(text, type);
		}

		public static void Log(object message)
		{
			Write(Convert.ToString(message), LogType.Log);
		}

		public static void LogWarning(object message)
		{
			Write("Warning: " + message, LogType.Warning);
		}

		public static void LogError(object message)
		{
			Write("Error: " + message, LogType.Error);
		}

		public static void LogException(Exception exception)
		{
			Write(exception.GetType().Name + ": " + exception.Message, LogType.Exception);
		}
	}

	// iOS services: none on a desktop player
	public static class iPhone
	{
		public static string advertisingIdentifier
		{
			get { return null; }
		}
	}

	// Unity's Java bridge. On Android it is a plain device that answers the calls the game makes from the
	// host's settings; elsewhere there is no Java VM and every call fails, as on a desktop player.
	public class AndroidJavaObject
	{
		private readonly string className;

		internal AndroidJavaObject(string className)
		{
			if (Host.platform != RuntimePlatform.Android)
			{
				throw new Exception("Java VM is not available on this platform");
			}
			this.className = className;
		}

		public T Call<T>(string methodName, params object[] args)
		{
			return (T)Answer(className + "." + methodName, args);
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			return (T)Answer(className + "." + methodName, args);
		}

		public T GetStatic<T>(string fieldName)
		{
			return (T)Answer(className + "." + fieldName, null);
		}

		private static object Answer(string member, object[] args)
		{
			switch (member)
			{
				case "com.unity3d.player.UnityPlayer.currentActivity":
					return new AndroidJavaObject("android.app.Activity");
				case "android.app.Activity.getPackageName":
					return Host.bundleIdentifier;
				case "android.app.Activity.getPackageManager":
					return new AndroidJavaObject("android.content.pm.PackageManager");
				case "android.app.Activity.getContentResolver":
					return new AndroidJavaObject("android.content.ContentResolver");
				case "android.content.pm.PackageManager.getLaunchIntentForPackage":
					if (Host.installedPackages.Contains((string)args[0]))
					{
						return new AndroidJavaObject("android.content.Intent");
					}
					return null;
				case "android.provider.Settings$Secure.getString":
					if ((string)args[1] == "android_id")
					{
						return Host.deviceUniqueIdentifier.Substring(0, 16);
					}
					break;
				case "android.os.Build.SERIAL":
					return Host.androidSerial;
				case "android.os.Build.DEVICE":
					return Host.androidDevice;
				case "android.os.Build.HARDWARE":
					return Host.androidHardware;
			}
			throw new Exception("java.lang.NoSuchMethodError: " + member);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}
	}
}
