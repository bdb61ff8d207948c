// Stand-in for the Unity engine (UnityEngine), which can't be had here. It is not the engine: it
// holds only the members that src/, example/ and tests/ call, doing what the engine does for them:
// a frame loop that the host (example/) drives, Invoke, coroutines, SendMessage, level loads and
// PlayerPrefs in memory. There is no renderer, sound or input device.
using System;
using System.Buffers.Binary;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	/// <summary>The host's side of the engine: one frame of a given length per call.</summary>
	public static class Engine
	{
		const double Eps = 1e-4;
		public static readonly List<GameObject> Objects = new List<GameObject>();
		/// <summary>The level that Application.LoadLevel asked for, for the host to build.</summary>
		public static string LevelToBuild;
		internal static double time;
		static int frame;
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<(MonoBehaviour owner, string method, double due)> invokes = new();
		static readonly List<Routine> routines = new List<Routine>();

		internal class Routine
		{
			public MonoBehaviour owner;
			public IEnumerator body;
			public int frame;
			public double due;
			public bool endOfFrame;
		}

		public static void Frame(float deltaTime)
		{
			time += deltaTime;
			frame++;
			Time.deltaTime = deltaTime;
			Each(b => { b.started = true; b.Call("Start"); }, b => !b.started);
			Each(b => b.Call("Update"), b => b.started);
			foreach (var i in invokes.ToArray())
			{
				if (i.owner.destroyed)
					invokes.Remove(i);
				else if (time >= i.due - Eps && i.owner.Live)
				{
					invokes.Remove(i);
					i.owner.Call(i.method);
				}
			}
			Resume(false);
			Each(b => b.Call("OnGUI"), b => b.started);
			Resume(true);
		}

		/// <summary>Destroys every object, kept ones too, and drops what is pending.</summary>
		public static void Reset()
		{
			foreach (var o in Objects.ToArray())
				o.Kill();
			invokes.Clear();
			routines.Clear();
			LevelToBuild = null;
		}

		static void Each(Action<MonoBehaviour> call, Func<MonoBehaviour, bool> when)
		{
			foreach (var b in behaviours.ToArray())
				if (b.Live && when(b))
					call(b);
		}

		static void Resume(bool endOfFrame)
		{
			foreach (var r in routines.ToArray())
			{
				if (r.owner.destroyed)
					routines.Remove(r);
				else if (r.endOfFrame == endOfFrame && r.owner.Live && (endOfFrame || frame > r.frame && time >= r.due - Eps))
					Step(r);
			}
		}

		internal static void Step(Routine r)
		{
			if (!r.body.MoveNext())
			{
				routines.Remove(r);
				return;
			}
			object wait = r.body.Current;
			r.frame = frame;
			r.endOfFrame = wait is WaitForEndOfFrame;
			r.due = wait is WaitForSeconds w ? time + w.seconds : 0;
			if (!routines.Contains(r))
				routines.Add(r);
		}
	}

	public class Object
	{
		internal bool destroyed;

		internal virtual void Kill()
		{
			destroyed = true;
		}

		/// <summary>
		/// Destroys the object at once, together with its children and its behaviours' OnDestroy.
		/// Unity instead destroys it only after the current frame's Update loop.
		/// </summary>
		public static void Destroy(Object obj)
		{
			obj.Kill();
		}

		/// <summary>
		/// Only a GameObject is accepted here, and a component throws InvalidCastException. Unity
		/// also takes a component and keeps its GameObject.
		/// </summary>
		public static void DontDestroyOnLoad(Object target)
		{
			((GameObject)target).keep = true;
		}

		// As in the engine, a destroyed object compares equal to null.
		public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || Gone(a) && Gone(b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		static bool Gone(Object o) => ReferenceEquals(o, null) || o.destroyed;
		public override bool Equals(object o) => base.Equals(o);
		public override int GetHashCode() => base.GetHashCode();
	}

	public class GameObject : Object
	{
		public string name;
		public readonly Transform transform;
		readonly List<Component> components = new List<Component>();
		internal bool keep;
		bool active = true;

		public GameObject(string name)
		{
			this.name = name;
			Engine.Objects.Add(this);
			transform = AddComponent<Transform>();
		}

		public bool activeSelf => active;
		public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		/// <summary>
		/// OnEnable and OnDisable are never called here, unlike in Unity.
		/// </summary>
		public void SetActive(bool value)
		{
			active = value;
		}

		/// <summary>Runs the new behaviour's Awake at once.</summary>
		public T AddComponent<T>() where T : Component, new()
		{
			T c = new T { gameObject = this };
			components.Add(c);
			if (c is MonoBehaviour b)
			{
				Engine.behaviours.Add(b);
				// Awake runs even on an inactive object, while Unity delays it until the object is
				// first activated.
				b.Call("Awake");
			}
			return c;
		}

		public T GetComponent<T>() where T : Component => (T)GetComponent(typeof(T));
		public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);

		/// <summary>Calls the named method, private ones too, on each behaviour of this object.</summary>
		public void SendMessage(string methodName)
		{
			// A message that no behaviour handles is dropped silently, whereas Unity logs an error
			// by default.
			foreach (var b in components.OfType<MonoBehaviour>().ToArray())
				b.Call(methodName);
		}

		internal override void Kill()
		{
			base.Kill();
			Engine.Objects.Remove(this);
			foreach (var c in components)
				c.Kill();
			foreach (var child in Engine.Objects.Where(o => ReferenceEquals(o.transform.parent, transform)).ToArray())
				child.Kill();
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
	}

	public class Transform : Component
	{
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Transform parent;
	}

	public class MonoBehaviour : Component
	{
		internal bool started;
		internal bool Live => !destroyed && gameObject.activeInHierarchy;

		public void Invoke(string methodName, float time)
		{
			Engine.invokes.Add((this, methodName, Engine.time + time));
		}

		/// <summary>Runs the routine up to its first yield at once.</summary>
		public void StartCoroutine(IEnumerator routine)
		{
			Engine.Step(new Engine.Routine { owner = this, body = routine });
		}

		internal void Call(string method)
		{
			GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)?.Invoke(this, null);
		}

		internal override void Kill()
		{
			if (!destroyed)
				Call("OnDestroy");
			base.Kill();
			Engine.behaviours.Remove(this);
		}
	}

	public class TextMesh : Component
	{
		public string text;
	}

	public class SpriteRenderer : Component
	{
		public Sprite sprite;
	}

	public class Sprite : Object
	{
	}

	public class AudioSource : Component
	{
		public int timesPlayed;

		public void Play()
		{
			timesPlayed++;
		}
	}

	/// <summary>Keeps only its size.</summary>
	public class Texture2D : Object
	{
		public int width { get; private set; }
		public int height { get; private set; }

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height)
		{
		}

		public void ReadPixels(Rect source, int destX, int destY)
		{
		}

		public void Apply()
		{
		}

		/// <summary>Takes the size from the PNG header.</summary>
		public bool LoadImage(byte[] data)
		{
			// Only PNG data gives a size. JPEG data, which Unity's LoadImage also loads, returns
			// false here.
			if (data.Length < 24 || Encoding.ASCII.GetString(data, 12, 4) != "IHDR")
				return false;
			width = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(16));
			height = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(20));
			return true;
		}
	}

	public enum TextureFormat { RGB24 }

	public enum TextAnchor { UpperCenter, MiddleCenter, LowerCenter }

	public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 one => new Vector3(1, 1, 1);
		public static Vector3 up => new Vector3(0, 1, 0);
		public static Vector3 operator *(Vector3 v, float d) => new Vector3(v.x * d, v.y * d, v.z * d);
		public static Vector3 operator /(Vector3 v, float d) => new Vector3(v.x / d, v.y / d, v.z / d);
		/// <summary>
		/// Prints each component in full, where Unity rounds to a fixed number of decimals. Adding
		/// 0f turns a negative zero into 0.
		/// </summary>
		public override string ToString() => FormattableString.Invariant($"({x + 0f}, {y + 0f}, {z + 0f})");
	}

	public struct Rect
	{
		/// <summary>
		/// The arguments are dropped, unlike Unity's Rect, which keeps position and size.
		/// </summary>
		public Rect(float x, float y, float width, float height)
		{
		}
	}

	public class GUIStyle
	{
	}

	/// <summary>Nothing is drawn, and no button is pressed.</summary>
	public static class GUI
	{
		public static void Label(Rect position, string text)
		{
		}

		public static bool Button(Rect position, string text, GUIStyle style) => false;
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeFieldAttribute : Attribute
	{
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public class WaitForEndOfFrame
	{
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
	}

	/// <summary>The host sets the size.</summary>
	public static class Screen
	{
		public static int width = 1080, height = 1920;
	}

	public static class Random
	{
		static readonly System.Random random = new System.Random();

		public static int Range(int min, int max) => random.Next(min, max);
	}

	/// <summary>In memory, with the engine's defaults for a missing key.</summary>
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();

		public static int GetInt(string key, int defaultValue = 0) => prefs.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
		public static string GetString(string key, string defaultValue = "") => prefs.TryGetValue(key, out object v) && v is string s ? s : defaultValue;

		public static void SetInt(string key, int value)
		{
			prefs[key] = value;
		}

		public static void SetString(string key, string value)
		{
			prefs[key] = value;
		}

		public static void DeleteAll()
		{
			prefs.Clear();
		}
	}

	public static class Application
	{
		/// <summary>The host sets the network.</summary>
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static readonly string persistentDataPath = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "persistentData")).FullName;

		public static void OpenURL(string url)
		{
			Debug.Log("OpenURL " + url);
		}

		public static void CaptureScreenshot(string filename)
		{
			// No file is written, unlike Unity, which saves the screen as a PNG.
			Debug.Log("CaptureScreenshot " + filename + ": no renderer");
		}

		/// <summary>Destroys every object not passed to DontDestroyOnLoad; the host builds the level.</summary>
		public static void LoadLevel(string name)
		{
			foreach (var o in Engine.Objects.Where(o => !o.keep && o.transform.parent == null).ToArray())
				o.Kill();
			Engine.LevelToBuild = name;
		}
	}
}
