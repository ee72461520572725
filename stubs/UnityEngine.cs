// stand-in for the Unity engine: what the scripts, example and tests call, and the frame loop
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine {
	public static class Engine {
		public static List<GameObject> scene = new(), dead = new();
		public static List<string> gui = new(), log = new();
		public static Vector3? click;
		class Routine { public IEnumerator e; public float wake; }
		static List<Routine> routines = new();
		static HashSet<(Collider, Collider)> touching = new();

		public static void Reset () {
			scene.Clear(); dead.Clear(); log.Clear(); routines.Clear(); touching.Clear();
			click = null; Input.axes.Clear(); Input.down.Clear();
			Time.time = 0; Time.timeScale = 1; AudioListener.pause = false; AppLovin.initialized = false;
			Screen.width = 1024; Screen.height = 768;
			PlayerPrefs.Load();
		}

		static List<T> Live<T> () => scene.Where(g => g.active).SelectMany(g => g.components.OfType<T>()).ToList();

		public static void Frame (float seconds) {
			Time.deltaTime = seconds * Time.timeScale;
			Time.time += Time.deltaTime;
			foreach (MonoBehaviour b in Live<MonoBehaviour>()) if (!b.started) {
				b.started = true;
				b.Call("Awake");
				if (b.Call("Start") is IEnumerator e) Step(new Routine { e = e });
			}
			// Velocity is only added each frame, with no gravity and no push-back on contact,
			// whereas a Unity Rigidbody falls under gravity by default and is separated from what
			// it hits.
			foreach (Rigidbody r in Live<Rigidbody>()) r.transform.position += r.velocity * Time.deltaTime;
			List<Collider> cs = Live<Collider>();
			// Every pair of active colliders within the sum of their radii gets the callbacks,
			// while Unity sends collision and trigger messages only when a Rigidbody is involved.
			for (int i = 0; i < cs.Count; i++) for (int j = i + 1; j < cs.Count; j++) {
				Collider a = cs[i], b = cs[j];
				if (Vector3.Distance(a.transform.position, b.transform.position) > a.radius + b.radius) touching.Remove((a, b));
				else if (touching.Add((a, b))) { Touch(a, b); Touch(b, a); }
			}
			foreach (MonoBehaviour b in Live<MonoBehaviour>()) if (b.started) b.Call("Update");
			foreach (Routine r in routines.ToList()) if (Time.time >= r.wake) Step(r);
			gui.Clear();
			// OnGUI runs once a frame here; Unity may call it several times per frame, once per
			// GUI event.
			foreach (MonoBehaviour b in Live<MonoBehaviour>()) b.Call("OnGUI");
			click = null;
			Input.down.Clear();
			foreach (GameObject g in dead) Remove(g);
			dead.Clear();
		}

		static void Step (Routine r) {
			routines.Remove(r);
			if (r.e.MoveNext()) { r.wake = Time.time + (r.e.Current is WaitForSeconds w ? w.seconds : 0); routines.Add(r); }
		}

		static void Touch (Collider a, Collider b) {
			foreach (MonoBehaviour m in a.gameObject.components.OfType<MonoBehaviour>())
				if (a.isTrigger || b.isTrigger) m.Call("OnTriggerEnter", b);
				else m.Call("OnCollisionEnter", new Collision { transform = b.transform });
		}

		static void Remove (GameObject g) {
			scene.Remove(g);
			foreach (Transform t in g.transform) Remove(t.gameObject);
		}

		internal static GameObject Copy (GameObject g, Vector3 offset) {
			GameObject c = new(g.name) { tag = g.tag, active = g.active };
			c.transform.position = g.transform.position + offset;
			foreach (Component k in g.components) if (!(k is Transform)) {
				Component n = k.Copy();
				n.gameObject = c;
				c.components.Add(n);
			}
			foreach (Transform t in g.transform) c.transform.children.Add(Copy(t.gameObject, offset).transform);
			return c;
		}
	}

	public class Object {
		public string name;
		/// <summary>
		/// Only game objects can be destroyed here, since the cast throws for a component, which
		/// Unity would remove from its object.
		/// </summary>
		public static void Destroy (Object o) { Engine.dead.Add((GameObject)o); }
		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation) {
			GameObject g = original as GameObject ?? ((Component)original).gameObject;
			GameObject c = Engine.Copy(g, position - g.transform.position);
			c.transform.rotation = rotation;
			// The copy is always active, whereas Unity gives it the original's active state.
			c.active = true;
			return original is GameObject ? c : c.transform;
		}
	}

	public class GameObject : Object {
		public string tag = "Untagged";
		public bool active = true;
		public Transform transform;
		public List<Component> components = new();
		public GameObject (string name) {
			this.name = name;
			transform = AddComponent<Transform>();
			Engine.scene.Add(this);
		}
		public T AddComponent<T> () where T : Component, new() {
			T c = new T { gameObject = this };
			components.Add(c);
			return c;
		}
		public Component GetComponent (Type type) => components.Find(type.IsInstanceOfType);
		public static GameObject Find (string name) => Engine.scene.Find(g => g.active && g.name == name);
	}

	public class Component : Object {
		public GameObject gameObject;
		public Transform transform => gameObject.transform;
		public new string name => gameObject.name;
		public string tag => gameObject.tag;
		public bool active { get => gameObject.active; set => gameObject.active = value; }
		public Rigidbody rigidbody => (Rigidbody)GetComponent(typeof(Rigidbody));
		public GUITexture guiTexture => (GUITexture)GetComponent(typeof(GUITexture));
		public Component GetComponent (Type type) => gameObject.GetComponent(type);
		/// <summary>
		/// Inactive children are searched too; Unity's form that takes only a type skips them.
		/// </summary>
		public Component[] GetComponentsInChildren (Type type) {
			List<Component> found = gameObject.components.FindAll(type.IsInstanceOfType);
			foreach (Transform t in transform) found.AddRange(t.GetComponentsInChildren(type));
			return found.ToArray();
		}
		internal Component Copy () => (Component)MemberwiseClone();
	}

	public class Transform : Component, IEnumerable {
		Vector3 at;
		public Vector3 position { get => at; set { foreach (Transform t in children) t.position += value - at; at = value; } }
		public Quaternion rotation;
		public List<Transform> children = new();
		public IEnumerator GetEnumerator () => children.GetEnumerator();
		public void Translate (Vector3 v) { position += rotation * v; }
		public void LookAt (Vector3 target) {
			Vector3 d = target - position;
			float yaw = MathF.Atan2(d.x, d.z) / 2, pitch = MathF.Atan2(-d.y, MathF.Sqrt(d.x * d.x + d.z * d.z)) / 2;
			float cy = MathF.Cos(yaw), sy = MathF.Sin(yaw), cp = MathF.Cos(pitch), sp = MathF.Sin(pitch);
			rotation = new Quaternion { x = cy * sp, y = sy * cp, z = -sy * sp, w = cy * cp };
		}
	}

	public class MonoBehaviour : Component {
		internal bool started;
		/// <summary>
		/// Only public methods are found, while Unity also calls private message methods such as
		/// Update.
		/// </summary>
		internal object Call (string method, params object[] args) => GetType().GetMethod(method)?.Invoke(this, args);
	}

	public class Rigidbody : Component {
		public Vector3 velocity;
		public float mass = 1;
		public void AddRelativeForce (Vector3 force) { velocity += transform.rotation * force * (Time.fixedDeltaTime / mass); }
	}

	public class Collider : Component {
		public float radius = 0.5f;
		public bool isTrigger;
	}

	public class Collision { public Transform transform; }
	public class GUITexture : Component { public Rect pixelInset; }
	public class AudioClip : Object { }

	public class AudioSource : Component {
		public AudioClip clip;
		public void Play () { Engine.log.Add("music " + clip.name + " playing"); }
		public void Pause () { Engine.log.Add("music " + clip.name + " paused"); }
		public static void PlayClipAtPoint (AudioClip clip, Vector3 position) { Engine.log.Add("sound " + clip.name); }
	}

	public static class AudioListener { public static bool pause; }
	public static class Application { public static int targetFrameRate; }
	public static class Screen { public static int width, height; }
	public static class Time { public static float deltaTime, time, timeScale = 1, fixedDeltaTime = 0.02f; }

	public static class Random {
		static System.Random random = new();
		public static int Range (int min, int max) => random.Next(min, max);
	}

	public static class Input {
		public static Dictionary<string, float> axes = new();
		public static HashSet<string> down = new();
		public static float GetAxis (string name) => axes.TryGetValue(name, out float v) ? v : 0;
		public static bool GetButtonDown (string name) => down.Contains(name);
	}

	public static class PlayerPrefs {
		static Dictionary<string, int> prefs = new();
		internal static void Load () {
			prefs.Clear();
			if (File.Exists("playerprefs.txt")) foreach (string[] p in File.ReadAllLines("playerprefs.txt").Select(l => l.Split('='))) prefs[p[0]] = int.Parse(p[1]);
		}
		public static bool HasKey (string key) => prefs.ContainsKey(key);
		public static int GetInt (string key) => prefs.TryGetValue(key, out int v) ? v : 0;
		public static void SetInt (string key, int value) { prefs[key] = value; }
		public static void Save () { File.WriteAllLines("playerprefs.txt", prefs.Select(p => p.Key + "=" + p.Value)); }
	}

	public static class GUI {
		public static Color color;
		public static void Box (Rect r, string text, GUIStyle style) => Draw("Box", r, text, style);
		public static void Label (Rect r, string text, GUIStyle style) => Draw("Label", r, text, style);
		public static bool Button (Rect r, string text, GUIStyle style) {
			Draw("Button", r, text, style);
			return Engine.click is Vector3 c && c.x >= r.x && c.x < r.x + r.width && c.y >= r.y && c.y < r.y + r.height;
		}
		static void Draw (string kind, Rect r, string text, GUIStyle style) { Engine.gui.Add($"gui {kind} {style.name} {r.x:0},{r.y:0},{r.width:0},{r.height:0} {text}"); }
	}

	public class GUIStyle { public string name; public int fontSize; }
	public struct Color { public float a; }
	public class WaitForSeconds { public float seconds; public WaitForSeconds (float seconds) { this.seconds = seconds; } }

	public struct Rect {
		public float x, y, width, height;
		public Rect (float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero = new(), up = new(0, 1, 0), forward = new(0, 0, 1);
		public static Vector3 operator + (Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator - (Vector3 a, Vector3 b) => a + b * -1;
		public static Vector3 operator * (Vector3 a, float f) => new(a.x * f, a.y * f, a.z * f);
		public static Vector3 Cross (Vector3 a, Vector3 b) => new(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		public static float Distance (Vector3 a, Vector3 b) { Vector3 d = a - b; return MathF.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z); }
		public override string ToString () => $"{x:0.0},{y:0.0},{z:0.0}";
	}

	public struct Quaternion {
		public float x, y, z, w;
		public static Vector3 operator * (Quaternion q, Vector3 v) {
			Vector3 u = new(q.x, q.y, q.z);
			return v + Vector3.Cross(u, Vector3.Cross(u, v) + v * q.w) * 2;
		}
	}
}
