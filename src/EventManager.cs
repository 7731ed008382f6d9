/*
 * Routes string-typed CustomEvent objects to GameObjects through SendMessage by method name.
 * _listeners maps each event type to an ArrayList of EventListener records, at most one per
 * GameObject, matched by instance ID. addEventListener creates the type's list on demand, and
 * dispatchEvent sends the event to its live, active listeners. Records whose GameObject was
 * destroyed are pruned after a level load when allowAutoCleanUp is set. getInstance lazily creates
 * the singleton, which its Start keeps across scene loads.
 */
using UnityEngine;
using System.Collections;
using System.Runtime.CompilerServices;

public class CustomEvent {
	private string _type;
	/// <summary>
	/// Free-form payload; receivers get the whole event object, arguments included.
	/// </summary>
	private Hashtable _arguments = new Hashtable();
	public string type {
		get {return _type;}
		set {_type = value;}
	}
	public Hashtable arguments {
		get {return _arguments;}
		set {_arguments = value;}
	}
	public CustomEvent(string eventType = "") {
		_type = eventType;
	}
}

/// <summary>
/// name stores the GameObject's instance ID as a string, and duplicate checks and removals compare
/// only that.
/// </summary>
class EventListener {
	public string name;
	public GameObject listener;
	public string function;
}


public class EventManager : MonoBehaviour {
	public static EventManager instance = null;
	public bool allowSingleton = true;
	public bool allowWarningOutputs = true;
	public bool allowDebugOutputs = true;
	public bool allowAutoCleanUp = true;
	private Hashtable _listeners = new Hashtable();

	public static EventManager getInstance() {
		if (instance == null) {
			GameObject eventManagerObj = new GameObject("GameEventManager");
			instance = (EventManager)eventManagerObj.AddComponent(typeof(EventManager));
		}
		return instance;
	}

	private static bool _created = false;
	void Start() {
		Debug.Log("EventManager init");
		// An existing singleton is kept, so a second manager in a scene does not replace it.
		if (!instance) {
			instance = this;
		}
		DontDestroyOnLoad(this);
	}

	void OnApplicationQuit() {
		_listeners.Clear();
		instance = null;
	}

	/// <summary>
	/// Destroyed GameObjects compare equal to null, so this drops records lost with the old scene.
	/// Removals are collected first because the list cannot change during enumeration.
	/// </summary>
	void OnLevelWasLoaded() {
		if (allowAutoCleanUp) {
			foreach (DictionaryEntry d in _listeners) {
				ArrayList list = d.Value as ArrayList;
				ArrayList removeList = new ArrayList();
				foreach (EventListener l in list) {
					if (l.listener == null) {
						removeList.Add(l);
					}
				}
				foreach (EventListener l in removeList) {
					list.Remove(l);
				}
			}
		}
	}


	/// <summary>
	/// Returns false for a null listener or type, or if this GameObject already listens to the
	/// type; a second function for the same object and type is not recorded.
	/// </summary>
	public bool addEventListener(string eventType, GameObject listener, string function) {
		if (listener == null || eventType == null) {
			if (allowWarningOutputs) {
				Debug.LogWarning("Event Manager: AddListener failed due to no listener or event name specified.");
			}
			return false;
		}
		// First check if the event type has been added:
		recordEvent(eventType);
		// Then record the listener:
		return recordListener(eventType, listener, function);
	}

	/// <summary>
	/// Removes the first matching record and returns at once, so the list is never enumerated after
	/// it changes. Returns false for an unknown type or a missing listener.
	/// </summary>
	public bool removeEventListener(string eventType, GameObject listener) {
		// First check the event type:
		if (!checkForEvent(eventType)) {
			return false;
		}
		ArrayList list = _listeners[eventType] as ArrayList;
		foreach (EventListener l in list) {
			if (l.name == listener.GetInstanceID().ToString()) {
				list.Remove(l);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Records whose GameObject is already destroyed are skipped here and left for OnLevelWasLoaded
	/// to prune.
	/// </summary>
	public void removeAllEventListeners(GameObject listener) {
		foreach (DictionaryEntry d in _listeners) {
			ArrayList list = d.Value as ArrayList;
			ArrayList removeList = new ArrayList();
			foreach (EventListener l in list) {
				if (l.listener != null) {
					if (l.name == listener.GetInstanceID().ToString()) {
						removeList.Add(l);
					}
				}
			}
			foreach (EventListener l in removeList) {
				list.Remove(l);
			}
		}
	}

	//触发一个事件.
	public bool dispatchEvent(CustomEvent evt) {
		// Returns false only for a type that was never registered; a registered type with an empty
		// list still returns true.
		string eventType = evt.type;
		// First check if the event exists in the event array:
		if (!checkForEvent(eventType)) {
			if (allowWarningOutputs) {
				Debug.LogWarning("Event Manager: Event \"" + eventType + "\" triggered has no listeners!");
			}
			return false;
		}

		// Send the word out!
		ArrayList list = _listeners[eventType] as ArrayList;
		if (allowDebugOutputs) {
			Debug.Log("Event Manager: Event " + eventType + " dispatched to " + list.Count + ((list.Count == 1) ? " listener." : " listeners."));
		}
		foreach (EventListener l in list) {
			// Destroyed or inactive objects are skipped; DontRequireReceiver avoids an error when
			// the target has no method named function.
			if (l.listener && l.listener.activeSelf) {
				l.listener.SendMessage(l.function, evt, SendMessageOptions.DontRequireReceiver);
			}
		}
		return true;
	}

	/// <summary>
	/// PRIVATE FUNCTIONS
	/// </summary>
	
	private bool checkForEvent(string eventType) {
		if (_listeners.ContainsKey(eventType)) {
			return true;
		}
		return false;
	}

	private bool recordEvent(string eventType) {
		if (!checkForEvent(eventType)) {
			_listeners.Add(eventType, new ArrayList());
		}
		return true;
	}

	private bool deleteEvent(string eventType) {
		if (!checkForEvent(eventType)) {
			return false;
		}
		_listeners.Remove(eventType);
		return true;
	}

	/// <summary>
	/// Also creates a missing list, so recordListener can index it straight afterward.
	/// </summary>
	private bool checkForListener(string eventType, GameObject listener) {
		if (!checkForEvent(eventType)) {
			recordEvent(eventType);
		}
		ArrayList list = _listeners[eventType] as ArrayList;
		foreach (EventListener l in list) {
			if (l.name == listener.GetInstanceID().ToString()) {
				return true;
			}
		}
		return false;
	}

	private bool recordListener(string eventType, GameObject listener, string function) {
		if (!checkForListener(eventType, listener)) {
			ArrayList list = _listeners[eventType] as ArrayList;
			EventListener thisListener = new EventListener();
			thisListener.name = listener.GetInstanceID().ToString();
			thisListener.listener = listener;
			thisListener.function = function;
			list.Add(thisListener);
			return true;
		}
		else {
			if (allowWarningOutputs) {
				Debug.LogWarning("Event Manager: Listener: " + listener.name + " is already in list for event: " + eventType);
			}
		}
		return false;
	}
}
