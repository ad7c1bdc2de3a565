// Stand-in for the Unity engine's objects: game objects, their components and the messages Unity sends them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;

		public virtual string name { get; set; }

		public override string ToString() { return name; }

		public static implicit operator bool(Object obj) { return obj is not null && !obj.destroyed; }

		public static void Destroy(Object obj) { Destroy(obj, 0); }

		// Destroys the object after the delay, or at once when there is none.
		public static void Destroy(Object obj, float delay)
		{
			if (delay > 0)
			{
				Engine.destroyAt.Add((obj, Time.time + delay));
				return;
			}
			// Destroys at once and sends no OnDestroy, unlike Unity, which puts even an undelayed
			// destroy off to the end of the frame and then calls OnDestroy.
			if (!obj)
				return;
			if (obj is GameObject go)
			{
				if (go.activeInHierarchy)
					MonoBehaviour.Send(go, "OnDisable");
				go.activeSelf = false;
				foreach (var child in go.transform.children.ToList())
					Destroy(child.gameObject);
				foreach (var component in go.components)
					component.destroyed = true;
				go.transform.parent = null;
				GameObject.all.Remove(go);
			}
			else if (obj is Component component)
			{
				if (component is MonoBehaviour behaviour && behaviour.awake && behaviour.enabled && behaviour.gameObject.activeInHierarchy)
					behaviour.Send("OnDisable");
				component.gameObject.components.Remove(component);
			}
			obj.destroyed = true;
		}

		// Copies the object with its components and children; references inside the copy are pointed at
		// their copies, and events start empty, as Unity does.
		public static GameObject Instantiate(GameObject original, Transform parent = null)
		{
			var copies = new Dictionary<object, object>();
			var copy = Copy(original, copies);
			copy.name += "(Clone)";
			copy.transform.parent = parent;
			foreach (var component in copies.Values.OfType<Component>())
				for (var type = component.GetType(); type != typeof(Object); type = type.BaseType)
					foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						var value = field.GetValue(component);
						if (value is Delegate)
							field.SetValue(component, null);
						else if (value != null && copies.TryGetValue(value, out var replacement))
							field.SetValue(component, replacement);
					}
			if (copy.activeInHierarchy)
				MonoBehaviour.Send(copy, "Awake");
			return copy;
		}

		static GameObject Copy(GameObject original, Dictionary<object, object> copies)
		{
			var copy = new GameObject(original.name);
			copy.activeSelf = original.activeSelf;
			copy.transform.position = original.transform.position;
			copies[original] = copy;
			copies[original.transform] = copy.transform;
			foreach (var component in original.components.Where(c => c is not Transform))
			{
				// Copies every field, private and unserialized ones too, unlike Unity's
				// Instantiate, which copies only serialized fields.
				var clone = (Component)component.MemberwiseClone();
				clone.gameObject = copy;
				if (clone is MonoBehaviour behaviour)
					behaviour.awake = behaviour.started = false;
				copy.components.Add(clone);
				copies[component] = clone;
			}
			foreach (var child in original.transform.children)
				Copy(child.gameObject, copies).transform.parent = copy.transform;
			return copy;
		}

		public static T[] FindObjectsOfType<T>(bool includeInactive = false)
		{
			return GameObject.all.Where(go => includeInactive || go.activeInHierarchy).SelectMany(go => go.components.OfType<T>()).ToArray();
		}
	}

	public class GameObject : Object
	{
		internal static readonly List<GameObject> all = new List<GameObject>();
		internal readonly List<Component> components = new List<Component>();

		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform { gameObject = this };
			components.Add(transform);
			all.Add(this);
		}

		public Transform transform { get; }
		public bool activeSelf { get; internal set; } = true;
		public bool activeInHierarchy { get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public T AddComponent<T>() where T : Component, new()
		{
			var component = new T { gameObject = this };
			components.Add(component);
			if (activeInHierarchy && component is MonoBehaviour behaviour)
				behaviour.Wake();
			return component;
		}

		public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
		public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }
		/// <summary>
		/// Includes inactive children, unlike Unity, where this overload skips them by default.
		/// </summary>
		public T[] GetComponentsInChildren<T>()
		{
			return components.OfType<T>().Concat(transform.children.SelectMany(child => child.gameObject.GetComponentsInChildren<T>())).ToArray();
		}

		// Disabling sends OnDisable through the hierarchy; enabling wakes what has not woken yet.
		public void SetActive(bool value)
		{
			var wasActive = activeInHierarchy;
			activeSelf = value;
			// Activation sends only Awake, and only to behaviours not yet awake; Unity also calls
			// OnEnable on each enabled behaviour.
			if (wasActive && !value)
				MonoBehaviour.Send(this, "OnDisable");
			else if (!wasActive && activeInHierarchy)
				MonoBehaviour.Send(this, "Awake");
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
	}

	public class Transform : Component
	{
		Transform _parent;
		internal readonly List<Transform> children = new List<Transform>();

		/// <summary>
		/// Kept apart from the parent, so moving a parent leaves its children in place, unlike
		/// Unity's world position.
		/// </summary>
		public Vector3 position { get; set; }

		public Transform parent
		{
			get { return _parent; }
			set
			{
				_parent?.children.Remove(this);
				_parent = value;
				_parent?.children.Add(this);
			}
		}
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// A plain field: setting it sends no OnEnable or OnDisable, unlike Unity's enabled
		/// property.
		/// </summary>
		public bool enabled = true;
	}

	public class ScriptableObject : Object
	{
	}

	public class MonoBehaviour : Behaviour
	{
		static readonly Dictionary<(Type, string), MethodInfo> _messages = new Dictionary<(Type, string), MethodInfo>();
		internal bool awake, started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var coroutine = new Coroutine { owner = this, routine = routine };
			Engine.coroutines.Add(coroutine);
			coroutine.Advance();
			return coroutine;
		}

		internal void Wake()
		{
			if (awake)
				return;
			awake = true;
			Send("Awake");
		}

		// Calls the message method by name, private ones too; the most derived class's comes first.
		internal void Send(string message)
		{
			if (!_messages.TryGetValue((GetType(), message), out var method))
			{
				for (var type = GetType(); method == null && type != typeof(MonoBehaviour); type = type.BaseType)
					method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				_messages[(GetType(), message)] = method;
			}
			method?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
		}

		// Wakes or disables the behaviours of an object and its active children.
		internal static void Send(GameObject go, string message)
		{
			foreach (var behaviour in go.components.OfType<MonoBehaviour>().ToList())
				if (message == "Awake")
					behaviour.Wake();
				else if (behaviour.enabled && behaviour.awake)
					behaviour.Send(message);
			foreach (var child in go.transform.children.ToList())
				if (child.gameObject.activeSelf)
					Send(child.gameObject, message);
		}
	}
}
