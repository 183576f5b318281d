// Stand-in for the Unity engine's player loop (Unity cannot be had here). The host program (the example
// or a test) registers the scenes, sets the input and runs frames; this class sends the messages by name
// in Unity's order, runs coroutines, loads scenes and keeps the objects alive or destroys them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		private sealed class Scene
		{
			public string name;
			public Action build;
		}

		private static readonly List<Scene> scenes = new List<Scene>();
		internal static List<GameObject> world = new List<GameObject>();
		private static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		private static List<Coroutine> coroutines = new List<Coroutine>();
		private static List<Object> toDestroy = new List<Object>();
		private static List<AsyncOperation> loads = new List<AsyncOperation>();
		private static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		private static bool building;

		// what the host sets: input, platform, folders, network
		public static List<Vector2> touches = new List<Vector2>();
		public static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		public static bool mouseDown;
		public static Vector3 mousePosition;
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public static SystemLanguage systemLanguage = SystemLanguage.English;
		public static string persistentDataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "unity-persistent");
		public static string temporaryCachePath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "unity-cache");
		public static string deviceUniqueIdentifier = DeviceId();
		// the Android device: the game's package, the device's serial and names (its android id is taken from
		// deviceUniqueIdentifier), and the packages installed on it
		public static string bundleIdentifier = string.Empty;
		public static string androidSerial = "EMULATOR0X0X0X0";
		public static string androidDevice = "generic_x86_64";
		public static string androidHardware = "ranchu";
		public static HashSet<string> installedPackages = new HashSet<string>();
		// answers an http(s) URL: its bytes, null while the answer is still coming, or an exception for an error
		public static Func<string, byte[]> network;
		public static bool quitRequested;

		// IMGUI: the lines drawn by the last OnGUI pass, and the presses and texts queued for the next one
		public static List<string> guiLines = new List<string>();
		public static List<string> guiPresses = new List<string>();
		public static List<string> guiTexts = new List<string>();

		internal static int loadedLevel = -1;
		internal static string loadedLevelName = string.Empty;

		public static void RegisterScene(string name, Action build)
		{
			Scene scene = new Scene();
			scene.name = name;
			scene.build = build;
			scenes.Add(scene);
		}

		public static GameObject[] Objects()
		{
			return world.ToArray();
		}

		// Forgets every object, scene and setting (a new run of the player)
		public static void Reset()
		{
			foreach (GameObject go in world)
			{
				go.destroyed = true;
				foreach (Component c in go.components)
				{
					c.destroyed = true;
				}
			}
			scenes.Clear();
			world.Clear();
			behaviours.Clear();
			coroutines.Clear();
			toDestroy.Clear();
			loads.Clear();
			touches.Clear();
			keysDown.Clear();
			guiPresses.Clear();
			guiTexts.Clear();
			guiLines.Clear();
			mouseDown = false;
			network = null;
			quitRequested = false;
			platform = RuntimePlatform.LinuxPlayer;
			systemLanguage = SystemLanguage.English;
			deviceUniqueIdentifier = DeviceId();
			bundleIdentifier = string.Empty;
			installedPackages.Clear();
			loadedLevel = -1;
			loadedLevelName = string.Empty;
			Time.time = 0f;
			Time.frameCount = 0;
			Physics.gravity = new Vector3(0f, -9.81f, 0f);
			Physics.overlaps.Clear();
			RenderSettings.Reset();
			GUI.matrix = Matrix4x4.identity;
			PlayerPrefs.Forget();
			Social.Active = new UnityEngine.SocialPlatforms.DefaultPlatform();
			GooglePlayGames.PlayGamesPlatform.Forget();
			global::EtceteraAndroid.alertOnScreen = null;
		}

		private static string DeviceId()
		{
			byte[] hash = System.Security.Cryptography.MD5.Create().ComputeHash(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName));
			return BitConverter.ToString(hash).Replace("-", string.Empty).ToLowerInvariant();
		}

		// Makes a game object a prefab asset: no messages, kept across loads, copied by Instantiate
		public static void MakeAsset(GameObject go)
		{
			go.isAsset = true;
			world.Remove(go);
			foreach (Component c in go.components)
			{
				behaviours.Remove(c as MonoBehaviour);
			}
			foreach (Transform child in go.transform.children)
			{
				MakeAsset(child.gameObject);
			}
		}

		public static int SceneIndex(string name)
		{
			return scenes.FindIndex(s => s.name == name);
		}

		// Loads a scene now, as at the end of a frame
		public static void LoadScene(int index, bool additive)
		{
			if (index < 0 || index >= scenes.Count)
			{
				Debug.LogError("Level " + index + " couldn't be loaded because it is not in the build settings");
				return;
			}
			if (!additive)
			{
				foreach (GameObject go in world.ToArray())
				{
					if (!go.transform.root.gameObject.persistent && !go.destroyed)
					{
						DestroyNow(go);
					}
				}
				loadedLevel = index;
				loadedLevelName = scenes[index].name;
				RenderSettings.Reset();
			}
			int first = world.Count;
			building = true;
			try
			{
				scenes[index].build();
			}
			finally
			{
				building = false;
			}
			foreach (GameObject go in world.GetRange(first, world.Count - first))
			{
				AwakeObject(go);
			}
			if (!additive)
			{
				Broadcast("OnLevelWasLoaded", index);
			}
		}

		// A load waits for the end of the frame; an asynchronous one for the end of the next frame at least
		internal static AsyncOperation QueueLoad(int index, bool additive, bool async)
		{
			AsyncOperation op = new AsyncOperation();
			op.level = index;
			op.additive = additive;
			op.queuedFrame = async ? Time.frameCount : -1;
			loads.Add(op);
			return op;
		}

		/// <summary>
		/// Each frame sends FixedUpdate exactly once and sets deltaTime to fixedDeltaTime, so time
		/// always advances by a fixed step. Unity instead runs FixedUpdate zero or more times per
		/// frame and measures deltaTime. This stub never sends LateUpdate, OnEnable or OnDisable,
		/// all of which Unity sends.
		/// </summary>
		public static void RunFrame()
		{
			Time.deltaTime = Time.fixedDeltaTime;
			foreach (MonoBehaviour b in behaviours.ToArray())
			{
				if (b.awoken && !b.started && b.isActiveAndEnabled)
				{
					b.started = true;
					Send(b, "Start", null);
				}
			}
			SendToStarted("FixedUpdate");
			Physics.Step();
			SendToStarted("Update");
			RunCoroutines(false);
			guiLines = new List<string>();
			SendToStarted("OnGUI");
			guiPresses.Clear();
			guiTexts.Clear();
			RunCoroutines(true);
			DestroyPending();
			foreach (AsyncOperation op in loads.ToArray())
			{
				if (op.allowSceneActivation && op.queuedFrame < Time.frameCount)
				{
					loads.Remove(op);
					LoadScene(op.level, op.additive);
					op.isDone = true;
					DestroyPending();
				}
			}
			keysDown.Clear();
			mouseDown = false;
			Time.frameCount++;
			Time.time += Time.deltaTime;
		}

		private static void DestroyPending()
		{
			foreach (Object o in toDestroy.ToArray())
			{
				DestroyNow(o);
			}
			toDestroy.Clear();
		}

		public static void Run(float seconds)
		{
			float end = Time.time + seconds - Time.fixedDeltaTime / 2f;
			while (Time.time < end && !quitRequested)
			{
				RunFrame();
			}
		}

		private static void SendToStarted(string message)
		{
			foreach (MonoBehaviour b in behaviours.ToArray())
			{
				if (b.started && b.isActiveAndEnabled)
				{
					Send(b, message, null);
				}
			}
		}

		public static void Broadcast(string message, params object[] args)
		{
			foreach (MonoBehaviour b in behaviours.ToArray())
			{
				if (b.awoken && b.isActiveAndEnabled)
				{
					Send(b, message, args);
				}
			}
		}

		internal static MethodInfo FindMethod(Type type, string name)
		{
			string key = type.FullName + "." + name;
			MethodInfo found;
			if (!methods.TryGetValue(key, out found))
			{
				for (Type t = type; t != null && found == null; t = t.BaseType)
				{
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (m.Name == name && m.GetParameters().Length <= 1)
						{
							found = m;
							break;
						}
					}
				}
				methods[key] = found;
			}
			return found;
		}

		// Sends a message by name; returns false when the behaviour has no such method
		internal static bool Send(MonoBehaviour b, string message, object[] args)
		{
			MethodInfo m = FindMethod(b.GetType(), message);
			if (m == null)
			{
				return false;
			}
			object[] passed = m.GetParameters().Length == 0 ? null : (args != null && args.Length > 0 ? new object[] { args[0] } : new object[] { null });
			try
			{
				object result = m.Invoke(b, passed);
				if (result is IEnumerator)
				{
					StartCoroutine(b, (IEnumerator)result, null);
				}
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
			return true;
		}

		internal static void SendMessage(GameObject go, string message, object arg)
		{
			bool received = false;
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null && !b.destroyed)
				{
					received |= Send(b, message, new object[] { arg });
				}
			}
			if (!received)
			{
				Debug.LogError("SendMessage " + message + " has no receiver!");
			}
		}

		internal static void SendToObject(GameObject go, string message, object arg)
		{
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null && b.awoken && !b.destroyed)
				{
					Send(b, message, new object[] { arg });
				}
			}
		}

		internal static void ComponentAdded(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null && !c.gameObject.isAsset)
			{
				behaviours.Add(b);
				if (!building && c.gameObject.activeInHierarchy)
				{
					b.awoken = true;
					Send(b, "Awake", null);
				}
			}
		}

		internal static void AwakeHierarchy(GameObject go)
		{
			if (!building && !go.isAsset && go.activeInHierarchy)
			{
				AwakeObject(go);
			}
		}

		private static void AwakeObject(GameObject go)
		{
			if (!go.activeInHierarchy || go.destroyed)
			{
				return;
			}
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null && !b.awoken && !b.destroyed)
				{
					b.awoken = true;
					Send(b, "Awake", null);
				}
			}
			foreach (Transform child in go.transform.children.ToArray())
			{
				AwakeObject(child.gameObject);
			}
		}

		internal static void Destroy(Object o)
		{
			if (!Object.IsNull(o) && !toDestroy.Contains(o))
			{
				toDestroy.Add(o);
			}
		}

		private static void DestroyNow(Object o)
		{
			if (Object.IsNull(o))
			{
				return;
			}
			GameObject go = o as GameObject;
			if (go != null)
			{
				foreach (Transform child in go.transform.children.ToArray())
				{
					DestroyNow(child.gameObject);
				}
				foreach (Component c in go.components.ToArray())
				{
					if (!(c is Transform))
					{
						DestroyNow(c);
					}
				}
				if (go.transform.parent != null)
				{
					go.transform.parent.children.Remove(go.transform);
				}
				go.transform.destroyed = true;
				go.destroyed = true;
				world.Remove(go);
				return;
			}
			Component component = o as Component;
			if (component != null && !(component is Transform))
			{
				MonoBehaviour b = component as MonoBehaviour;
				component.destroyed = true;
				component.gameObject.components.Remove(component);
				if (!ReferenceEquals(b, null))
				{
					coroutines.RemoveAll(c => ReferenceEquals(c.owner, b));
					behaviours.Remove(b);
					if (b.awoken)
					{
						component.destroyed = false;
						Send(b, "OnDestroy", null);
						component.destroyed = true;
					}
				}
				return;
			}
			o.destroyed = true;
		}

		internal static Object Instantiate(Object original)
		{
			Component originalComponent = original as Component;
			GameObject source = originalComponent != null ? originalComponent.gameObject : (GameObject)original;
			Dictionary<Object, Object> copies = new Dictionary<Object, Object>(new SameObject());
			bool wasBuilding = building;
			building = true;
			GameObject copy;
			try
			{
				copy = Copy(source, copies);
				foreach (KeyValuePair<Object, Object> pair in copies)
				{
					CopyFields(pair.Key, pair.Value, copies);
				}
			}
			finally
			{
				building = wasBuilding;
			}
			copy.name = source.name + "(Clone)";
			AwakeHierarchy(copy);
			return originalComponent != null ? copies[originalComponent] : copy;
		}

		private static GameObject Copy(GameObject source, Dictionary<Object, Object> copies)
		{
			GameObject copy = new GameObject(source.name, source.transform is RectTransform ? new Type[] { typeof(RectTransform) } : new Type[0]);
			copy.tag = source.tag;
			copy.layer = source.layer;
			copy.activeSelfValue = source.activeSelfValue;
			copies[source] = copy;
			copies[source.transform] = copy.transform;
			foreach (Component c in source.components)
			{
				if (!(c is Transform))
				{
					copies[c] = copy.AddComponent(c.GetType());
				}
			}
			foreach (Transform child in source.transform.children)
			{
				GameObject childCopy = Copy(child.gameObject, copies);
				childCopy.transform.parent = copy.transform;
			}
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localRotation = source.transform.localRotation;
			copy.transform.localScale = source.transform.localScale;
			return copy;
		}

		// Copies what Unity serializes: every field of the stand-in's own components, the public and
		// [SerializeField] fields of the scripts; references inside the copied hierarchy point to the copies.
		private static void CopyFields(Object from, Object to, Dictionary<Object, Object> copies)
		{
			if (from is GameObject || from is Transform)
			{
				return;
			}
			Assembly stubs = typeof(Host).Assembly;
			for (Type t = from.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					bool serialized = t.Assembly == stubs || (f.IsPublic && !f.IsNotSerialized) || f.IsDefined(typeof(SerializeField), false);
					if (!serialized || (t == typeof(MonoBehaviour)) || f.Name == "go")
					{
						continue;
					}
					f.SetValue(to, Remap(f.GetValue(from), copies));
				}
			}
		}

		private static object Remap(object value, Dictionary<Object, Object> copies)
		{
			Object o = value as Object;
			Object mapped;
			if (!ReferenceEquals(o, null) && copies.TryGetValue(o, out mapped))
			{
				return mapped;
			}
			Array array = value as Array;
			if (array != null && typeof(Object).IsAssignableFrom(array.GetType().GetElementType()))
			{
				Array copy = (Array)array.Clone();
				for (int i = 0; i < copy.Length; i++)
				{
					copy.SetValue(Remap(copy.GetValue(i), copies), i);
				}
				return copy;
			}
			return value;
		}

		private sealed class SameObject : IEqualityComparer<Object>
		{
			public bool Equals(Object a, Object b)
			{
				return ReferenceEquals(a, b);
			}

			public int GetHashCode(Object o)
			{
				return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(o);
			}
		}

		// Coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			Coroutine c = new Coroutine();
			c.owner = owner;
			c.routine = routine;
			c.methodName = methodName;
			coroutines.Add(c);
			Step(c);
			return c;
		}

		private static void Step(Coroutine c)
		{
			c.steppedFrame = Time.frameCount;
			try
			{
				if (c.routine.MoveNext())
				{
					c.waitingOn = c.routine.Current;
					WaitForSeconds wait = c.waitingOn as WaitForSeconds;
					c.resumeAt = wait != null ? Time.time + wait.seconds : 0f;
					return;
				}
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			c.done = true;
			coroutines.Remove(c);
		}

		private static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.done || !coroutines.Contains(c) || (c.waitingOn is WaitForEndOfFrame) != endOfFrame || (c.steppedFrame == Time.frameCount && !endOfFrame))
				{
					continue;
				}
				// A coroutine whose object is inactive is only skipped here, and it resumes once
				// the object is active again. Unity stops such coroutines for good when their
				// GameObject is deactivated.
				if (!c.owner.gameObject.activeInHierarchy || IsWaiting(c))
				{
					continue;
				}
				Step(c);
			}
		}

		private static bool IsWaiting(Coroutine c)
		{
			object w = c.waitingOn;
			if (w is WaitForSeconds)
			{
				return Time.time + Time.deltaTime / 2f < c.resumeAt;
			}
			if (w is Coroutine)
			{
				return !((Coroutine)w).done;
			}
			if (w is AsyncOperation)
			{
				return !((AsyncOperation)w).isDone;
			}
			if (w is WWW)
			{
				return !((WWW)w).isDone;
			}
			return false;
		}

		internal static void StopCoroutines(MonoBehaviour owner, object which)
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.owner == owner && which != null && (c == which || c.routine == which || (which is string && (string)which == c.methodName)))
				{
					c.done = true;
					coroutines.Remove(c);
				}
			}
		}
	}

	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal object waitingOn;
		internal float resumeAt;
		internal int steppedFrame;
		internal bool done;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public class AsyncOperation : YieldInstruction
	{
		internal int level;
		internal bool additive;
		internal int queuedFrame;
		private bool allow = true;

		public bool isDone { get; internal set; }

		public bool allowSceneActivation
		{
			get { return allow; }
			set { allow = value; }
		}
	}
}
