// Small working replacement for the Fabric audio middleware: events that listeners make audible on an object.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Fabric
{
	public enum EventAction
	{
		PlaySound,
		StopSound
	}

	public class EventInfo
	{
	}

	// Listens to one event; its length stands in for its clip's, 0 meaning it plays until stopped.
	public class EventListener : MonoBehaviour
	{
		public string _eventName;
		public float length;
	}

	public class EventManager : MonoBehaviour
	{
		public class ActiveEvent
		{
			public string eventName;
			public GameObject target;
			public float endTime;

			public override string ToString() { return eventName + " on " + target; }
		}

		public static EventManager Instance;

		public readonly List<ActiveEvent> activeEvents = new List<ActiveEvent>();
		public readonly Dictionary<string, float> globalParameters = new Dictionary<string, float>();

		void Awake()
		{
			Instance = this;
		}

		// PlaySound starts the event on the object when a listener listens to it; StopSound ends it.
		public bool PostEvent(string eventName, EventAction action, GameObject target)
		{
			Debug.Log("Fabric " + action + " " + eventName + " on " + target);
			activeEvents.RemoveAll(e => e.eventName == eventName && e.target == target);
			var listener = FindObjectsOfType<EventListener>().FirstOrDefault(l => l._eventName == eventName);
			if (action == EventAction.StopSound || listener == null)
				return false;
			activeEvents.Add(new ActiveEvent { eventName = eventName, target = target, endTime = listener.length > 0 ? Time.time + listener.length : float.MaxValue });
			return true;
		}

		public bool IsEventActive(string eventName, GameObject target)
		{
			activeEvents.RemoveAll(e => e.endTime <= Time.time);
			return activeEvents.Any(e => e.eventName == eventName && e.target == target);
		}

		public void SetGlobalParameter(string parameter, float value)
		{
			globalParameters[parameter] = value;
		}
	}
}
