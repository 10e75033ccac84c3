// Stand-in for the Unity engine: only the members that src/ and example/ call, with Unity's meaning.
// The host (example/) builds the scene in GameObject.all, sets Input and Time and runs the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

	public class Object {
		public virtual string name { get; set; }
		bool destroyed;

		static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
		public static implicit operator bool(Object o) { return Alive(o); }
		public static bool operator ==(Object a, Object b) { return !Alive(a) && !Alive(b) || ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override string ToString() { return name; }

		/// <summary>
		/// Takes effect at once, removing the object from the scene and from its parent; Unity
		/// defers Destroy to the end of the frame.
		/// </summary>
		public static void Destroy(Object o) {
			if (!Alive(o)) return;
			o.destroyed = true;
			if (o is Component) ((Component)o).gameObject.components.Remove((Component)o);
			GameObject g = o as GameObject;
			if (ReferenceEquals(g, null)) return;
			GameObject.all.Remove(g);
			g.transform.parent = null;
			foreach (Transform t in g.transform) Destroy(t.gameObject);
			foreach (Component k in g.components) k.destroyed = true;
		}

		// Copies the object with its children and components; references inside the copy point at the copy.
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object {
			// The rotation argument is ignored and the copy's Awake waits for the host's next
			// frame; Unity applies the rotation and runs Awake inside Instantiate.
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = Copy(original as GameObject, map);
			copy.name = original.name + "(Clone)";
			copy.transform.localPosition = position;
			foreach (Object o in map.Values)
				if (o is MonoBehaviour) for (Type t = o.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						Object v = f.GetValue(o) as Object;
						if (!ReferenceEquals(v, null) && map.ContainsKey(v)) f.SetValue(o, map[v]);
					}
			return copy as T;
		}

		static GameObject Copy(GameObject g, Dictionary<Object, Object> map) {
			GameObject c = new GameObject(g.name);
			c.activeSelf = g.activeSelf;
			c.tag = g.tag;
			c.transform.localPosition = g.transform.localPosition;
			map[g] = c;
			map[g.transform] = c.transform;
			foreach (Component k in g.components)
				if (!(k is Transform)) {
					Component n = (Component)k.MemberwiseClone();
					n.gameObject = c;
					c.components.Add(n);
					map[k] = n;
				}
			foreach (Transform t in g.transform) Copy(t.gameObject, map).transform.parent = c.transform;
			return c;
		}
	}

	public class GameObject : Object {
		public static List<GameObject> all = new List<GameObject>();	// the loaded scene
		internal List<Component> components = new List<Component>();
		public Transform transform;
		public string tag = "Untagged";
		public bool activeSelf = true;

		public GameObject(string name) {
			this.name = name;
			transform = AddComponent<Transform>();
			all.Add(this);
		}
		public bool active {
			get { return activeSelf && (transform.parent == null || transform.parent.gameObject.active); }
			set { activeSelf = value; }
		}
		public static GameObject Find(string name) { return all.Find(g => g.name == name && g.active); }
		public Component GetComponent(string type) { return components.Find(c => c.GetType().Name == type); }
		public T GetComponent<T>() where T : Component { return (T)components.Find(c => c is T); }
		public T[] GetComponents<T>() where T : Component { return components.FindAll(c => c is T).ConvertAll(c => (T)c).ToArray(); }
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type) {
			Component c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			components.Add(c);
			return c;
		}
	}

	public class Component : Object {
		public GameObject gameObject;
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public string tag { get { return gameObject.tag; } }
		public Transform transform { get { return gameObject.transform; } }
		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
		/// <summary>
		/// Also searches inactive children, where Unity's default skips components on inactive
		/// objects.
		/// </summary>
		public T GetComponentInChildren<T>() where T : Component {
			T c = GetComponent<T>();
			foreach (Transform t in transform)
				if (c == null) c = t.GetComponentInChildren<T>();
			return c;
		}
	}

	public class Transform : Component, IEnumerable {
		Transform parentT;
		List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Quaternion rotation;

		public Transform parent {
			get { return parentT; }
			set {
				if (parentT != null) parentT.children.Remove(this);
				parentT = value;
				if (value != null) value.children.Add(this);
			}
		}
		/// <summary>
		/// Adds local positions up the chain, ignoring rotation and scale, which Unity applies for
		/// each parent.
		/// </summary>
		public Vector3 position { get { return parentT == null ? localPosition : parentT.position + localPosition; } }
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
	}

	public class Behaviour : Component { public bool enabled = true; }
	public class MonoBehaviour : Behaviour { }
	public class Rigidbody2D : Component { public Vector2 velocity; public float mass = 1; }
	public class DistanceJoint2D : Behaviour { }
	public class Sprite : Object { }
	public class SpriteRenderer : Component { public Sprite sprite; }
	public class TextMesh : Component { public string text; }
	public class Collider2D : Component { }

	public class Camera : Behaviour {
		/// <summary>
		/// Takes the first active object with a Camera and throws when there is none; Unity needs
		/// the MainCamera tag and returns null.
		/// </summary>
		public static Camera main { get { return GameObject.all.Find(g => g.active && g.GetComponent<Camera>()).GetComponent<Camera>(); } }
		// Screen points are world points: the camera looks at the plane z = 0 unscaled.
		public Ray ScreenPointToRay(Vector3 point) { return new Ray { origin = point }; }
	}

	public struct Ray { public Vector3 origin; }

	public struct RaycastHit2D {
		public Collider2D collider;
		public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
	}

	public static class Physics2D {
		// Hits the active collider, a unit square round its object, under the ray.
		public static RaycastHit2D GetRayIntersection(Ray ray) {
			foreach (GameObject g in GameObject.all.ToArray()) {
				Vector3 p = g.transform.position;
				if (g.active && g.GetComponent<Collider2D>() && Math.Abs(p.x - ray.origin.x) <= 0.5f && Math.Abs(p.y - ray.origin.y) <= 0.5f)
					return new RaycastHit2D { collider = g.GetComponent<Collider2D>() };
			}
			return new RaycastHit2D();
		}
	}

	public struct Vector2 {
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static Vector2 operator *(Vector2 v, float f) { return new Vector2(v.x * f, v.y * f); }
		public override string ToString() { return "(" + x + ", " + y + ")"; }
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public static Vector3 up { get { return new Vector3(0, 1, 0); } }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator *(Vector3 v, float f) { return new Vector3(v.x * f, v.y * f, v.z * f); }
		public override string ToString() { return "(" + x + ", " + y + ", " + z + ")"; }
	}

	public struct Quaternion { }

	public static class Input {
		public static Vector3 mousePosition;
		public static bool[] mouseHeld = new bool[3], mouseDown = new bool[3];
		public static Dictionary<string, float> axes = new Dictionary<string, float>();
		public static bool GetMouseButton(int button) { return mouseHeld[button]; }
		public static bool GetMouseButtonDown(int button) { return mouseDown[button]; }
		/// <summary>
		/// An axis never set reads 0; Unity throws for an axis missing from its input settings.
		/// </summary>
		public static float GetAxis(string name) { float v; axes.TryGetValue(name, out v); return v; }
	}

	public static class Time {
		public static float deltaTime, fixedDeltaTime = 0.02f, timeScale = 1;
	}

	public static class PlayerPrefs {
		public static SortedDictionary<string, object> saved = new SortedDictionary<string, object>();	// in memory
		public static int GetInt(string key) { object v; return saved.TryGetValue(key, out v) ? (int)v : 0; }
		public static string GetString(string key) { object v; return saved.TryGetValue(key, out v) ? (string)v : ""; }
		public static void SetInt(string key, int value) { saved[key] = value; }
		public static void SetString(string key, string value) { saved[key] = value; }
		public static void DeleteAll() { saved.Clear(); }
	}

	public static class Application {
		public static string loadedLevelName;
		public static int loadedLevel { get { return int.Parse(loadedLevelName); } }
		/// <summary>
		/// Only logs the name, where Unity loads the scene; the tests read these lines.
		/// </summary>
		public static void LoadLevel(string name) { Debug.Log("LoadLevel " + name); }
		public static void LoadLevel(int index) { LoadLevel("" + index); }
	}

	public static class Debug {
		public static void Log(object message) { Console.WriteLine(message); }
	}

	public static class Random {
		static System.Random random = new System.Random();
		public static int Range(int min, int max) { return random.Next(min, max); }
	}
}

namespace UnityEngine.UI {
	public class Button : Behaviour {
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
		public class ButtonClickedEvent {
			List<Action> calls = new List<Action>();
			public void AddListener(Action call) { calls.Add(call); }
			public void Invoke() { foreach (Action call in calls) call(); }
		}
	}
}
