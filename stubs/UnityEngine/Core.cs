// Stand-in for the Unity engine: objects, game objects, components, transforms and coroutine types.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		/// <summary>
		/// Only the single-type form exists; Unity's attribute also takes two or three types, kept
		/// in m_Type1 and m_Type2.
		/// </summary>
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	public class Object
	{
		internal bool destroyed;

		public virtual string name { get; set; }

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = (object)a == null || a.destroyed;
			bool bNull = (object)b == null || b.destroyed;
			if (aNull || bNull)
				return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return o != null; }

		public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }

		public override int GetHashCode() { return base.GetHashCode(); }

		/// <summary>
		/// Returns the name alone; Unity's ToString also appends the type in parentheses.
		/// </summary>
		public override string ToString() { return name; }

		/// <summary>
		/// Copies a GameObject with its children and components; fields pointing into the copied
		/// hierarchy point into the copy. An active copy gets Awake and OnEnable at once.
		/// </summary>
		public static T Instantiate<T>(T original) where T : Object
		{
			// Only a GameObject or a Component can be copied here, and any other Object fails the
			// cast; Unity also instantiates assets such as ScriptableObjects.
			GameObject source = original is Component c ? c.gameObject : (GameObject)(Object)original;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy;
			Engine.suppressMessages++;
			try
			{
				copy = Engine.CloneTree(source, null, map);
				copy.name = source.name + "(Clone)";
				foreach (Object o in map.Values)
					if (o is Component component)
						Engine.RemapFields(component, map);
			}
			finally
			{
				Engine.suppressMessages--;
			}
			Engine.Activated(copy, null);
			return (T)map[original];
		}

		public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
		{
			GameObject copy = Instantiate(original);
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			return copy;
		}

		/// <summary>
		/// Destroys at the end of the frame, or t seconds (scaled) later.
		/// </summary>
		public static void Destroy(Object obj, float t = 0f)
		{
			if ((object)obj != null)
				Engine.pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		public static void DestroyObject(Object obj, float t = 0f)
		{
			Destroy(obj, t);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target is Component c ? c.gameObject : target as GameObject;
			go.transform.root.gameObject.persistent = true;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return FindObjectsOfType<T>().FirstOrDefault();
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> found = new List<T>();
			foreach (GameObject go in Engine.objects.ToArray())
			{
				if (!go.inScene || !go.activeInHierarchy)
					continue;
				if (go is T self)
					found.Add(self);
				foreach (Component c in go.components)
					if (c is T t && !c.destroyed)
						found.Add(t);
			}
			return found.ToArray();
		}
	}

	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool activeSelfField = true;
		internal bool prefab;
		internal bool persistent;

		/// <summary>
		/// Any string is accepted here; Unity throws when a tag is set that is not defined in the
		/// project.
		/// </summary>
		public string tag = "Untagged";

		public Transform transform { get; private set; }

		public GameObject() : this("New Game Object") { }

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
			transform.gameObject = this;
			this.components.Add(transform);
			Engine.objects.Add(this);
			foreach (Type type in components)
				if (!typeof(Transform).IsAssignableFrom(type))
					AddComponent(type);
		}

		internal bool inScene { get { return !destroyed && !transform.root.gameObject.prefab; } }

		public bool activeSelf { get { return activeSelfField; } }

		public bool activeInHierarchy
		{
			get { return activeSelfField && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public GameObject gameObject { get { return this; } }

		public void SetActive(bool value)
		{
			if (activeSelfField == value)
				return;
			List<GameObject> tree = transform.Tree();
			bool[] before = tree.Select(g => g.activeInHierarchy).ToArray();
			activeSelfField = value;
			if (value)
				Engine.Activated(this, before);
			else
				Engine.Deactivated(tree, before);
		}

		public bool CompareTag(string tag) { return this.tag == tag; }

		public T GetComponent<T>()
		{
			foreach (Component c in components)
				if (c is T t && !c.destroyed)
					return t;
			return default(T);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> found = new List<T>();
			foreach (GameObject go in transform.Tree())
				if (includeInactive || go.activeInHierarchy)
					foreach (Component c in go.components)
						if (c is T t && !c.destroyed)
							found.Add(t);
			return found.ToArray();
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (!components.Any(c => require.m_Type0.IsInstanceOfType(c) && !c.destroyed))
					AddComponent(require.m_Type0);
			Component component = (Component)Activator.CreateInstance(type);
			component.gameObject = this;
			components.Add(component);
			if (component is MonoBehaviour mb && Engine.IsLive(this) && activeInHierarchy)
				Engine.Wake(mb);
			return component;
		}

		/// <summary>
		/// The active scene object of that name, or null.
		/// </summary>
		public static GameObject Find(string name)
		{
			// Matches the name exactly; Unity also accepts a slash-separated path through the
			// hierarchy.
			return Engine.objects.FirstOrDefault(g => g.name == name && g.inScene && g.activeInHierarchy);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

		public bool CompareTag(string tag) { return gameObject.CompareTag(tag); }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
	}

	public class Behaviour : Component
	{
		internal bool enabledField = true;

		public bool enabled
		{
			get { return enabledField; }
			set
			{
				if (enabledField == value)
					return;
				enabledField = value;
				if (this is MonoBehaviour mb && mb.awoken && Engine.IsLive(gameObject) && gameObject.activeInHierarchy)
					Engine.Send(mb, value ? "OnEnable" : "OnDisable");
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine coroutine = new Coroutine(this, routine);
			Engine.coroutines.Add(coroutine);
			Engine.Advance(coroutine);
			return coroutine;
		}

		/// <summary>
		/// Stops only the coroutine running that same enumerator.
		/// </summary>
		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine c in Engine.coroutines)
				if (c.owner == this && c.routine == routine)
					c.done = true;
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null && routine.owner == this)
				routine.done = true;
		}

		public void StopAllCoroutines()
		{
			Engine.StopCoroutines(this);
		}
	}

	public class Transform : Component
	{
		internal Transform parentField;
		internal List<Transform> children = new List<Transform>();

		public Vector3 localPosition = Vector3.zero;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent { get { return parentField; } set { SetParent(value); } }
		public Transform root { get { return parentField == null ? this : parentField.root; } }

		public void SetParent(Transform newParent, bool worldPositionStays = true)
		{
			// Only position and rotation are carried over; Unity, with worldPositionStays, also
			// adjusts localScale to keep the world scale.
			Vector3 worldPosition = position;
			Quaternion worldRotation = rotation;
			if (parentField != null)
				parentField.children.Remove(this);
			parentField = newParent;
			if (newParent != null)
				newParent.children.Add(this);
			if (worldPositionStays)
			{
				position = worldPosition;
				rotation = worldRotation;
			}
		}

		public Vector3 lossyScale
		{
			get
			{
				Vector3 p = parentField == null ? Vector3.one : parentField.lossyScale;
				return new Vector3(p.x * localScale.x, p.y * localScale.y, p.z * localScale.z);
			}
		}

		public Quaternion rotation
		{
			get { return parentField == null ? localRotation : parentField.rotation * localRotation; }
			set { localRotation = parentField == null ? value : Inverse(parentField.rotation) * value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

		public Vector3 position
		{
			get
			{
				if (parentField == null)
					return localPosition;
				Vector3 s = parentField.lossyScale;
				Vector3 scaled = new Vector3(localPosition.x * s.x, localPosition.y * s.y, localPosition.z * s.z);
				return parentField.position + parentField.rotation * scaled;
			}
			set
			{
				if (parentField == null)
				{
					localPosition = value;
					return;
				}
				Vector3 s = parentField.lossyScale;
				Vector3 local = Inverse(parentField.rotation) * (value - parentField.position);
				localPosition = new Vector3(local.x / s.x, local.y / s.y, local.z / s.z);
			}
		}

		public void Rotate(Vector3 eulers)
		{
			localRotation = localRotation * Quaternion.Euler(eulers);
		}

		public void Translate(float x, float y, float z)
		{
			position = position + rotation * new Vector3(x, y, z);
		}

		internal List<GameObject> Tree()
		{
			List<GameObject> tree = new List<GameObject> { gameObject };
			foreach (Transform child in children.ToArray())
				tree.AddRange(child.Tree());
			return tree;
		}

		static Quaternion Inverse(Quaternion q)
		{
			return new Quaternion(-q.x, -q.y, -q.z, q.w);
		}
	}

	public class RectTransform : Transform
	{
		public enum Axis { Horizontal, Vertical }

		public Vector2 sizeDelta = new Vector2(100, 100);

		/// <summary>
		/// Centred on the pivot, as with a (0.5, 0.5) pivot.
		/// </summary>
		public Rect rect { get { return new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); } }

		/// <summary>
		/// Writes the size straight into sizeDelta; Unity subtracts the space the anchors already
		/// span, so the two agree only when both anchors coincide.
		/// </summary>
		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			if (axis == Axis.Horizontal)
				sizeDelta.x = size;
			else
				sizeDelta.y = size;
		}
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class WaitForSecondsRealtime : YieldInstruction
	{
		public float waitTime;
		public WaitForSecondsRealtime(float time) { waitTime = time; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}

	public class AsyncOperation : YieldInstruction
	{
		volatile bool done;
		public bool isDone { get { return done; } internal set { done = value; } }
		public float progress { get; internal set; }
	}

	/// <summary>
	/// A running coroutine: what it waits on and when it may go on.
	/// </summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal object waitingOn;
		internal double resumeAt;
		internal int steppedFrame = -1;
		internal bool done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			this.routine = routine;
		}
	}
}
