// Stand-in for the Unity engine (UnityEngine), not Unity's code: only the types and members that src/ uses,
// plus Engine, through which the host (example/, tests/) registers scenes and runs frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name;

		public static Object FindObjectOfType(Type type)
		{
			return Engine.objects.Where(o => o.activeSelf).SelectMany(o => o.components).FirstOrDefault(type.IsInstanceOfType);
		}
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		public string tag = "Untagged";
		public bool activeSelf { get; private set; } = true;
		public Transform transform { get; }
		public GameObject gameObject => this;

		public GameObject(string name)
		{
			this.name = name;
			transform = AddComponent<Transform>();
			Engine.objects.Add(this);
		}

		public void SetActive(bool value) => activeSelf = value;

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T { gameObject = this, name = name };
			components.Add(component);
			return component;
		}

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

		public void SendMessage(string methodName, object value)
		{
			// A method that no component has is skipped silently here, unlike Unity, whose
			// SendMessage logs an error when there is no receiver.
			foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToList())
				behaviour.Call(methodName, value);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public T GetComponent<T>() => gameObject.GetComponent<T>();
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
		public bool isActiveAndEnabled => enabled && gameObject.activeSelf;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		internal void Call(string methodName, params object[] arguments)
		{
			MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			method?.Invoke(this, method.GetParameters().Length == 0 ? null : arguments);
		}

		/// <summary>
		/// The routine belongs to Engine, not to this behaviour, so it goes on running when its
		/// object is deactivated; Unity stops a behaviour's coroutines then. Here only a scene load
		/// clears it.
		/// </summary>
		public void StartCoroutine(IEnumerator routine) => Engine.StartRoutine(routine);

		public static void print(object message) => Debug.Log(message);
	}

	public class Transform : Component
	{
		public Vector3 position;
		public Quaternion rotation;
		/// <summary>
		/// localPosition is the same as position here, unlike Unity, where it is relative to the
		/// parent.
		/// </summary>
		public Vector3 localPosition { get => position; set => position = value; }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public override string ToString() => $"({x:0.##}, {y:0.##}, {z:0.##})";
	}

	public struct Quaternion
	{
		public float x, y, z, w;
		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
	}

	public static class Mathf
	{
		public static float Floor(float f) => (float)Math.Floor(f);
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
		public static void LogError(object message) => Console.Error.WriteLine(message);
	}

	public static class Time
	{
		public static float timeScale = 1;
		public static float deltaTime { get; internal set; }
	}

	public enum KeyCode { Escape = 27 }

	public static class Input
	{
		public static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		internal static readonly HashSet<KeyCode> heldLastFrame = new HashSet<KeyCode>();
		public static bool GetKey(KeyCode key) => held.Contains(key);
		public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !heldLastFrame.Contains(key);
	}

	public static class PlayerPrefs
	{
		/// <summary>
		/// Values live in memory only and are lost when the process ends, unlike Unity, which saves
		/// PlayerPrefs to disk.
		/// </summary>
		static readonly Dictionary<string, object> values = new Dictionary<string, object>();
		public static int GetInt(string key) => values.TryGetValue(key, out object v) && v is int i ? i : 0;
		public static void SetInt(string key, int value) => values[key] = value;
		public static string GetString(string key) => values.TryGetValue(key, out object v) && v is string s ? s : "";
		public static void SetString(string key, string value) => values[key] = value;
	}

	public static class Application
	{
		public static int loadedLevel { get; internal set; } = -1;
		public static string loadedLevelName => Engine.scenes[loadedLevel].name;
		public static bool hasQuit { get; private set; }

		public static void LoadLevel(int index) => Engine.pending = index;
		public static void LoadLevel(string name) => LoadLevel(Engine.scenes.FindIndex(s => s.name == name));
		public static void OpenURL(string url) => Console.WriteLine("OpenURL " + url);

		/// <summary>
		/// Only sets hasQuit, and frames keep running, unlike Unity, where Quit ends the player.
		/// </summary>
		public static void Quit()
		{
			Console.WriteLine("Quit");
			hasQuit = true;
		}
	}

	public class Sprite : Object { }

	public static class Resources
	{
		public static T Load<T>(string path) where T : Object, new()
		{
			return File.Exists(Path.Combine(AppContext.BaseDirectory, "Resources", path + ".png")) ? new T { name = path } : null;
		}
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) => Console.WriteLine("PlayClipAtPoint " + clip.name);
	}

	public static class AudioListener
	{
		public static float volume = 1;
	}

	public class Collider : Component { }

	public struct WheelHit
	{
		public Collider collider;
	}

	public class WheelCollider : Collider
	{
		/// <summary>What the host has put under this wheel; null when it is in the air.</summary>
		public Collider ground;

		public bool GetGroundHit(out WheelHit hit)
		{
			hit = new WheelHit { collider = ground };
			return ground != null;
		}
	}

	public class Collision
	{
		public GameObject gameObject;
	}

	[Flags]
	public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezePosition = 14 }

	public class Rigidbody : Component
	{
		public RigidbodyConstraints constraints;
	}

	public class Animator : Behaviour
	{
		public string state;
		public void Play(string stateName) => state = stateName;
	}

	public class Canvas : Behaviour { }

	public class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) => this.seconds = seconds;
	}

	/// <summary>The host's side: scenes in build order, the loaded scene's objects, and the frame.</summary>
	public static class Engine
	{
		class Routine
		{
			public IEnumerator body;
			public int frame;
			public double resumeAt;
		}

		internal static readonly List<(string name, Action build)> scenes = new List<(string name, Action build)>();
		public static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Routine> routines = new List<Routine>();
		internal static int pending = -1;
		static int frameCount;
		static double scaledTime;

		public static void AddScene(string name, Action build) => scenes.Add((name, build));

		internal static void StartRoutine(IEnumerator body)
		{
			Routine routine = new Routine { body = body };
			if (Step(routine))
				routines.Add(routine);
		}

		static bool Step(Routine routine)
		{
			if (!routine.body.MoveNext())
				return false;
			routine.frame = frameCount;
			routine.resumeAt = routine.body.Current is WaitForSeconds wait ? scaledTime + wait.seconds : 0;
			return true;
		}

		static List<MonoBehaviour> Behaviours()
		{
			return objects.Where(o => o.activeSelf).SelectMany(o => o.components.OfType<MonoBehaviour>()).Where(b => b.isActiveAndEnabled).ToList();
		}

		public static void Frame(float seconds)
		{
			frameCount++;
			Time.deltaTime = seconds * Time.timeScale;
			scaledTime += Time.deltaTime;
			// Only Start and Update are sent; unlike in Unity, Awake, OnEnable, FixedUpdate and
			// LateUpdate are never called.
			foreach (MonoBehaviour behaviour in Behaviours().Where(b => !b.started))
			{
				behaviour.started = true;
				behaviour.Call("Start");
			}
			foreach (MonoBehaviour behaviour in Behaviours())
				behaviour.Call("Update");
			Input.heldLastFrame.Clear();
			Input.heldLastFrame.UnionWith(Input.held);
			foreach (Routine routine in routines.ToList())
				if (frameCount > routine.frame && scaledTime >= routine.resumeAt && !Step(routine))
					routines.Remove(routine);
			if (pending < 0)
				return;
			objects.Clear();
			routines.Clear();
			Application.loadedLevel = pending;
			pending = -1;
			scenes[Application.loadedLevel].build();
		}

		/// <summary>Runs frames at 60 per second of game time.</summary>
		public static void Run(float seconds)
		{
			for (int i = Math.Max(1, (int)Math.Round(seconds * 60)); i > 0; i--)
				Frame(1 / 60f);
		}
	}
}
