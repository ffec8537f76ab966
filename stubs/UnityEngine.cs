// Stand-in for the Unity engine (UnityEngine and UnityEngine.UI): a plain headless frame loop with the
// members the game's scripts call, and Host, through which a console host loads scenes and plays.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("tests")]

namespace UnityEngine
{
	public class Object
	{
		private static int _count;

		internal readonly int Serial = ++_count;

		public virtual string name { get; set; }

		public static void Destroy(GameObject obj)
		{
			Host.Doomed.Add(obj);
		}

		public static void DontDestroyOnLoad(GameObject obj)
		{
			obj.Kept = true;
		}

		public static GameObject Instantiate(GameObject original)
		{
			var map = new Dictionary<object, object>();
			GameObject copy = original.Clone(null, map);
			object Copied(object o) => o != null && map.ContainsKey(o) ? map[o] : o;
			foreach (KeyValuePair<object, object> pair in map)
			{
				if (pair.Key is GameObject source)
				{
					((GameObject)pair.Value)._active = source._active;
				}
				else if (!(pair.Key is Transform))
				{
					foreach (FieldInfo field in pair.Key.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
					{
						if (field.IsPublic || field.IsDefined(typeof(SerializeField)))
						{
							object value = field.GetValue(pair.Key);
							if (value is IList list && value.GetType().IsGenericType)
							{
								var fresh = (IList)System.Activator.CreateInstance(value.GetType());
								foreach (object item in list)
								{
									fresh.Add(Copied(item));
								}
								value = fresh;
							}
							field.SetValue(pair.Value, Copied(value));
						}
					}
				}
			}
			if (copy.activeInHierarchy)
			{
				Host.WakeAll(copy);
			}
			return copy;
		}
	}

	public class GameObject : Object
	{
		public string tag = "Untagged";

		public Transform transform;

		internal List<Component> _components = new List<Component>();

		internal bool _active = true;

		internal bool Kept;

		internal bool Dead;

		public GameObject(string name)
		{
			this.name = name;
			transform = AddComponent<Transform>();
			Host.Objects.Add(this);
		}

		public GameObject gameObject => this;

		public bool activeSelf => _active;

		public bool activeInHierarchy => _active && !Dead && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			bool was = activeInHierarchy;
			_active = value;
			if (!was && activeInHierarchy)
			{
				Host.WakeAll(this);
			}
			if (!value)
			{
				// Deactivating sends no OnDisable here, unlike Unity; it only drops the coroutines
				// of objects that are now inactive.
				Host.Routines.RemoveAll(r => !r.Owner.gameObject.activeInHierarchy);
			}
		}

		public T GetComponent<T>() where T : Component
		{
			return _components.OfType<T>().FirstOrDefault();
		}

		public T AddComponent<T>() where T : Component, new()
		{
			return (T)Attach(new T());
		}

		internal Component Attach(Component component)
		{
			component.gameObject = this;
			_components.Add(component);
			if (component is MonoBehaviour behaviour)
			{
				Host.Behaviours.Add(behaviour);
				if (activeInHierarchy)
				{
					Host.Wake(behaviour);
				}
			}
			return component;
		}

		internal GameObject Clone(Transform parent, Dictionary<object, object> map)
		{
			var copy = new GameObject(name) { tag = tag, _active = false };
			map[this] = copy;
			map[transform] = copy.transform;
			copy.transform.SetParent(parent);
			copy.transform._local = transform._local;
			copy.transform._angle = transform._angle;
			foreach (Component component in _components.Skip(1))
			{
				map[component] = copy.Attach((Component)System.Activator.CreateInstance(component.GetType()));
			}
			foreach (Transform child in transform._children)
			{
				child.gameObject.Clone(copy.transform, map);
			}
			return copy;
		}

		public static GameObject Find(string name)
		{
			return Host.Objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform => gameObject.transform;

		public string tag
		{
			get { return gameObject.tag; }
			set { gameObject.tag = value; }
		}

		public override string name
		{
			get { return gameObject.name; }
			set { gameObject.name = value; }
		}

		public T GetComponent<T>() where T : Component
		{
			return gameObject.GetComponent<T>();
		}
	}

	public class Transform : Component
	{
		internal Vector3 _local;

		internal float _angle;

		internal List<Transform> _children = new List<Transform>();

		public Transform parent { get; private set; }

		public Vector3 position
		{
			// Only each parent's z turn counts and there is no scale, unlike Unity's full
			// transform.
			get { return parent == null ? _local : parent.position + Turn(_local, parent.eulerAngles.z); }
			set { _local = parent == null ? value : Turn(value - parent.position, -parent.eulerAngles.z); }
		}

		public Vector3 eulerAngles
		{
			get { return new Vector3(0, 0, _angle + (parent == null ? 0 : parent.eulerAngles.z)); }
			set { _angle = value.z - (parent == null ? 0 : parent.eulerAngles.z); }
		}

		public void SetParent(Transform newParent)
		{
			Vector3 world = position;
			Vector3 angles = eulerAngles;
			parent?._children.Remove(this);
			parent = newParent;
			newParent?._children.Add(this);
			position = world;
			eulerAngles = angles;
		}

		public Transform FindChild(string name)
		{
			// Only direct children are matched, by exact name; Unity's FindChild also takes a path
			// such as "a/b".
			return _children.FirstOrDefault(c => c.name == name);
		}

		internal static Vector3 Turn(Vector3 v, float degrees)
		{
			double radians = degrees * System.Math.PI / 180;
			float cos = (float)System.Math.Cos(radians);
			float sin = (float)System.Math.Sin(radians);
			return new Vector3(v.x * cos - v.y * sin, v.x * sin + v.y * cos, v.z);
		}
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// A plain field here: switching it sends neither OnEnable nor OnDisable, as Unity would.
		/// </summary>
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool _awoken;

		internal bool _started;

		public void Invoke(string methodName, float time)
		{
			InvokeRepeating(methodName, time, 0);
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			Host.Timers.Add(new Host.Timer { Owner = this, Method = methodName, Left = time, Repeat = repeatRate });
		}

		public void CancelInvoke(string methodName)
		{
			Host.Timers.RemoveAll(t => t.Owner == this && t.Method == methodName);
		}

		public void StartCoroutine(IEnumerator routine)
		{
			var run = new Host.Routine { Owner = this, It = routine };
			Host.Routines.Add(run);
			// Returns nothing, where Unity returns a Coroutine.
			Host.Advance(run);
		}

		public void SendMessageUpwards(string methodName, object value)
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				// A missing receiver is passed over silently; Unity by default logs an error.
				Host.Send(t.gameObject, methodName, value);
			}
		}
	}

	/// <summary>
	/// Host side, not engine API: the scene loader hook, frames, keys and messages from the host.
	/// One frame is 0.02 s: physics (FixedUpdate, bodies, triggers, WaitForFixedUpdate) while
	/// timeScale is above 0, then Update, coroutines, Invoke timers, destroys and a pending LoadLevel.
	/// </summary>
	public static class Host
	{
		public static System.Action<string> Loader;

		public static string Scene;

		public static bool Quit;

		internal static string NextLevel;

		internal static List<GameObject> Objects = new List<GameObject>();

		internal static List<GameObject> Doomed = new List<GameObject>();

		internal static List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();

		internal static List<Timer> Timers = new List<Timer>();

		internal static List<Routine> Routines = new List<Routine>();

		private static List<MonoBehaviour> _waiting;

		private static HashSet<(BoxCollider2D, BoxCollider2D)> _pairs = new HashSet<(BoxCollider2D, BoxCollider2D)>();

		private static Dictionary<(System.Type, string), MethodInfo> _methods = new Dictionary<(System.Type, string), MethodInfo>();

		internal class Timer
		{
			public MonoBehaviour Owner;
			public string Method;
			public float Left;
			public float Repeat;
		}

		internal class Routine
		{
			public MonoBehaviour Owner;
			public IEnumerator It;
		}

		public static void Press(KeyCode key)
		{
			Input.Held.Add(key);
			Input.Down.Add(key);
		}

		public static void Release(KeyCode key)
		{
			Input.Held.Remove(key);
		}

		public static void Step(float seconds)
		{
			for (int i = 0; i < System.Math.Max(1, System.Math.Round(seconds / 0.02f)); i++)
			{
				Frame();
			}
		}

		public static void Send(GameObject target, string methodName, object value)
		{
			foreach (MonoBehaviour behaviour in target._components.OfType<MonoBehaviour>().ToArray())
			{
				Call(behaviour, methodName, value);
			}
		}

		private static void Frame()
		{
			if (Time.timeScale > 0)
			{
				Each("FixedUpdate");
				foreach (Rigidbody2D body in Live<Rigidbody2D>())
				{
					// Bodies only move by their velocity: there is no gravity and nothing stops
					// them, unlike Unity's default Rigidbody2D.
					body.transform.position += (Vector3)(body.velocity * 0.02f);
				}
				Triggers();
				foreach (Routine run in Routines.Where(r => r.It.Current is WaitForFixedUpdate).ToArray())
				{
					Resume(run);
				}
			}
			Each("Update");
			foreach (Routine run in Routines.Where(r => !(r.It.Current is WaitForFixedUpdate)).ToArray())
			{
				if (!(run.It.Current is WaitForSeconds wait) || (wait.Left -= Time.deltaTime) < 1e-4f)
				{
					Resume(run);
				}
			}
			foreach (Timer timer in Timers.ToArray())
			{
				if (Timers.Contains(timer) && (timer.Left -= Time.deltaTime) < 1e-4f)
				{
					if (timer.Repeat > 0)
					{
						timer.Left += timer.Repeat;
					}
					else
					{
						Timers.Remove(timer);
					}
					Call(timer.Owner, timer.Method, null);
				}
			}
			Destroy(Doomed.ToArray());
			Doomed.Clear();
			Input.Down.Clear();
			if (NextLevel != null)
			{
				Scene = NextLevel;
				NextLevel = null;
				Destroy(Objects.Where(o => o.transform.parent == null && !o.Kept).ToArray());
				_waiting = new List<MonoBehaviour>();
				Loader(Scene);
				List<MonoBehaviour> waiting = _waiting;
				_waiting = null;
				foreach (MonoBehaviour behaviour in waiting.Distinct().Where(b => b.gameObject.activeInHierarchy))
				{
					Wake(behaviour);
				}
			}
		}

		private static void Each(string message)
		{
			foreach (MonoBehaviour behaviour in Behaviours.ToArray())
			{
				if (behaviour.enabled && behaviour.gameObject.activeInHierarchy && !behaviour._started)
				{
					behaviour._started = true;
					Call(behaviour, "Start", null);
				}
			}
			foreach (MonoBehaviour behaviour in Behaviours.ToArray())
			{
				if (behaviour.enabled && behaviour._started && behaviour.gameObject.activeInHierarchy)
				{
					Call(behaviour, message, null);
				}
			}
		}

		private static IEnumerable<T> Live<T>() where T : Component
		{
			return Objects.Where(o => o.activeInHierarchy).SelectMany(o => o._components.OfType<T>()).ToArray();
		}

		/// <summary>
		/// Every overlap of box colliders is sent as a trigger, with no solid collisions and no
		/// OnTriggerStay2D, unlike Unity.
		/// </summary>
		private static void Triggers()
		{
			var boxes = Live<BoxCollider2D>().Where(b => b.enabled).Select(b => (box: b, body: Body(b.transform), rect: Rect(b))).ToArray();
			var now = new HashSet<(BoxCollider2D, BoxCollider2D)>();
			foreach (var a in boxes.Where(b => b.body != null))
			{
				foreach (var b in boxes)
				{
					if (a.body != b.body && (b.body == null || a.box.Serial < b.box.Serial)
						&& Mathf.Abs(a.rect.x - b.rect.x) * 2 < a.rect.z + b.rect.z - 1e-3f
						&& Mathf.Abs(a.rect.y - b.rect.y) * 2 < a.rect.w + b.rect.w - 1e-3f)
					{
						now.Add(a.box.Serial < b.box.Serial ? (a.box, b.box) : (b.box, a.box));
					}
				}
			}
			foreach ((BoxCollider2D a, BoxCollider2D b) in _pairs.Except(now).ToArray())
			{
				if (Usable(a) && Usable(b))
				{
					Send(a.gameObject, "OnTriggerExit2D", b);
					Send(b.gameObject, "OnTriggerExit2D", a);
				}
			}
			foreach ((BoxCollider2D a, BoxCollider2D b) in now.Except(_pairs).ToArray())
			{
				if (Usable(a) && Usable(b))
				{
					Send(a.gameObject, "OnTriggerEnter2D", b);
					Send(b.gameObject, "OnTriggerEnter2D", a);
				}
				else
				{
					now.Remove((a, b));
				}
			}
			_pairs = now;
		}

		private static bool Usable(BoxCollider2D box)
		{
			return box.enabled && box.gameObject.activeInHierarchy;
		}

		private static Rigidbody2D Body(Transform t)
		{
			return t == null ? null : t.GetComponent<Rigidbody2D>() ?? Body(t.parent);
		}

		/// <summary>
		/// The world box as centre (x, y) and size (z, w): the offset turns with the object, and the
		/// size swaps at quarter turns.
		/// </summary>
		private static (float x, float y, float z, float w) Rect(BoxCollider2D box)
		{
			float angle = box.transform.eulerAngles.z;
			Vector3 centre = box.transform.position + Transform.Turn(box.offset, angle);
			bool swap = ((int)System.Math.Round(angle / 90) & 1) == 1;
			return (centre.x, centre.y, swap ? box.size.y : box.size.x, swap ? box.size.x : box.size.y);
		}

		private static void Destroy(GameObject[] doomed)
		{
			foreach (GameObject obj in doomed)
			{
				obj.transform.SetParent(null);
				foreach (Transform t in obj.Tree())
				{
					t.gameObject.Dead = true;
				}
			}
			Objects.RemoveAll(o => o.Dead);
			Behaviours.RemoveAll(b => b.gameObject.Dead);
			Timers.RemoveAll(t => t.Owner.gameObject.Dead);
			Routines.RemoveAll(r => r.Owner.gameObject.Dead);
		}

		private static IEnumerable<Transform> Tree(this GameObject obj)
		{
			return obj.transform._children.SelectMany(c => c.gameObject.Tree()).Prepend(obj.transform);
		}

		internal static void WakeAll(GameObject obj)
		{
			foreach (Transform t in obj.Tree().Where(t => t.gameObject.activeInHierarchy).ToArray())
			{
				foreach (MonoBehaviour behaviour in t.gameObject._components.OfType<MonoBehaviour>().ToArray())
				{
					Wake(behaviour);
				}
			}
		}

		/// <summary>
		/// Awake (the first time) and OnEnable; while the scene loader runs they wait until it returns.
		/// </summary>
		internal static void Wake(MonoBehaviour behaviour)
		{
			if (_waiting != null)
			{
				_waiting.Add(behaviour);
				return;
			}
			if (!behaviour._awoken)
			{
				behaviour._awoken = true;
				Call(behaviour, "Awake", null);
			}
			if (behaviour.enabled)
			{
				Call(behaviour, "OnEnable", null);
			}
		}

		internal static void Advance(Routine run)
		{
			if (!run.It.MoveNext())
			{
				Routines.Remove(run);
			}
		}

		private static void Resume(Routine run)
		{
			if (run.Owner.gameObject.activeInHierarchy)
			{
				Advance(run);
			}
			else
			{
				Routines.Remove(run);
			}
		}

		/// <summary>
		/// Calls a message by name whatever its access; one that returns IEnumerator runs as a coroutine.
		/// </summary>
		internal static void Call(MonoBehaviour behaviour, string methodName, object value)
		{
			var key = (behaviour.GetType(), methodName);
			if (!_methods.TryGetValue(key, out MethodInfo method))
			{
				for (System.Type type = key.Item1; method == null && type != typeof(MonoBehaviour); type = type.BaseType)
				{
					method = type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly).FirstOrDefault(m => m.Name == methodName);
				}
				_methods[key] = method;
			}
			object[] args = method == null || method.GetParameters().Length == 0 ? null : new[] { value };
			if (method?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, args, null) is IEnumerator routine)
			{
				behaviour.StartCoroutine(routine);
			}
		}
	}

	public struct Vector2
	{
		public float x;

		public float y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public static Vector2 zero => new Vector2(0, 0);

		public static Vector2 up => new Vector2(0, 1);

		public static Vector2 down => new Vector2(0, -1);

		public static Vector2 left => new Vector2(-1, 0);

		public static Vector2 right => new Vector2(1, 0);

		public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);

		public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);

		public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);

		public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);

		public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y);

		public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
	}

	public struct Vector3
	{
		public float x;

		public float y;

		public float z;

		public Vector3(float x, float y, float z = 0)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
	}

	public struct Color
	{
		public float r;

		public float g;

		public float b;

		public float a;

		public static Color white => new Color { r = 1, g = 1, b = 1, a = 1 };
	}

	public static class Mathf
	{
		public static float Abs(float f) => System.Math.Abs(f);
	}

	public static class Random
	{
		/// <summary>
		/// A fixed seed gives the same sequence on every run; Unity seeds it differently at each
		/// start.
		/// </summary>
		private static System.Random _random = new System.Random(1);

		public static int Range(int min, int max) => _random.Next(min, max);
	}

	public static class Time
	{
		public static float timeScale = 1;

		/// <summary>
		/// Each frame is a fixed 0.02 s times timeScale, where Unity measures the real frame time.
		/// </summary>
		public static float deltaTime => 0.02f * timeScale;
	}

	/// <summary>
	/// Only these six keys exist, and their numbers are not Unity's.
	/// </summary>
	public enum KeyCode
	{
		UpArrow,
		DownArrow,
		LeftArrow,
		RightArrow,
		Space,
		Escape
	}

	public static class Input
	{
		internal static HashSet<KeyCode> Held = new HashSet<KeyCode>();

		internal static HashSet<KeyCode> Down = new HashSet<KeyCode>();

		public static bool GetKey(KeyCode key) => Held.Contains(key);

		public static bool GetKeyDown(KeyCode key) => Down.Contains(key);
	}

	public static class PlayerPrefs
	{
		/// <summary>
		/// Values live in memory only and are lost when the program ends; Unity stores them on
		/// disk.
		/// </summary>
		private static Dictionary<string, int> _values = new Dictionary<string, int>();

		public static int GetInt(string key) => _values.TryGetValue(key, out int value) ? value : 0;

		public static void SetInt(string key, int value) => _values[key] = value;
	}

	public static class Application
	{
		/// <summary>
		/// At the end of the frame every object outside a DontDestroyOnLoad root goes, then the host's
		/// scene loader builds the scene.
		/// </summary>
		public static void LoadLevel(string name) => Host.NextLevel = name;

		public static void Quit() => Host.Quit = true;
	}

	public static class Resources
	{
		public static T Load<T>(string path) where T : TextAsset, new()
		{
			// Reads a .json file from a Resources folder beside the program; Unity loads built
			// assets and adds no extension.
			string file = Path.Combine(System.AppContext.BaseDirectory, "Resources", path + ".json");
			return File.Exists(file) ? new T { text = File.ReadAllText(file) } : null;
		}
	}

	public class TextAsset : Object
	{
		public string text;
	}

	public class Sprite : Object
	{
	}

	public class Camera : Behaviour
	{
		public static Camera main;

		public float orthographicSize;

		public Camera()
		{
			// The newest camera becomes main whatever its tag; Unity picks an enabled camera
			// tagged MainCamera.
			main = this;
		}
	}

	public class SpriteRenderer : Component
	{
		public Sprite sprite;

		public int sortingOrder;
	}

	public class MeshRenderer : Component
	{
		public int sortingOrder;
	}

	public class TextMesh : Component
	{
		public string text;
	}

	public class Animator : Behaviour
	{
		public float speed = 1;

		public string state;

		/// <summary>
		/// Only records the state name; nothing animates and no animation events fire.
		/// </summary>
		public void Play(string stateName) => state = stateName;
	}

	public class AudioSource : Behaviour
	{
		public bool isPlaying { get; private set; }

		/// <summary>
		/// isPlaying stays true until Stop; in Unity it turns false when the clip ends.
		/// </summary>
		public void Play() => isPlaying = true;

		public void Stop() => isPlaying = false;
	}

	public class Collider2D : Behaviour
	{
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size;

		public Vector2 offset;
	}

	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
	}

	public class WaitForSeconds
	{
		internal float Left;

		public WaitForSeconds(float seconds)
		{
			Left = seconds;
		}
	}

	public class WaitForFixedUpdate
	{
	}

	public class SerializeField : System.Attribute
	{
	}

	public class HideInInspector : System.Attribute
	{
	}
}

namespace UnityEngine.UI
{
	public class Text : Component
	{
		public string text;
	}

	public class Image : Component
	{
		public Sprite sprite;
	}

	/// <summary>
	/// No onClick event here, unlike Unity.
	/// </summary>
	public class Button : Component
	{
	}
}
