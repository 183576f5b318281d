// Stand-in for Unity's UnityEngine (Unity cannot be had here): objects, game objects,
// components, transforms and behaviours, with Unity's rules that the scripts rely on.
// Written from what the game and the example call; not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		private string objectName;
		internal bool destroyed;

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value; }
		}

		internal static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o.destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = IsNull(a), bNull = IsNull(b);
			if (aNull || bNull)
			{
				return aNull && bNull;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return !IsNull(o);
		}

		public override bool Equals(object other)
		{
			return (other == null || other is Object) && this == (other as Object);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override string ToString()
		{
			// Returns only the name. Unity's Object.ToString also appends the type in brackets
			// after it.
			return name;
		}

		public static Object Instantiate(Object original)
		{
			return Host.Instantiate(original);
		}

		public static void Destroy(Object obj)
		{
			Host.Destroy(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			// Marks the root of any object as persistent. Unity honours DontDestroyOnLoad only on
			// root objects and warns for the rest.
			GameObject go = target is Component ? ((Component)target).gameObject : target as GameObject;
			if (go != null)
			{
				go.transform.root.gameObject.persistent = true;
			}
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			foreach (GameObject go in Host.world.ToArray())
			{
				if (go.activeInHierarchy)
				{
					foreach (Component c in go.components)
					{
						if (c is T)
						{
							return c as T;
						}
					}
				}
			}
			return null;
		}
	}

	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool activeSelfValue = true;
		internal bool persistent;
		internal bool isAsset;
		private Transform transformValue;
		public string tag = "Untagged";
		public int layer;

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			transformValue = Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
			transformValue.go = this;
			this.components.Add(transformValue);
			Host.world.Add(this);
			foreach (Type t in components)
			{
				if (!typeof(Transform).IsAssignableFrom(t))
				{
					AddComponent(t);
				}
			}
		}

		public Transform transform
		{
			get { return transformValue; }
		}

		public bool activeInHierarchy
		{
			get { return activeSelfValue && (transformValue.parent == null || transformValue.parent.gameObject.activeInHierarchy); }
		}

		public Camera camera
		{
			get { return GetComponent<Camera>(); }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public static GameObject Find(string name)
		{
			// Only whole names are compared. Unity's Find also accepts a slash-separated path
			// through the hierarchy.
			foreach (GameObject go in Host.world)
			{
				if (go.name == name && go.activeInHierarchy)
				{
					return go;
				}
			}
			return null;
		}

		public void SetActive(bool value)
		{
			// Unlike Unity, no OnEnable or OnDisable is sent here. Activating only sends Awake to
			// behaviours that have not yet been awoken.
			activeSelfValue = value;
			if (value)
			{
				Host.AwakeHierarchy(this);
			}
		}

		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			Host.ComponentAdded(c);
			return c;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
			{
				if (type.IsInstanceOfType(c) && !c.destroyed)
				{
					return c;
				}
			}
			return null;
		}

		public T GetComponent<T>() where T : class
		{
			return GetComponent(typeof(T)) as T;
		}

		public T[] GetComponentsInChildren<T>() where T : class
		{
			List<T> found = new List<T>();
			Collect(found, this);
			return found.ToArray();
		}

		private static void Collect<T>(List<T> found, GameObject go) where T : class
		{
			if (!go.activeInHierarchy)
			{
				return;
			}
			foreach (Component c in go.components)
			{
				if (c is T && !c.destroyed)
				{
					found.Add(c as T);
				}
			}
			foreach (Transform child in go.transform.children)
			{
				Collect(found, child.gameObject);
			}
		}

		public void SendMessage(string methodName)
		{
			Host.SendMessage(this, methodName, null);
		}
	}

	public class Component : Object
	{
		internal GameObject go;

		public GameObject gameObject
		{
			get { return go; }
		}

		public Transform transform
		{
			get { return go.transform; }
		}

		public override string name
		{
			get { return go.name; }
			set { go.name = value; }
		}

		public T GetComponent<T>() where T : class
		{
			return go.GetComponent<T>();
		}

		public T[] GetComponentsInChildren<T>() where T : class
		{
			return go.GetComponentsInChildren<T>();
		}

		public void SendMessage(string methodName)
		{
			go.SendMessage(methodName);
		}
	}

	public class Transform : Component
	{
		private Vector3 localPositionValue;
		private Quaternion localRotationValue = Quaternion.identity;
		private Vector3 localScaleValue = Vector3.one;
		private Transform parentValue;
		internal List<Transform> children = new List<Transform>();

		public Transform parent
		{
			get { return parentValue; }
			set
			{
				// World position and rotation survive reparenting, as in Unity. localScale is left
				// unchanged, though, whereas Unity adjusts it to keep the world scale.
				Vector3 worldPosition = position;
				Quaternion worldRotation = rotation;
				if (parentValue != null)
				{
					parentValue.children.Remove(this);
				}
				parentValue = value;
				if (value != null)
				{
					value.children.Add(this);
				}
				position = worldPosition;
				rotation = worldRotation;
			}
		}

		public Transform root
		{
			get { return parentValue == null ? this : parentValue.root; }
		}

		public Vector3 localPosition
		{
			get { return localPositionValue; }
			set { localPositionValue = value; }
		}

		public Quaternion localRotation
		{
			get { return localRotationValue; }
			set { localRotationValue = value; }
		}

		public Vector3 localScale
		{
			get { return localScaleValue; }
			set { localScaleValue = value; }
		}

		public Vector3 position
		{
			get { return parentValue == null ? localPositionValue : parentValue.TransformPoint(localPositionValue); }
			set { localPositionValue = parentValue == null ? value : parentValue.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parentValue == null ? localRotationValue : parentValue.rotation * localRotationValue; }
			set { localRotationValue = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value; }
		}

		public Vector3 lossyScale
		{
			get { return parentValue == null ? localScaleValue : Vector3.Scale(parentValue.lossyScale, localScaleValue); }
		}

		public Vector3 TransformPoint(Vector3 point)
		{
			return position + rotation * Vector3.Scale(lossyScale, point);
		}

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			Vector3 local = Quaternion.Inverse(rotation) * (point - position);
			Vector3 scale = lossyScale;
			return new Vector3(local.x / scale.x, local.y / scale.y, local.z / scale.z);
		}

		public void Rotate(Vector3 axis, float angle)
		{
			localRotationValue = localRotationValue * Quaternion.AngleAxis(angle, axis);
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;

		public bool isActiveAndEnabled
		{
			get { return enabled && !destroyed && gameObject.activeInHierarchy; }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Host.StartCoroutine(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			IEnumerator routine = (IEnumerator)Host.FindMethod(GetType(), methodName).Invoke(this, null);
			return Host.StartCoroutine(this, routine, methodName);
		}

		public void StopCoroutine(IEnumerator routine)
		{
			Host.StopCoroutines(this, routine);
		}

		public void StopCoroutine(Coroutine routine)
		{
			Host.StopCoroutines(this, routine);
		}

		public void StopCoroutine(string methodName)
		{
			Host.StopCoroutines(this, methodName);
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public sealed class HideInInspector : Attribute
	{
	}
}
