// Stand-in for the Unity engine, not Unity itself: the plain types that the game's scripts call, and a
// player loop (PlayerLoop) that a host drives to build a scene and run it frame by frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero => new Vector3(0, 0);
		public static Vector3 up => new Vector3(0, 1);
		public static Vector3 right => new Vector3(1, 0);
		public float magnitude => MathF.Sqrt(Dot(this, this));
		public Vector3 normalized => magnitude > 0 ? this / magnitude : zero;
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator *(Vector3 a, float f) => new Vector3(a.x * f, a.y * f, a.z * f);
		public static Vector3 operator /(Vector3 a, float f) => new Vector3(a.x / f, a.y / f, a.z / f);
		public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
		public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
		public static float Angle(Vector3 a, Vector3 b)
		{
			float m = a.magnitude * b.magnitude;
			return m == 0 ? 0 : MathF.Acos(Math.Clamp(Dot(a, b) / m, -1, 1)) * 180 / MathF.PI;
		}
		/// <summary>
		/// Prints only x and y, to two decimals; Unity's Vector3 text includes z.
		/// </summary>
		public override string ToString() => FormattableString.Invariant($"({x:0.00}, {y:0.00})");
	}

	public struct Vector2
	{
		public float x, y;
	}

	public struct Quaternion
	{
		public Vector3 eulerAngles;
		public static Quaternion Euler(float x, float y, float z) => new Quaternion { eulerAngles = new Vector3(x, y, z) };
	}

	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
	}

	public static class Random
	{
		/// <summary>
		/// Seeded with 0 and reseeded by PlayerLoop.Clear, so runs repeat; Unity's generator starts
		/// from a varying seed.
		/// </summary>
		internal static System.Random rng = new System.Random(0);
		public static int Range(int min, int max) => rng.Next(min, max);
		public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
	}

	public static class Mathf
	{
		public static float Sqrt(float f) => MathF.Sqrt(f);
	}

	public static class Time
	{
		/// <summary>
		/// Fixed at 1/60 s; in Unity it is the measured length of the last frame.
		/// </summary>
		public static float deltaTime => 1f / 60;
		public static float time { get; internal set; }
	}

	public class WaitForSeconds
	{
		public float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	/// <summary>A destroyed object compares equal to null, as in Unity.</summary>
	public class Object
	{
		public string name;
		internal bool destroyed;

		static bool Dead(Object o) => o is null || o.destroyed;
		public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => base.Equals(o);
		public override int GetHashCode() => base.GetHashCode();
		internal Object Clone() => (Object)MemberwiseClone();

		/// <summary>Copies the whole GameObject of original and gives back the matching copy, awake.</summary>
		public static Object Instantiate(Object original)
		{
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			GameObject copy = source.Copy(null);
			// The copy is always active, whereas Unity's copy keeps the original's active state.
			copy.active = true;
			foreach (MonoBehaviour m in copy.transform.GetComponentsInChildren<MonoBehaviour>()) PlayerLoop.Wake(m);
			return original is GameObject ? copy : copy.components[source.components.IndexOf((Component)original)];
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object copy = Instantiate(original);
			Transform t = (copy as GameObject ?? ((Component)copy).gameObject).transform;
			t.position = position;
			t.rotation = rotation;
			return copy;
		}

		public static T[] FindObjectsOfType<T>() where T : Component =>
			PlayerLoop.objects.Where(g => g.active).SelectMany(g => g.components).OfType<T>().ToArray();

		/// <summary>Takes effect at the end of the frame.</summary>
		public static void Destroy(Object o) => PlayerLoop.doomed.Add(o);
	}

	public class GameObject : Object
	{
		public Transform transform;
		public int layer;
		public string tag = "Untagged";
		internal bool active = true;
		internal List<Component> components = new List<Component>();

		public GameObject(string name)
		{
			this.name = name;
			transform = AddComponent<Transform>();
			PlayerLoop.objects.Add(this);
		}

		public bool activeSelf => active;
		public void SetActive(bool value) => active = value;

		public T AddComponent<T>() where T : Component
		{
			T c = (T)Activator.CreateInstance(typeof(T), true);
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();
		/// <summary>
		/// Finds inactive objects too; Unity's FindWithTag returns only active ones.
		/// </summary>
		public static GameObject FindWithTag(string tag) => PlayerLoop.objects.FirstOrDefault(g => g.tag == tag);

		public void SendMessage(string method)
		{
			// A method that no behaviour has is ignored, whereas Unity's default SendMessage logs
			// an error when there is no receiver.
			foreach (MonoBehaviour m in components.OfType<MonoBehaviour>().ToList()) PlayerLoop.Call(m, method);
		}

		internal GameObject Copy(Transform parent)
		{
			GameObject g = (GameObject)Clone();
			g.components = components.Select(c => (Component)c.Clone()).ToList();
			g.components.ForEach(c => { c.gameObject = g; c.awoken = c.started = false; });
			g.transform = (Transform)g.components[0];
			g.transform.children = new List<Transform>();
			g.transform.parentT = parent;
			if (parent is null) g.transform.localPosition = transform.position;
			else parent.children.Add(g.transform);
			PlayerLoop.objects.Add(g);
			foreach (Transform child in transform.children) child.gameObject.Copy(g.transform);
			return g;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		internal bool awoken, started;
		public Transform transform => gameObject.transform;
		public Renderer renderer => GetComponent<Renderer>();
		public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
		public T[] GetComponentsInChildren<T>() where T : Component =>
			gameObject.components.OfType<T>().Concat(transform.children.SelectMany(c => c.GetComponentsInChildren<T>())).ToArray();
	}

	/// <summary>Translation only: children follow their parent's position.</summary>
	public class Transform : Component
	{
		public Vector3 localPosition;
		public Quaternion rotation;
		internal Transform parentT;
		internal List<Transform> children = new List<Transform>();

		public Vector3 position
		{
			// Rotation and scale are not applied, unlike in Unity.
			get => parentT is null ? localPosition : parentT.position + localPosition;
			set => localPosition = parentT is null ? value : value - parentT.position;
		}

		public Transform parent { get => parentT; set => SetParent(value); }

		public void SetParent(Transform p)
		{
			Vector3 world = position;
			parentT?.children.Remove(this);
			parentT = p;
			p?.children.Add(this);
			position = world;
		}
	}

	public class MonoBehaviour : Component
	{
		public void Invoke(string method, float time) => PlayerLoop.invokes.Add((this, method, Time.time + time));
		/// <summary>Runs to the first yield at once.</summary>
		public void StartCoroutine(IEnumerator routine) => PlayerLoop.Step(this, routine);
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public string sortingLayerName = "Default";
		public int sortingOrder;
	}

	public class ParticleSystem : Component { }

	/// <summary>Screen units are world units around the camera.</summary>
	public class Camera : Component
	{
		/// <summary>
		/// The aspect is fixed here, not taken from the screen as in Unity.
		/// </summary>
		public float orthographicSize = 5, aspect = 0.5625f;
		public static Camera main => GameObject.FindWithTag("MainCamera")?.GetComponent<Camera>();
		/// <summary>
		/// Adds the camera position, whereas Unity maps pixel coordinates through the camera's
		/// projection.
		/// </summary>
		public Vector3 ScreenToWorldPoint(Vector3 p) => transform.position + p;
	}

	/// <summary>No animation assets: a trigger with a clip (length, event) holds that state for the length,
	/// then sends the event to its GameObject and returns to Idle. Triggers and bools set are kept.</summary>
	public class Animator : MonoBehaviour
	{
		public Dictionary<string, (float length, string onEnd)> clips = new Dictionary<string, (float, string)>();
		public List<string> triggers = new List<string>();
		public Dictionary<string, bool> bools = new Dictionary<string, bool>();
		string state = "Idle";
		float left;

		public void SetTrigger(string name)
		{
			triggers.Add(name);
			if (clips.TryGetValue(name, out var clip)) { state = name; left = clip.length; }
		}

		public void SetBool(string name, bool value) => bools[name] = value;
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) => new AnimatorStateInfo { name = state };

		void Update()
		{
			if (state == "Idle" || (left -= Time.deltaTime) > 1e-4f) return;
			string onEnd = clips[state].onEnd;
			state = "Idle";
			gameObject.SendMessage(onEnd);
		}
	}

	public struct AnimatorStateInfo
	{
		internal string name;
		public bool IsName(string name) => this.name == name;
	}

	public static class LayerMask
	{
		static Dictionary<string, int> layers = new Dictionary<string, int>();
		/// <summary>
		/// Undefined names get new numbers from 8 upward; Unity returns -1 for them.
		/// </summary>
		public static int NameToLayer(string name) => layers.TryGetValue(name, out int l) ? l : layers[name] = 8 + layers.Count;
	}

	/// <summary>The host sets the pointer and the button between frames.</summary>
	public static class Input
	{
		public static Vector3 mousePosition;
		public static bool mouseHeld;
		static bool down, wasHeld;
		/// <summary>
		/// The button argument is ignored, so every button reads as the one mouse button.
		/// </summary>
		public static bool GetMouseButton(int button) => mouseHeld;
		public static bool GetMouseButtonDown(int button) => down;
		internal static void NextFrame() { down = mouseHeld && !wasHeld; wasHeld = mouseHeld; }
	}

	/// <summary>The stand-in's own API for a host: one frame, n seconds of frames, a clear scene.</summary>
	public static class PlayerLoop
	{
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<(MonoBehaviour m, string method, float due)> invokes = new List<(MonoBehaviour, string, float)>();
		static List<(MonoBehaviour m, IEnumerator routine, float due)> routines = new List<(MonoBehaviour, IEnumerator, float)>();
		internal static List<Object> doomed = new List<Object>();

		/// <summary>Awake (all first), Start, Update, due Invokes and coroutines, then Destroy.</summary>
		public static void Frame()
		{
			Input.NextFrame();
			List<MonoBehaviour> live = Object.FindObjectsOfType<MonoBehaviour>().ToList();
			live.ForEach(Wake);
			foreach (MonoBehaviour m in live) if (!m.started) { m.started = true; Call(m, "Start"); }
			foreach (MonoBehaviour m in live) Call(m, "Update");
			Time.time += Time.deltaTime;
			var calls = invokes;
			invokes = new List<(MonoBehaviour, string, float)>();
			foreach (var c in calls) if (!Due(c.due)) invokes.Add(c); else if (!c.m.destroyed) Call(c.m, c.method);
			var running = routines;
			routines = new List<(MonoBehaviour, IEnumerator, float)>();
			foreach (var r in running) if (!Due(r.due)) routines.Add(r); else if (!r.m.destroyed) Step(r.m, r.routine);
			for (int i = 0; i < doomed.Count; i++) Kill(doomed[i]);
			doomed.Clear();
		}

		public static void Run(float seconds)
		{
			for (int n = (int)MathF.Round(seconds / Time.deltaTime); n > 0; n--) Frame();
		}

		public static void Clear()
		{
			objects.Clear(); invokes.Clear(); routines.Clear(); doomed.Clear();
			Time.time = 0;
			Random.rng = new System.Random(0);
			Input.mouseHeld = false;
			Input.NextFrame();
		}

		static bool Due(float due) => Time.time + 1e-4f >= due;

		internal static void Step(MonoBehaviour m, IEnumerator routine)
		{
			if (routine.MoveNext()) routines.Add((m, routine, routine.Current is WaitForSeconds w ? Time.time + w.seconds : 0));
		}

		internal static void Wake(MonoBehaviour m)
		{
			if (!m.awoken) { m.awoken = true; Call(m, "Awake"); }
		}

		/// <summary>Finds the method, private ones too, on the type or its base classes.</summary>
		internal static void Call(object o, string method)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = o.GetType(); t != null; t = t.BaseType)
			{
				MethodInfo info = t.GetMethod(method, flags, Type.EmptyTypes);
				if (info != null) { info.Invoke(o, BindingFlags.DoNotWrapExceptions, null, null, null); return; }
			}
		}

		static void Kill(Object o)
		{
			if (o.destroyed) return;
			o.destroyed = true;
			if (o is Component c) { c.gameObject.components.Remove(c); return; }
			GameObject g = (GameObject)o;
			objects.Remove(g);
			g.components.ForEach(k => k.destroyed = true);
			g.transform.parentT?.children.Remove(g.transform);
			foreach (Transform child in g.transform.children.ToList()) Kill(child.gameObject);
		}
	}
}

namespace UnityEngine.EventSystems
{
	/// <summary>The pointer is over UI only when the host says so.</summary>
	public class EventSystem : Component
	{
		public static EventSystem current;
		public bool pointerOverUI;
		EventSystem() { current = this; }
		public bool IsPointerOverGameObject() => pointerOverUI;
	}
}

namespace UnityEngine.UI
{
	public class Text : Component
	{
		public string text;
	}
}
