// Stand-in for the Unity engine (UnityEngine): objects, game objects, components, transforms and messages, run by Engine's frame loop.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace UnityEngine {

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Object {
		[NonSerialized] string m_Name;
		[NonSerialized] internal bool destroyed;

		[XmlIgnore]
		public string name {
			get { return this is Component c ? c.gameObject.name : m_Name; }
			set { if (this is Component c) c.gameObject.name = value; else m_Name = value; }
		}

		static bool IsNull(Object o) { return (object)o == null || o.destroyed; }
		public static bool operator ==(Object a, Object b) { return IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		public static Object Instantiate(Object original) {
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			return Engine.Copy(original, null, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			return Engine.Copy(original, position, rotation);
		}

		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		public static void Destroy(Object obj, float t) {
			if (!IsNull(obj)) Engine.ScheduleDestroy(obj, t);
		}

		public static void DontDestroyOnLoad(Object target) {
			Transform t = target is GameObject g ? g.transform : ((Component)target).transform;
			while (t.parentT != null) t = t.parentT;
			t.gameObject.keep = true;
		}
	}

	public sealed class GameObject : Object {
		[NonSerialized] internal readonly List<Component> components = new List<Component>();
		[NonSerialized] internal readonly List<IDisposable> disposables = new List<IDisposable>();
		[NonSerialized] internal bool isAsset, keep;
		[NonSerialized] bool active = true;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false) { Engine.roots.Add(transform); }

		internal GameObject(string name, bool asset) {
			this.name = name;
			isAsset = asset;
			// Every game object gets a RectTransform in this stub, unlike Unity, where only UI
			// objects have one and others get a plain Transform.
			transform = new RectTransform();
			transform.go = this;
			components.Add(transform);
		}

		public Transform transform { get; private set; }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy {
			get { return !destroyed && !isAsset && active && (transform.parentT == null || transform.parentT.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value) {
			if (active == value) return;
			active = value;
			Engine.Refresh(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type componentType) {
			Component c = Attach(componentType);
			if (c is Behaviour b) Engine.Refresh(b);
			return c;
		}

		internal Component Attach(Type type) {
			Component c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			return c;
		}

		public T GetComponent<T>() {
			foreach (Component c in components) if (c is T t) return t;
			return default(T);
		}

		internal Component GetComponent(Type type) { return components.Find(c => type.IsInstanceOfType(c)); }

		public T GetComponentInChildren<T>() {
			if (activeInHierarchy) {
				T self = GetComponent<T>();
				if (self != null) return self;
			}
			foreach (Transform child in transform.children) {
				T found = child.gameObject.GetComponentInChildren<T>();
				if (found != null) return found;
			}
			return default(T);
		}

		public void SendMessage(string methodName) { Send(methodName, new object[0], SendMessageOptions.RequireReceiver, false); }
		public void SendMessage(string methodName, object value) { Send(methodName, new[] { value }, SendMessageOptions.RequireReceiver, false); }
		public void SendMessage(string methodName, SendMessageOptions options) { Send(methodName, new object[0], options, false); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { Send(methodName, new[] { value }, options, false); }
		public void BroadcastMessage(string methodName) { Send(methodName, new object[0], SendMessageOptions.RequireReceiver, true); }
		public void BroadcastMessage(string methodName, object value) { Send(methodName, new[] { value }, SendMessageOptions.RequireReceiver, true); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { Send(methodName, new object[0], options, true); }
		public void BroadcastMessage(string methodName, object value, SendMessageOptions options) { Send(methodName, new[] { value }, options, true); }

		void Send(string methodName, object[] args, SendMessageOptions options, bool broadcast) {
			List<GameObject> targets = new List<GameObject>();
			if (broadcast) Engine.Collect(this, targets, true); else if (activeInHierarchy) targets.Add(this);
			bool received = false;
			foreach (GameObject g in targets) received |= Engine.Deliver(g, methodName, args);
			if (!received && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public static GameObject Find(string name) {
			string[] parts = name.Split('/');
			List<GameObject> all = new List<GameObject>();
			foreach (Transform root in Engine.roots) Engine.Collect(root.gameObject, all, true);
			GameObject found = all.Find(g => g.name == parts[0]);
			for (int i = 1; i < parts.Length && found != null; i++) {
				Transform child = found.transform.children.Find(c => c.name == parts[i] && c.gameObject.activeInHierarchy);
				found = child == null ? null : child.gameObject;
			}
			return found;
		}
	}

	public class Component : Object {
		[NonSerialized] internal GameObject go;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }

		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }

		public void SendMessage(string methodName) { go.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { go.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { go.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { go.SendMessage(methodName, value, options); }
		public void BroadcastMessage(string methodName) { go.BroadcastMessage(methodName); }
		public void BroadcastMessage(string methodName, object value) { go.BroadcastMessage(methodName, value); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { go.BroadcastMessage(methodName, options); }
		public void BroadcastMessage(string methodName, object value, SendMessageOptions options) { go.BroadcastMessage(methodName, value, options); }
	}

	public class Behaviour : Component {
		[SerializeField] bool m_Enabled = true;
		// awoken: Awake ran; isOn: OnEnable ran last (not OnDisable); started: Start ran
		[NonSerialized] internal bool awoken, isOn, started;

		public bool enabled {
			get { return m_Enabled; }
			set {
				if (m_Enabled == value) return;
				m_Enabled = value;
				Engine.Refresh(this);
			}
		}

		public bool isActiveAndEnabled { get { return m_Enabled && go.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour { }

	public class Transform : Component {
		[SerializeField] Vector3 m_LocalPosition;
		[SerializeField] Quaternion m_Rotation = Quaternion.identity;
		[NonSerialized] internal Transform parentT;
		[NonSerialized] internal readonly List<Transform> children = new List<Transform>();

		internal List<Transform> Siblings { get { return parentT != null ? parentT.children : Engine.roots; } }

		public Transform parent {
			get { return parentT; }
			set { SetParent(value); }
		}

		public void SetParent(Transform p) { SetParent(p, true); }

		public void SetParent(Transform p, bool worldPositionStays) {
			Vector3 world = position;
			Siblings.Remove(this);
			parentT = p;
			Siblings.Add(this);
			if (worldPositionStays) position = world;
			Engine.Refresh(gameObject);
		}

		public Transform Find(string path) {
			Transform t = this;
			foreach (string part in path.Split('/')) {
				t = t.children.Find(c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}

		public Transform FindChild(string path) { return Find(path); }

		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }

		public void SetAsFirstSibling() { SetSiblingIndex(0); }

		public void SetSiblingIndex(int index) {
			List<Transform> siblings = Siblings;
			siblings.Remove(this);
			siblings.Insert(Math.Clamp(index, 0, siblings.Count), this);
		}

		public Vector3 localPosition {
			get { return m_LocalPosition; }
			set { m_LocalPosition = value; }
		}

		public Vector3 position {
			// Only the parent's position is added here, unlike Unity, whose world position also
			// applies the parent's rotation and scale.
			get { return parentT == null ? m_LocalPosition : parentT.position + m_LocalPosition; }
			set { m_LocalPosition = parentT == null ? value : value - parentT.position; }
		}

		/// <summary>
		/// The rotation is stored on its own and never combined with the parent's, so a child does
		/// not turn with its parent as in Unity.
		/// </summary>
		public Quaternion rotation {
			get { return m_Rotation; }
			set { m_Rotation = value; }
		}

		public Vector3 eulerAngles {
			get { return m_Rotation.eulerAngles; }
			set { m_Rotation = Quaternion.Euler(value.x, value.y, value.z); }
		}
	}

	public class RectTransform : Transform { }

	// Unity's Collider is not a Behaviour; enabled is a plain switch here.
	public class BoxCollider : Component {
		[SerializeField] bool m_Enabled = true;
		public bool enabled {
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}
	}

	public class Camera : Behaviour {
		[SerializeField] float m_FieldOfView = 60f;
		public float fieldOfView {
			get { return m_FieldOfView; }
			set { m_FieldOfView = value; }
		}
	}

	public class MeshRenderer : Component {
		[SerializeField] Material m_Material;
		public Material material {
			get { return (object)m_Material != null ? m_Material : (m_Material = new Material()); }
			set { m_Material = value; }
		}
	}

	// Clips are art that is not here: each clip lasts 1 s. end holds "Clip:Method" pairs separated by commas;
	// when a clip with an entry has played, its method is sent to this object.
	public class Animator : Behaviour {
		public string end;
		[NonSerialized] string clip;
		[NonSerialized] float played;

		public void Play(string stateName) { Play(stateName, 0, 0f); }

		public void Play(string stateName, int layer, float normalizedTime) {
			clip = stateName;
			played = normalizedTime;
		}

		void Update() {
			if (clip == null) return;
			played += Time.deltaTime;
			if (played + 0.0001f < 1f) return;
			string finished = clip;
			clip = null;
			foreach (string pair in (end ?? string.Empty).Split(',')) {
				string[] kv = pair.Split(':');
				if (kv.Length == 2 && kv[0].Trim() == finished && kv[1].Trim().Length > 0) {
					gameObject.SendMessage(kv[1].Trim(), SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}

	// Prints what it plays instead of playing it.
	public class AudioSource : Behaviour {
		[SerializeField] AudioClip m_Clip;
		[SerializeField] float m_Volume = 1f;
		[SerializeField] bool m_Loop;
		[NonSerialized] bool playing;

		public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
		public float volume { get { return m_Volume; } set { m_Volume = value; } }
		public bool loop { get { return m_Loop; } set { m_Loop = value; } }
		public bool isPlaying { get { return playing; } }

		static string F(float v) { return v.ToString(CultureInfo.InvariantCulture); }

		public void Play() {
			playing = true;
			Debug.Log("Sound: play " + m_Clip?.name + " (volume " + F(m_Volume) + (m_Loop ? ", loop)" : ")"));
		}

		public void Stop() {
			if (!playing) return;
			playing = false;
			Debug.Log("Sound: stop " + m_Clip?.name);
		}

		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }

		public void PlayOneShot(AudioClip clip, float volumeScale) {
			Debug.Log("Sound: one-shot " + clip?.name + " (volume " + F(m_Volume * volumeScale) + ")");
		}
	}

	public class ScriptableObject : Object { }
	public class Sprite : Object { }
	public class Texture : Object { }
	public class Texture2D : Texture { }
	public class AudioClip : Object { }
	public class Material : Object {
		public Texture mainTexture;
	}

	public struct Vector3 {
		public float x, y, z;

		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
	}

	public struct Quaternion {
		public float x, y, z, w;

		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

		static Quaternion Mul(Quaternion a, Quaternion b) {
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
				a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		// Degrees; Unity's order: rotate about Z, then X, then Y.
		public static Quaternion Euler(float x, float y, float z) {
			double h = Math.PI / 360.0;
			Quaternion qx = new Quaternion((float)Math.Sin(x * h), 0, 0, (float)Math.Cos(x * h));
			Quaternion qy = new Quaternion(0, (float)Math.Sin(y * h), 0, (float)Math.Cos(y * h));
			Quaternion qz = new Quaternion(0, 0, (float)Math.Sin(z * h), (float)Math.Cos(z * h));
			return Mul(Mul(qy, qx), qz);
		}

		// Each angle in [0, 360).
		public Vector3 eulerAngles {
			get {
				double m02 = 2.0 * (x * z + y * w), m12 = 2.0 * (y * z - x * w), m22 = 1 - 2.0 * (x * x + y * y);
				double m10 = 2.0 * (x * y + z * w), m11 = 1 - 2.0 * (x * x + z * z);
				double m00 = 1 - 2.0 * (y * y + z * z), m20 = 2.0 * (x * z - y * w);
				double ax = Math.Asin(Math.Clamp(-m12, -1, 1)), ay, az;
				if (Math.Abs(m12) < 0.9999999) {
					ay = Math.Atan2(m02, m22);
					az = Math.Atan2(m10, m11);
				} else {
					ay = Math.Atan2(-m20, m00);
					az = 0;
				}
				return new Vector3(Deg(ax), Deg(ay), Deg(az));
			}
		}

		static float Deg(double rad) {
			// The angle is rounded to four decimals here, which Unity's eulerAngles does not do.
			double d = Math.Round(rad * 180.0 / Math.PI, 4) % 360.0;
			return (float)(d < 0 ? d + 360.0 : d == 0 ? 0 : d);
		}

		public static Quaternion Slerp(Quaternion a, Quaternion b, float t) {
			t = Math.Clamp(t, 0f, 1f);
			double dot = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
			if (dot < 0) {
				b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
				dot = -dot;
			}
			double wa = 1 - t, wb = t;
			if (dot < 0.9995) {
				double theta = Math.Acos(dot), sin = Math.Sin(theta);
				wa = Math.Sin((1 - t) * theta) / sin;
				wb = Math.Sin(t * theta) / sin;
			}
			Quaternion q = new Quaternion((float)(wa * a.x + wb * b.x), (float)(wa * a.y + wb * b.y), (float)(wa * a.z + wb * b.z), (float)(wa * a.w + wb * b.w));
			float n = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
			return new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
		}
	}

	public struct Color {
		public float r, g, b, a;

		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public Color(float r, float g, float b) : this(r, g, b, 1f) { }

		public static Color white { get { return new Color(1, 1, 1, 1); } }
	}

	public static class Time {
		public static float deltaTime { get { return Engine.FrameSeconds; } }
		public static float time { get { return (float)Engine.now; } }
	}

	public static class Random {
		static System.Random rng = new System.Random();

		/// <summary>
		/// A seed gives System.Random's sequence, not the one Unity would give for the same seed.
		/// </summary>
		public static void InitState(int seed) { rng = new System.Random(seed); }
		public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
		/// <summary>
		/// NextDouble is below 1, so max itself is never returned, unlike Unity, whose float Range
		/// can return max.
		/// </summary>
		public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }
	}

	public static class Debug {
		/// <summary>
		/// Log writes to Console.Out instead of Unity's console. LogError writes to the same stream
		/// with an "[error]" prefix.
		/// </summary>
		public static void Log(object message) { Console.Out.WriteLine(message); }
		public static void LogError(object message) { Console.Out.WriteLine("[error] " + message); }
	}

	public static class Application {
		public static void LoadLevel(string name) { Engine.pendingLoad = name; }
		/// <summary>
		/// Only prints the address; nothing is opened, unlike Unity.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
	}

	public static class Handheld {
		/// <summary>
		/// Only prints a line; the device does not vibrate, unlike Unity.
		/// </summary>
		public static void Vibrate() { Debug.Log("Handheld.Vibrate"); }
	}

	// Kept in a file outside the checkout (Engine.PlayerPrefsPath), one "type<TAB>key<TAB>value" entry a line, so a restart keeps progress.
	public static class PlayerPrefs {
		internal static Dictionary<string, object> values;

		static Dictionary<string, object> Values {
			get {
				if (values != null) return values;
				values = new Dictionary<string, object>();
				if (File.Exists(Engine.PlayerPrefsPath)) {
					foreach (string line in File.ReadAllLines(Engine.PlayerPrefsPath)) {
						string[] f = line.Split('\t');
						if (f.Length != 3) continue;
						string v = Unescape(f[2]);
						values[Unescape(f[1])] = f[0] == "i" ? int.Parse(v) : f[0] == "f" ? float.Parse(v, CultureInfo.InvariantCulture) : (object)v;
					}
				}
				return values;
			}
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }

		static string Unescape(string s) {
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++) {
				if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
				char c = s[++i];
				sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
			}
			return sb.ToString();
		}

		static void Set(string key, object value) {
			Values[key] = value;
			// Each Set rewrites the whole file at once, unlike Unity, which writes on Save or when
			// the application quits.
			Save();
		}

		static T Get<T>(string key, T defaultValue) { return Values.TryGetValue(key, out object v) && v is T t ? t : defaultValue; }

		public static int GetInt(string key) { return Get(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static float GetFloat(string key) { return Get(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static string GetString(string key) { return Get(key, ""); }
		public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
		public static void SetString(string key, string value) { Set(key, value); }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }

		public static void DeleteKey(string key) {
			Values.Remove(key);
			Save();
		}

		public static void DeleteAll() {
			Values.Clear();
			Save();
		}

		public static void Save() {
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, object> kv in Values) {
				string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
				string v = kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : kv.Value.ToString();
				lines.Add(type + "\t" + Escape(kv.Key) + "\t" + Escape(v));
			}
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(Engine.PlayerPrefsPath)));
			File.WriteAllLines(Engine.PlayerPrefsPath, lines);
		}
	}

	// Prints each call instead of calling into Java.
	public class AndroidJavaObject : IDisposable {
		readonly string className;

		public AndroidJavaObject(string className, params object[] args) { this.className = className; }

		public void Call(string methodName, params object[] args) {
			Debug.Log("Android: " + className + "." + methodName + "(" + string.Join(", ", args) + ")");
		}

		public T Call<T>(string methodName, params object[] args) {
			Call(methodName, args);
			// Results other than AndroidJavaObject come back as their type's default (0, false or
			// null), since nothing is called in Java.
			return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(className + "." + methodName) : default(T);
		}

		public T GetStatic<T>(string fieldName) {
			return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(className + "." + fieldName) : default(T);
		}

		/// <summary>
		/// Nothing is released here, unlike Unity, where Dispose frees the Java reference.
		/// </summary>
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject {
		public AndroidJavaClass(string className) : base(className) { }
	}
}
