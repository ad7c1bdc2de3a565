// Stand-in for the Unity engine's frame loop, coroutines, time, input, logging, JSON and scene loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	// The host's part: one frame at a time, as Unity runs them.
	public static class Engine
	{
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<(Object obj, float time)> destroyAt = new List<(Object, float)>();

		// One frame: time, Start for behaviours new to the frame, Update, coroutines, delayed destroys.
		public static void Step(float deltaTime)
		{
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			var behaviours = GameObject.all.Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<MonoBehaviour>()).ToList();
			foreach (var behaviour in behaviours.Where(b => !b.started && b.awake && b.enabled))
			{
				behaviour.started = true;
				behaviour.Send("Start");
			}
			foreach (var behaviour in behaviours.Where(b => b.started && b.enabled && !b.destroyed && b.gameObject.activeInHierarchy))
				behaviour.Send("Update");
			foreach (var coroutine in coroutines.ToList())
				coroutine.Advance();
			coroutines.RemoveAll(c => c.isDone);
			foreach (var due in destroyAt.Where(d => d.time <= Time.time).ToList())
			{
				destroyAt.Remove(due);
				Object.Destroy(due.obj);
			}
		}

		// Clears the scene, as the host does before it loads another from scratch.
		public static void Reset()
		{
			foreach (var obj in GameObject.all.SelectMany(go => go.components.Append<Object>(go)))
				obj.destroyed = true;
			GameObject.all.Clear();
			coroutines.Clear();
			destroyAt.Clear();
			Time.time = 0;
			SceneManagement.SceneManager.sceneLoaded = null;
		}
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
	}

	public class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		object _waitingFor;
		float _resumeAt;

		public bool isDone { get; private set; }

		// Runs the routine up to its next yield, unless what it waits for is not over yet; a routine
		// whose object is gone or inactive ends.
		internal void Advance()
		{
			if (isDone)
				return;
			if (!owner || !owner.gameObject.activeInHierarchy)
				isDone = true;
			else if (_waitingFor is WaitForSeconds && Time.time < _resumeAt || _waitingFor is Coroutine { isDone: false })
				return;
			else if (!routine.MoveNext())
				isDone = true;
			else
			{
				_waitingFor = routine.Current;
				if (_waitingFor is WaitForSeconds wait)
					_resumeAt = Time.time + wait.seconds;
			}
		}
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute
	{
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
	}

	public static class Application
	{
		public static void OpenURL(string url) { Console.WriteLine("Opening " + url); }
	}

	public static class Input
	{
		// The mouse button that went down this frame, or -1; the host sets it.
		public static int mouseButtonDown = -1;

		public static bool GetMouseButtonDown(int button) { return button == mouseButtonDown; }
	}

	// Fields only, as Unity's serializer writes them.
	public static class JsonUtility
	{
		static readonly JsonSerializerOptions _options = new JsonSerializerOptions { IncludeFields = true };

		public static string ToJson(object obj) { return JsonSerializer.Serialize(obj, obj.GetType(), _options); }
		public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, _options); }
	}

	public class Collider2D : Behaviour
	{
		public Vector2 offset;
		public Vector2 size = new Vector2(1, 1);

		public Bounds bounds
		{
			get
			{
				var center = (Vector2)transform.position + offset;
				return new Bounds { min = center - size * 0.5f, max = center + size * 0.5f };
			}
		}

		public bool OverlapPoint(Vector2 point)
		{
			var b = bounds;
			return point.x >= b.min.x && point.x <= b.max.x && point.y >= b.min.y && point.y <= b.max.y;
		}
	}

	public class BoxCollider2D : Collider2D
	{
	}

	public class SpriteRenderer : Component
	{
		public Color color { get; set; } = Color.white;
	}

	public class AudioClip : Object
	{
	}

	// Placeholder art: a clip's name, length and the events at their times.
	public class AnimationClip : Object
	{
		public float length;
		public AnimationEvent[] events = new AnimationEvent[0];
	}

	public class AnimationEvent
	{
		public float time;
		public string stringParameter;
	}
}

namespace UnityEngine.UI
{
	public class Image : Component
	{
		public Color color { get; set; } = Color.white;
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name;
	}

	public enum LoadSceneMode
	{
		Single
	}

	public static class SceneManager
	{
		static Scene _activeScene;

		public static Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;

		public static Scene GetActiveScene() { return _activeScene; }

		// There are no scene files: loading makes the scene the active one and tells the listeners.
		public static void LoadScene(string sceneName)
		{
			_activeScene = new Scene { name = sceneName };
			sceneLoaded?.Invoke(_activeScene, LoadSceneMode.Single);
		}
	}
}
