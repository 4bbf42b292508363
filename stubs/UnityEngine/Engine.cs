// A plain stand-in for the Unity engine: the frame loop that the Unity player runs, and the services that the game calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>The engine loop, driven by the host: frames, clicks and loading an empty scene.</summary>
	public static class Engine
	{
		internal static readonly List<GameObject> sceneObjects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> scripts = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> started = new List<MonoBehaviour>();
		static readonly List<(IEnumerator routine, double due, int afterFrame)> coroutines = new List<(IEnumerator, double, int)>();
		internal static readonly List<(Object obj, double due)> destroys = new List<(Object, double)>();
		internal static double time;
		static int frame;
		static Vector2? click;

		/// <summary>Clicks this world point in the next frame.</summary>
		public static void Click(Vector2 worldPoint)
		{
			click = worldPoint;
		}

		/// <summary>One frame: Start on new scripts, Update on each, due coroutines, due destroys, then the clock moves on.</summary>
		public static void RunFrame()
		{
			Input.mouseDown = click.HasValue;
			Input.mousePosition = click ?? Input.mousePosition;
			click = null;
			foreach (MonoBehaviour script in scripts.Where(s => !started.Contains(s)).ToList())
			{
				started.Add(script);
				Call(script, "Start");
			}
			foreach (MonoBehaviour script in started.ToList())
			{
				Call(script, "Update");
			}
			foreach (var coroutine in coroutines.Where(c => c.afterFrame < frame && c.due <= time + 1e-6).ToList())
			{
				coroutines.Remove(coroutine);
				Catch(() => Resume(coroutine.routine));
			}
			foreach (var destroy in destroys.Where(d => d.due <= time + 1e-6).ToList())
			{
				destroys.Remove(destroy);
				destroy.obj.destroyed = true;
				sceneObjects.Remove(destroy.obj as GameObject);
			}
			Input.mouseDown = false;
			time += Time.deltaTime;
			frame++;
		}

		/// <summary>Empties the scene, its scripts, coroutines and clock, as loading a new scene does; PlayerPrefs stay.</summary>
		public static void NewScene()
		{
			sceneObjects.ForEach(o => o.destroyed = true);
			sceneObjects.Clear();
			scripts.Clear();
			started.Clear();
			coroutines.Clear();
			destroys.Clear();
			time = 0;
			frame = 0;
			click = null;
		}

		internal static void Resume(IEnumerator routine)
		{
			if (routine.MoveNext())
			{
				float wait = routine.Current is WaitForSeconds w ? w.seconds : 0f;
				coroutines.Add((routine, time + wait, frame));
			}
		}

		// Start and Update are private methods, found by name as Unity finds them.
		static void Call(MonoBehaviour script, string method)
		{
			MethodInfo info = script.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			Catch(() => info?.Invoke(script, null));
		}

		// As in the Unity player, an exception in a script is logged and the loop goes on.
		static void Catch(Action action)
		{
			try
			{
				action();
			}
			catch (Exception e)
			{
				Console.Error.WriteLine(e is TargetInvocationException ? e.InnerException : e);
			}
		}
	}

	public static class Time
	{
		public static float deltaTime => 1f / 60f;
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public static class Input
	{
		internal static bool mouseDown;
		public static Vector3 mousePosition { get; internal set; }

		public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
	}

	/// <summary>The screen maps to the world one to one.</summary>
	public class Camera
	{
		public static Camera main { get; } = new Camera();

		public Ray ScreenPointToRay(Vector3 position) => new Ray { origin = position };
	}

	public static class Physics2D
	{
		/// <summary>With a zero direction, as the game calls it: the newest live instantiated object whose unit square holds the point.</summary>
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
		{
			GameObject hit = Engine.sceneObjects.LastOrDefault(o => Math.Abs(o.transform.position.x - origin.x) <= 0.5f && Math.Abs(o.transform.position.y - origin.y) <= 0.5f);
			return new RaycastHit2D { transform = hit?.transform };
		}
	}

	public struct RaycastHit2D
	{
		public Transform transform;

		public static implicit operator bool(RaycastHit2D hit) => hit.transform != null;
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);

		/// <summary>A built player ignores it.</summary>
		public static void Break()
		{
		}
	}

	/// <summary>Kept for the run.</summary>
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, int> values = new Dictionary<string, int>();

		public static int GetInt(string key) => values.TryGetValue(key, out int value) ? value : 0;

		public static void SetInt(string key, int value)
		{
			values[key] = value;
		}
	}
}
