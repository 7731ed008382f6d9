// Stand-in for the Unity engine: object lifetime, game objects, components, transforms and
// messages, as src/ uses them. It renders nothing and simulates no physics.
using System.Reflection;

#pragma warning disable CS0660, CS0661
namespace UnityEngine {
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Object {
		static int _nextId;
		int _id = ++_nextId;
		internal bool dead;
		public string name = "";

		public int GetInstanceID() { return _id; }

		// A destroyed object compares equal to null and converts to false, as in the engine.
		public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.dead; }
		public static bool operator ==(Object a, Object b) { return (!a || !b) ? (!a && !b) : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static void Destroy(Object obj) {
			if (obj) {
				obj.Kill();
			}
		}

		internal virtual void Kill() { dead = true; }

		public static void DontDestroyOnLoad(Object target) {
			GameObject go = target is Component c ? c.gameObject : target as GameObject;
			if (go) {
				go.transform.root.gameObject.kept = true;
			}
		}

		// Copies a prefab: its children and components, with references inside it pointed at the copies.
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = ((GameObject)original).CloneTree(null, map);
			foreach (Object o in map.Values) {
				for (Type t = o.GetType(); t != typeof(Object); t = t.BaseType) {
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						object v = f.GetValue(o);
						if (v is Object r && map.ContainsKey(r)) {
							f.SetValue(o, map[r]);
						} else if (v is Object[] list) {
							Array a = Array.CreateInstance(list.GetType().GetElementType(), list.Length);
							for (int i = 0; i < list.Length; i++) {
								a.SetValue(list[i] != null && map.ContainsKey(list[i]) ? map[list[i]] : list[i], i);
							}
							f.SetValue(o, a);
						}
					}
				}
			}
			copy.name = original.name + "(Clone)";
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			return copy;
		}

		public static Object FindObjectOfType(Type type) {
			Object[] found = FindObjectsOfType(type);
			return found.Length > 0 ? found[0] : null;
		}

		public static Object[] FindObjectsOfType(Type type) {
			List<Object> found = Engine.Live().SelectMany(g => g.components).Where(c => type.IsInstanceOfType(c)).ToList<Object>();
			Array a = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) {
				a.SetValue(found[i], i);
			}
			return (Object[])a;
		}

		internal Object Copy() {
			Object o = (Object)MemberwiseClone();
			o._id = ++_nextId;
			return o;
		}
	}

	public class GameObject : Object {
		internal List<Component> components = new List<Component>();
		internal bool active = true, kept;
		public Transform transform { get; private set; }

		public GameObject(string name) {
			this.name = name;
			transform = new Transform();
			transform.gameObject = this;
			components.Add(transform);
			Engine.objects.Add(this);
		}

		public GameObject() : this("New Game Object") {}

		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value) {
			if (active == value) {
				return;
			}
			active = value;
			foreach (GameObject g in Tree().Where(g => g.activeInHierarchy).ToList()) {
				foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList()) {
					Engine.Call(b, "OnEnable", null);
				}
			}
		}

		internal IEnumerable<GameObject> Tree() {
			return new[] { this }.Concat(transform.children.SelectMany(c => c.gameObject.Tree()));
		}

		public Component AddComponent(Type type) {
			Component c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			// The defaults the engine's serialization gives: "" for a public string, [] for a public array.
			foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public)) {
				if (f.GetValue(c) == null && f.FieldType == typeof(string)) {
					f.SetValue(c, "");
				} else if (f.GetValue(c) == null && f.FieldType.IsArray) {
					f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
				}
			}
			components.Add(c);
			if (activeInHierarchy && c is MonoBehaviour) {
				Engine.Call(c, "OnEnable", null);
			}
			return c;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) {
			bool received = false;
			foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToList()) {
				received |= Engine.Call(b, methodName, value);
			}
			if (!received && options == SendMessageOptions.RequireReceiver) {
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		internal override void Kill() {
			dead = true;
			if (transform.parent != null) {
				transform.parent.children.Remove(transform);
			}
			foreach (Component c in components.ToList()) {
				c.Kill();
			}
			foreach (Transform child in transform.children.ToList()) {
				Destroy(child.gameObject);
			}
		}

		internal GameObject CloneTree(Transform parent, Dictionary<Object, Object> map) {
			GameObject go = new GameObject(name);
			go.active = active;
			go.transform.SetParent(parent);
			go.transform.localPosition = transform.localPosition;
			go.transform.localEulerAngles = transform.localEulerAngles;
			go.transform.localScale = transform.localScale;
			map[this] = go;
			map[transform] = go.transform;
			foreach (Component c in components.Where(c => c != transform)) {
				Component k = c.Clone();
				k.gameObject = go;
				go.components.Add(k);
				map[c] = k;
			}
			foreach (Transform child in transform.children) {
				child.gameObject.CloneTree(go.transform, map);
			}
			return go;
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public Renderer renderer { get { return gameObject.renderer; } }
		public AudioSource audio { get { return gameObject.audio; } }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) {
			gameObject.SendMessage(methodName, value, options);
		}

		internal override void Kill() {
			dead = true;
			gameObject.components.Remove(this);
			if (this is MonoBehaviour) {
				Engine.Call(this, "OnDestroy", null);
			}
		}

		internal virtual Component Clone() { return (Component)Copy(); }
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		internal bool started;
	}

	public class Transform : Component {
		internal List<Transform> children = new List<Transform>();
		Vector3 _euler;
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Transform parent { get; private set; }
		public Transform root { get { return parent == null ? this : parent.root; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }

		public Vector3 position {
			get { return parent == null ? localPosition : parent.position + localPosition; }
			set { localPosition = parent == null ? value : value - parent.position; }
		}

		public Vector3 localEulerAngles {
			get { return _euler; }
			set { _euler = Quaternion.Euler(value).eulerAngles; }
		}

		public Quaternion rotation {
			get { return Quaternion.Euler(_euler); }
			set { _euler = value.eulerAngles; }
		}

		public void Rotate(Vector3 eulerAngles) { localEulerAngles = _euler + eulerAngles; }

		// Keeps the world position, as the engine does.
		public void SetParent(Transform newParent) {
			Vector3 world = position;
			if (parent != null) {
				parent.children.Remove(this);
			}
			parent = newParent;
			if (parent != null) {
				parent.children.Add(this);
			}
			position = world;
		}
	}
}
