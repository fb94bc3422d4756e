// A plain stand-in for the Unity engine, the host of the scripts in src/, which can't be had here.
// It holds only the types and members that src/ uses, named as in Unity, and draws nothing. The class
// Engine and the members marked "stand-in's own" are what the host program in example/ uses to
// register scenes and prefabs, feed taps and keys, and run frames.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public struct Vector3 {
		public float x, y, z;
		public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 right => new Vector3 (1, 0, 0);
		public static Vector3 up => new Vector3 (0, 1, 0);
		public static Vector3 operator + (Vector3 a, Vector3 b) => new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator - (Vector3 a, Vector3 b) => new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator * (Vector3 a, float f) => new Vector3 (a.x * f, a.y * f, a.z * f);
		public override string ToString () => string.Format (CultureInfo.InvariantCulture, "({0:0.00}, {1:0.00}, {2:0.00})", x, y, z);
	}

	public struct Quaternion {
		/// <summary>
		/// Here identity is the empty default value, while Unity's identity has w equal to 1.
		/// </summary>
		public static Quaternion identity => new Quaternion ();
	}

	public struct Color {
		public float r, g, b, a;
		public Color (float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
	}

	public class Object {
		public virtual string name { get; set; }

		/// <summary>
		/// Only a GameObject can be copied here and the rotation is ignored, while Unity copies any
		/// Object and applies the rotation.
		/// </summary>
		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation) {
			GameObject copy = ((GameObject)original).Copy (null);
			copy.name = original.name + "(Clone)";
			copy.transform.position = position;
			return copy;
		}

		// Takes effect at the end of the frame.
		public static void Destroy (Object obj) => Engine.doomed.Add (obj);
	}

	public class GameObject : Object {
		public string tag = "Untagged";
		public Transform transform;
		public bool activeSelf = true;
		internal List<Component> components = new List<Component> ();

		public GameObject (string name) {
			this.name = name;
			transform = new Transform { gameObject = this };
			Engine.objects.Add (this);
		}

		public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		/// <summary>
		/// Only sets the flag, while Unity also sends OnEnable or OnDisable and, on first
		/// activation, Awake.
		/// </summary>
		public void SetActive (bool value) => activeSelf = value;

		public T AddComponent<T> () where T : Component, new () => Attach (new T { gameObject = this });

		/// <summary>
		/// Awake comes at once even on an inactive object, whereas Unity holds it back until the
		/// object is first active.
		/// </summary>
		T Attach<T> (T component) where T : Component {
			components.Add (component);
			(component as MonoBehaviour)?.Call ("Awake");
			return component;
		}

		public T GetComponent<T> () where T : Component => components.OfType<T> ().FirstOrDefault ();

		/// <summary>
		/// A message that no component handles passes in silence, while Unity's default options log
		/// an error for want of a receiver.
		/// </summary>
		public void SendMessage (string methodName, object value = null) {
			foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour> ().ToList ())
				behaviour.Call (methodName, value);
		}

		public static GameObject Find (string name) => Engine.objects.FirstOrDefault (o => o.name == name && o.activeInHierarchy);

		internal GameObject Copy (Transform parent) {
			GameObject copy = new GameObject (name) { tag = tag, activeSelf = activeSelf };
			copy.transform.position = transform.position;
			copy.transform.localScale = transform.localScale;
			copy.transform.eulerAngles = transform.eulerAngles;
			copy.transform.parent = parent;
			foreach (Component component in components)
				copy.Attach (component.Clone (copy));
			foreach (Transform child in transform.children)
				child.gameObject.Copy (copy.transform);
			return copy;
		}
	}

	public class Component : Object {
		public GameObject gameObject;
		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public T GetComponent<T> () where T : Component => gameObject.GetComponent<T> ();
		public void SendMessage (string methodName, object value = null) => gameObject.SendMessage (methodName, value);

		internal Component Clone (GameObject to) {
			// This is a shallow copy, so references to objects in the copied hierarchy still point
			// at the originals, whereas Unity's Instantiate points them at the copies.
			Component clone = (Component)MemberwiseClone ();
			clone.gameObject = to;
			if (clone is MonoBehaviour behaviour)
				behaviour.started = false;
			return clone;
		}
	}

	public class Transform : Component {
		Vector3 worldPosition;
		Transform parentTransform;
		internal List<Transform> children = new List<Transform> ();
		public Vector3 localScale = new Vector3 (1, 1, 1);
		public Vector3 eulerAngles;

		// Moving a transform moves its children with it.
		public Vector3 position {
			get => worldPosition;
			set {
				Vector3 delta = value - worldPosition;
				worldPosition = value;
				foreach (Transform child in children)
					child.position = child.position + delta;
			}
		}

		public Transform parent {
			get => parentTransform;
			set {
				parentTransform?.children.Remove (this);
				parentTransform = value;
				value?.children.Add (this);
			}
		}

		public void Translate (Vector3 translation) => position = position + translation;
		public Transform FindChild (string name) => children.FirstOrDefault (c => c.name == name);
		public Transform GetChild (int index) => children [index];
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		internal bool started;

		public static void print (object message) => Console.WriteLine (message);

		internal void Call (string methodName, object value = null) {
			MethodInfo method = GetType ().GetMethod (methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			method?.Invoke (this, method.GetParameters ().Length == 0 ? null : new [] { value });
		}
	}

	// An orthographic camera: the screen is 800 by 480 points from its bottom left, 100 to a unit,
	// centred on the camera.
	public class Camera : Behaviour {
		public static Camera main => Engine.objects.Where (o => o.tag == "MainCamera" && o.activeInHierarchy)
			.Select (o => o.GetComponent<Camera> ()).FirstOrDefault (c => c != null);

		public Ray ScreenPointToRay (Vector3 position) => new Ray { origin = transform.position + new Vector3 (position.x / 100 - 4, position.y / 100 - 2.4f, 0) };

		public Vector3 WorldToScreenPoint (Vector3 position) {
			Vector3 local = position - transform.position;
			return new Vector3 ((local.x + 4) * 100, (local.y + 2.4f) * 100, local.z);
		}
	}

	public struct Ray {
		public Vector3 origin;
	}

	public struct RaycastHit {
		public Transform transform;
	}

	public static class Physics {
		// The ray runs along z, so it hits the nearest object whose box covers its x and y.
		public static bool Raycast (Ray ray, out RaycastHit hitInfo) {
			hitInfo = new RaycastHit ();
			foreach (GameObject o in Engine.objects.Where (o => o.activeInHierarchy).OrderBy (o => o.transform.position.z)) {
				BoxCollider box = o.GetComponent<BoxCollider> ();
				Vector3 offset = o.transform.position - ray.origin;
				// The box size is not scaled by the transform, unlike Unity, whose colliders scale
				// with it.
				if (box != null && box.enabled && Math.Abs (offset.x) * 2 <= box.size.x && Math.Abs (offset.y) * 2 <= box.size.y) {
					hitInfo.transform = o.transform;
					return true;
				}
			}
			return false;
		}
	}

	public class BoxCollider : Behaviour {
		public Vector3 size = new Vector3 (1, 1, 1);
	}

	// Every 2D collider is a unit square about its object.
	public class Collider2D : Behaviour {
		/// <summary>
		/// Here any two colliders exchange contact messages, while Unity sends them only when at
		/// least one of the pair has a Rigidbody2D.
		/// </summary>
		public bool isTrigger;
	}

	public class Collision2D {
		public GameObject gameObject;
	}

	public class TextMesh : Component {
		public string text = "";
	}

	public class SpriteRenderer : Component {
		public Color color = new Color (1, 1, 1);
	}

	public class AudioSource : Behaviour {
		public float volume = 1;
		/// <summary>
		/// Stays true until Stop, while in Unity isPlaying turns false once the clip has played
		/// out.
		/// </summary>
		public bool isPlaying;
		public void Play () => isPlaying = true;
		public void Stop () => isPlaying = false;
	}

	public class AnimationClip : Object {
	}

	public class Animation : Behaviour {
		public AnimationClip clip;
		public bool isPlaying;
		List<AnimationClip> clips = new List<AnimationClip> ();
		public void AddClip (AnimationClip clip, string newName) => clips.Add (new AnimationClip { name = newName });
		public AnimationClip GetClip (string name) => clips.Find (c => c.name == name);
		public void Play () => isPlaying = clip != null;
	}

	public enum KeyCode { Escape }

	public static class Input {
		public static Vector3 mousePosition;
		internal static bool tapped;
		internal static KeyCode? key;
		public static bool GetMouseButtonDown (int button) => button == 0 && tapped;
		public static bool GetKeyDown (KeyCode code) => key == code;
	}

	public static class Time {
		public static float deltaTime;
	}

	// Kept in a file in the working folder, so that progress outlives the program, as on a phone.
	public static class PlayerPrefs {
		const string path = "PlayerPrefs.txt";
		static Dictionary<string, int> prefs;

		static Dictionary<string, int> Prefs => prefs ??= File.Exists (path)
			? File.ReadAllLines (path).Select (l => l.Split ('=')).ToDictionary (p => p [0], p => int.Parse (p [1]))
			: new Dictionary<string, int> ();

		public static int GetInt (string key, int defaultValue = 0) => Prefs.TryGetValue (key, out int value) ? value : defaultValue;

		public static void SetInt (string key, int value) {
			Prefs [key] = value;
			File.WriteAllLines (path, Prefs.Select (p => p.Key + "=" + p.Value));
		}

		public static void DeleteAll () {
			prefs = new Dictionary<string, int> ();
			File.Delete (path);
		}
	}

	public static class Application {
		public static int loadedLevel;
		public static string loadedLevelName => Engine.scenes [loadedLevel].name;

		// Takes effect at the end of the frame.
		public static void LoadLevel (int index) => Engine.next = index;
		/// <summary>
		/// An unknown name gives index -1, which loads nothing and reports nothing; Unity logs an
		/// error instead.
		/// </summary>
		public static void LoadLevel (string name) => LoadLevel (Engine.scenes.FindIndex (s => s.name == name));
		public static void Quit () => Engine.quit = true;
		public static void OpenURL (string url) => Console.WriteLine ("OpenURL " + url);
	}

	public static class Resources {
		public static Object Load (string path) => Engine.prefabs.TryGetValue (path, out GameObject prefab) ? prefab : null;
	}

	// The stand-in's own: the scene, and what the host uses to run it.
	public static class Engine {
		public static List<GameObject> objects = new List<GameObject> ();
		public static bool quit;
		internal static List<Object> doomed = new List<Object> ();
		internal static List<(string name, Action build)> scenes = new List<(string name, Action build)> ();
		internal static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject> ();
		internal static int next = -1;
		static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)> ();

		// Scenes are registered in build order; build makes the scene's objects.
		public static void AddScene (string name, Action build) => scenes.Add ((name, build));

		// Takes a prefab out of the scene and serves it to Resources.Load under path.
		public static void AddPrefab (string path, GameObject prefab) {
			prefabs [path] = prefab;
			Remove (prefab);
		}

		public static void Tap (Vector3 screenPoint) {
			Input.mousePosition = screenPoint;
			Input.tapped = true;
		}

		public static void Press (KeyCode code) => Input.key = code;

		public static void Load (string name) => Load (scenes.FindIndex (s => s.name == name));

		// The old scene's behaviours get OnDestroy before the new scene is built.
		static void Load (int index) {
			foreach (MonoBehaviour behaviour in objects.SelectMany (o => o.components.OfType<MonoBehaviour> ()).ToList ())
				behaviour.Call ("OnDestroy");
			objects.Clear ();
			doomed.Clear ();
			touching.Clear ();
			next = -1;
			quit = false;
			Application.loadedLevel = index;
			scenes [index].build ();
		}

		// Start, then the 2D contacts, then Update, then what the frame destroyed or loaded.
		public static void Frame (float deltaTime) {
			Time.deltaTime = deltaTime;
			foreach (MonoBehaviour behaviour in Live ().Where (b => !b.started)) {
				behaviour.started = true;
				behaviour.Call ("Start");
			}
			Collide ();
			foreach (MonoBehaviour behaviour in Live ())
				if (behaviour.started && behaviour.enabled && behaviour.gameObject.activeInHierarchy)
					behaviour.Call ("Update");
			foreach (Object obj in doomed) {
				if (obj is GameObject gameObject) {
					gameObject.transform.parent = null;
					Remove (gameObject);
				}
				else
					((Component)obj).gameObject.components.Remove ((Component)obj);
			}
			doomed.Clear ();
			Input.tapped = false;
			Input.key = null;
			if (next >= 0)
				Load (next);
		}

		static List<MonoBehaviour> Live () => objects.Where (o => o.activeInHierarchy)
			.SelectMany (o => o.components.OfType<MonoBehaviour> ()).Where (b => b.enabled).ToList ();

		static void Remove (GameObject gameObject) {
			objects.Remove (gameObject);
			foreach (Transform child in gameObject.transform.children)
				Remove (child.gameObject);
		}

		// Colliders that begin to overlap get OnTriggerEnter2D, or OnCollisionEnter2D where neither is a trigger.
		static void Collide () {
			List<Collider2D> colliders = objects.Where (o => o.activeInHierarchy).Select (o => o.GetComponent<Collider2D> ())
				.Where (c => c != null && c.enabled).ToList ();
			HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)> ();
			for (int i = 0; i < colliders.Count; i++)
				for (int j = i + 1; j < colliders.Count; j++) {
					Collider2D a = colliders [i], b = colliders [j];
					Vector3 offset = a.transform.position - b.transform.position;
					if (Math.Abs (offset.x) >= 1 || Math.Abs (offset.y) >= 1)
						continue;
					now.Add ((a, b));
					if (touching.Contains ((a, b)))
						continue;
					if (a.isTrigger || b.isTrigger) {
						a.SendMessage ("OnTriggerEnter2D", b);
						b.SendMessage ("OnTriggerEnter2D", a);
					}
					else {
						a.SendMessage ("OnCollisionEnter2D", new Collision2D { gameObject = b.gameObject });
						b.SendMessage ("OnCollisionEnter2D", new Collision2D { gameObject = a.gameObject });
					}
				}
			touching = now;
		}
	}
}
