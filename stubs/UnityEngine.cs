// Stand-in for the Unity engine's core (not Unity's code): one scene of GameObjects, components,
// the messages they get each frame and the transform hierarchy. Host holds the player's own calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		internal bool destroyed;

		// A destroyed object equals null, as in Unity.
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => ReferenceEquals(this, o);
		public override int GetHashCode() => base.GetHashCode();

		public static GameObject Instantiate(GameObject original, Transform parent)
		{
			GameObject copy = original.Clone(parent);
			if (copy.activeInHierarchy) copy.Propagate(true);
			return copy;
		}

		/// <summary>
		/// Only a GameObject can be passed; a component throws InvalidCastException, where Unity's
		/// DestroyImmediate removes just that component.
		/// </summary>
		public static void DestroyImmediate(Object o) => ((GameObject)o).Destroy();

		// Components on active objects only.
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
		}
	}

	public class GameObject : Object
	{
		internal static List<GameObject> all = new List<GameObject>();
		internal List<Component> components = new List<Component>();
		public Transform transform;
		bool active = true;

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			all.Add(this);
			transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
			Attach(transform);
			foreach (Type type in components.Where(t => !typeof(Transform).IsAssignableFrom(t))) AddComponent(type);
		}

		public bool activeSelf => active;
		public bool activeInHierarchy => active && (transform.parentTransform == null || transform.parentTransform.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			bool was = activeInHierarchy;
			active = value;
			if (was != activeInHierarchy) Propagate(value);
		}

		// Awake and OnEnable, or OnDisable, for this object and its active children.
		internal void Propagate(bool on)
		{
			foreach (MonoBehaviour m in components.OfType<MonoBehaviour>().ToArray()) Switch(m, on);
			foreach (Transform child in transform.children.ToArray())
			{
				if (child.gameObject.active) child.gameObject.Propagate(on);
			}
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type type)
		{
			Component c = Attach((Component)Activator.CreateInstance(type));
			if (activeInHierarchy && c is MonoBehaviour m) Switch(m, true);
			return c;
		}

		static void Switch(MonoBehaviour m, bool on)
		{
			if (on && !m.awake)
			{
				m.awake = true;
				m.Send("Awake");
			}
			if (m.enabled) m.Send(on ? "OnEnable" : "OnDisable");
		}

		Component Attach(Component c)
		{
			c.gameObject = this;
			// The component copies the name now, so renaming the object later leaves it stale,
			// while in Unity a component's name is always its object's.
			c.name = name;
			components.Add(c);
			return c;
		}

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
		public T[] GetComponents<T>() => components.OfType<T>().ToArray();

		// Active objects only, this one first, then its children in order.
		public T[] GetComponentsInChildren<T>() => Tree().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();

		IEnumerable<GameObject> Tree() => new[] { this }.Concat(transform.children.SelectMany(c => c.gameObject.Tree()));

		internal GameObject Clone(Transform parent)
		{
			GameObject copy = (GameObject)MemberwiseClone();
			all.Add(copy);
			copy.components = new List<Component>();
			// Components are shallow copies, so references to objects inside the copied hierarchy
			// still point at the original's, whereas Unity's Instantiate remaps them to the
			// copies.
			foreach (Component c in components) copy.Attach(c.Copy());
			copy.transform = (Transform)copy.components[0];
			copy.transform.children = new List<Transform>();
			copy.transform.parentTransform = null;
			copy.transform.SetParent(parent, false);
			foreach (Transform child in transform.children) child.gameObject.Clone(copy.transform);
			return copy;
		}

		internal void Destroy()
		{
			if (activeInHierarchy) Propagate(false);
			active = false;
			destroyed = true;
			all.Remove(this);
			foreach (Component c in components) c.destroyed = true;
			foreach (Transform child in transform.children.ToArray()) child.gameObject.Destroy();
			transform.parentTransform?.children.Remove(transform);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		internal bool awake, started;

		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();

		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				T c = t.GetComponent<T>();
				if (c != null) return c;
			}
			return default;
		}

		internal Component Copy()
		{
			Component c = (Component)MemberwiseClone();
			c.awake = c.started = false;
			return c;
		}
	}

	public class Behaviour : Component
	{
		bool on = true;

		public bool enabled
		{
			get => on;
			set
			{
				if (on == value) return;
				on = value;
				if (gameObject.activeInHierarchy && this is MonoBehaviour m) m.Send(value ? "OnEnable" : "OnDisable");
			}
		}

		public bool isActiveAndEnabled => on && gameObject.activeInHierarchy;
	}

	public class MonoBehaviour : Behaviour
	{
		/// <summary>
		/// Returns nothing, where Unity's StartCoroutine returns a Coroutine.
		/// </summary>
		public void StartCoroutine(IEnumerator routine) => Host.Run(this, routine);
		public void StopAllCoroutines() => Host.routines.RemoveAll(r => r.owner == this);

		internal void Send(string message)
		{
			MethodInfo m = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
			m?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
		}
	}

	public class Transform : Component
	{
		internal Transform parentTransform;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent
		{
			get => parentTransform;
			set => SetParent(value);
		}

		// With worldPositionStays the world position and rotation are kept.
		public void SetParent(Transform p, bool worldPositionStays = true)
		{
			Vector3 pos = position;
			Quaternion rot = rotation;
			parentTransform?.children.Remove(this);
			parentTransform = p;
			p?.children.Add(this);
			// Scale is never adjusted, where Unity keeps the world scale as well.
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
			}
		}

		public Vector3 position
		{
			get => parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition);
			set => localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
		}

		public Quaternion rotation
		{
			get => parentTransform == null ? localRotation : parentTransform.rotation * localRotation;
			set => localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
		}

		public Vector3 up => rotation * Vector3.up;
		public Vector3 forward => rotation * Vector3.forward;

		public Vector3 TransformPoint(Vector3 p)
		{
			p = localPosition + localRotation * Vector3.Scale(localScale, p);
			return parentTransform == null ? p : parentTransform.TransformPoint(p);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (parentTransform != null) p = parentTransform.InverseTransformPoint(p);
			p = Quaternion.Inverse(localRotation) * (p - localPosition);
			return new Vector3(p.x / localScale.x, p.y / localScale.y, p.z / localScale.z);
		}

		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
		/// <summary>
		/// A root transform has no parent here, so this throws, where Unity gives its index among
		/// the scene's roots.
		/// </summary>
		public int GetSiblingIndex() => parentTransform.children.IndexOf(this);

		public void SetSiblingIndex(int index)
		{
			parentTransform.children.Remove(this);
			parentTransform.children.Insert(index, this);
		}

		internal Transform FindByName(string n) => gameObject.name == n ? this : children.Select(c => c.FindByName(n)).FirstOrDefault(t => t != null);
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta;
		/// <summary>
		/// x and y are always zero and the size is just sizeDelta, while Unity places the rect
		/// around the pivot and adds the anchors' span.
		/// </summary>
		public Rect rect => new Rect { width = sizeDelta.x, height = sizeDelta.y };
	}

	/// <summary>
	/// The player's own calls, not Unity's: run a frame, set input and the data folder, quit.
	/// </summary>
	public static class Host
	{
		internal static List<(MonoBehaviour owner, IEnumerator routine, int frame)> routines = new List<(MonoBehaviour, IEnumerator, int)>();

		public static void Frame()
		{
			Time.frameCount++;
			Input.down = Input.held.Except(Input.last).ToHashSet();
			Input.buttonUp = Input.lastButton && !Input.button;
			Each(b =>
			{
				if (b.started) return;
				b.started = true;
				b.Send("Start");
			});
			// FixedUpdate runs exactly once per frame, where Unity runs it on its own fixed
			// timestep, zero or more times a frame.
			Each(b => b.Send("FixedUpdate"));
			Each(b => b.Send("Update"));
			Resume(false);
			Each(b => b.Send("LateUpdate"));
			Profiling.Profiler.WriteFrame();
			Resume(true);
			Time.time += Time.deltaTime;
			Input.last = Input.held;
			Input.held = new HashSet<KeyCode>();
			Input.lastButton = Input.button;
		}

		// Holds the keys down during the next frame.
		public static void Press(params KeyCode[] keys) => Input.held = keys.ToHashSet();

		// Moves the pointer; a button state presses or releases the left button.
		public static void Pointer(float x, float y, bool? button = null)
		{
			Input.mousePosition = new Vector3(x, y, 0);
			Input.button = button ?? Input.button;
		}

		public static void SetDataFolder(string path) => Application.persistentDataPath = path;

		// OnApplicationQuit, then the scene is torn down and the clock reset.
		public static void Quit()
		{
			Each(b => b.Send("OnApplicationQuit"));
			foreach (GameObject g in GameObject.all.Where(g => g.transform.parent == null).ToArray()) g.Destroy();
			routines.Clear();
			Profiling.Profiler.enabled = false;
			Time.time = 0;
			Time.frameCount = 0;
		}

		static void Each(Action<MonoBehaviour> message)
		{
			foreach (MonoBehaviour b in Object.FindObjectsOfType<MonoBehaviour>())
			{
				if (b.isActiveAndEnabled) message(b);
			}
		}

		internal static void Run(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine.MoveNext()) routines.Add((owner, routine, Time.frameCount));
		}

		// yield null waits for the next frame, WaitForEndOfFrame for the end of this one.
		static void Resume(bool endOfFrame)
		{
			foreach (var r in routines.ToArray())
			{
				if (!routines.Contains(r) || r.owner == null || (r.routine.Current is WaitForEndOfFrame) != endOfFrame || (!endOfFrame && r.frame == Time.frameCount)) continue;
				routines.Remove(r);
				Run(r.owner, r.routine);
			}
		}
	}
}
