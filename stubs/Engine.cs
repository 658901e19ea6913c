// Stand-in for the Unity engine's player loop (UnityEngine.Engine is not Unity's): frames, lifecycle calls, copies, destroys, scene loads, and the host's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	public static class Engine {
		/// <summary>
		/// Every frame moves the clock by this fixed step in this stub, while Unity's frame time
		/// varies from frame to frame.
		/// </summary>
		public const float FrameSeconds = 0.02f;
		const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static readonly List<Transform> roots = new List<Transform>();
		internal static readonly List<Action> resetters = new List<Action>();
		internal static double now;
		internal static string pendingLoad;
		static bool holding, paused;
		static readonly List<Object> pending = new List<Object>();
		static readonly List<KeyValuePair<Object, double>> delayed = new List<KeyValuePair<Object, double>>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly Dictionary<string, MethodInfo> lifecycle = new Dictionary<string, MethodInfo>();
		static readonly Dictionary<string, List<MethodInfo>> receivers = new Dictionary<string, List<MethodInfo>>();
		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
		static string prefsPath, resourcesPath;

		public static IList<GameObject> Roots { get { return roots.Select(t => t.gameObject).ToList(); } }

		public static string PlayerPrefsPath {
			get {
				return prefsPath ?? (prefsPath = Env("PLAYERPREFS_PATH")
					?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "horror-escape", "PlayerPrefs.txt"));
			}
			set {
				prefsPath = value;
				PlayerPrefs.values = null;
			}
		}

		public static string ResourcesPath {
			get { return resourcesPath ?? (resourcesPath = Env("RESOURCES_PATH") ?? Path.Combine(AppContext.BaseDirectory, "Resources")); }
			set {
				resourcesPath = value;
				Resources.cache.Clear();
			}
		}

		static string Env(string name) {
			string v = Environment.GetEnvironmentVariable(name);
			return string.IsNullOrEmpty(v) ? null : v;
		}

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		// No frame runs while the app is in the background (between Pause(true) and Pause(false)).
		public static void RunFrame() {
			if (paused) return;
			now += FrameSeconds;
			// Only Start and Update run each frame in this stub; Unity also calls FixedUpdate and
			// LateUpdate and runs coroutines, which never run here.
			foreach (Behaviour b in Behaviours()) {
				if (!b.started && !b.destroyed && b.enabled && b.gameObject.activeInHierarchy) {
					b.started = true;
					Call(b, "Start");
				}
			}
			foreach (Behaviour b in Behaviours()) {
				if (b.started && !b.destroyed && b.enabled && b.gameObject.activeInHierarchy) Call(b, "Update");
			}
			EndOfFrame();
		}

		public static void Wait(float seconds) {
			for (int i = (int)Math.Round(seconds / FrameSeconds); 0 < i; i--) RunFrame();
		}

		public static bool Tap(GameObject target) {
			if (target == null || !target.activeInHierarchy) return false;
			TouchScript.Gestures.TapGesture gesture = target.GetComponent<TouchScript.Gestures.TapGesture>();
			BoxCollider collider = target.GetComponent<BoxCollider>();
			if (gesture == null || !gesture.enabled || (collider != null && !collider.enabled)) return false;
			Guard(gesture.Raise);
			return true;
		}

		public static void Pause(bool paused) {
			Engine.paused = paused;
			foreach (Behaviour b in Behaviours()) {
				if (b.gameObject.activeInHierarchy) Call(b, "OnApplicationPause", paused);
			}
		}

		public static void See(GameObject target) {
			if (!target.activeInHierarchy) return;
			foreach (Behaviour b in target.components.OfType<Behaviour>().ToList()) Call(b, "OnBecameVisible");
		}

		// Empties the world: no callbacks run. PlayerPrefs are kept.
		public static void Reset() {
			foreach (Transform root in roots.ToList()) Kill(root.gameObject);
			roots.Clear();
			pending.Clear();
			delayed.Clear();
			scenes.Clear();
			Resources.cache.Clear();
			pendingLoad = null;
			holding = paused = false;
			now = 0;
			GooglePlayConnection.State = GPConnectionState.STATE_DISCONNECTED;
			foreach (Action reset in resetters) reset();
		}

		public static void SetMember(object target, string name, object value) {
			MemberInfo m = Member(target.GetType(), name);
			if (m is FieldInfo f) f.SetValue(target, ConvertTo(value, f.FieldType));
			else ((PropertyInfo)m).SetValue(target, ConvertTo(value, ((PropertyInfo)m).PropertyType));
		}

		internal static MemberInfo Member(Type type, string name) {
			for (Type t = type; t != null; t = t.BaseType) {
				MemberInfo m = (MemberInfo)t.GetField(name, Members) ?? t.GetProperty(name, Members);
				if (m != null) return m;
			}
			throw new MissingMemberException(type.Name, name);
		}

		internal static object ConvertTo(object value, Type type) {
			if (value == null || type.IsInstanceOfType(value)) return value;
			if (type.IsEnum) return Enum.Parse(type, value.ToString());
			return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
		}

		// A type of that simple name among the loaded assemblies.
		internal static Type FindType(string name, Type baseType) {
			string key = baseType.Name + ":" + name;
			if (types.TryGetValue(key, out Type found)) return found;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies()) {
				Type[] all;
				try { all = a.GetTypes(); } catch (ReflectionTypeLoadException e) { all = e.Types.Where(t => t != null).ToArray(); }
				found = all.FirstOrDefault(t => t.Name == name && baseType.IsAssignableFrom(t) && !t.IsAbstract);
				if (found != null) return types[key] = found;
			}
			return null;
		}

		// Runs engine-called game code as Unity does: an exception is logged and the loop goes on.
		internal static void Guard(Action action) {
			try {
				action();
			} catch (Exception e) {
				while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
				string at = (e.StackTrace ?? string.Empty).Split('\n')[0].Trim();
				Debug.LogError(e.GetType().Name + ": " + e.Message + " " + at);
			}
		}

		// Awake, OnEnable, Start, Update, ... : private or public, on the type or a base.
		internal static void Call(Behaviour b, string method, params object[] args) {
			string key = b.GetType().FullName + ":" + method + ":" + args.Length;
			if (!lifecycle.TryGetValue(key, out MethodInfo m)) {
				for (Type t = b.GetType(); m == null && t != null; t = t.BaseType) {
					m = t.GetMethods(Members).FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length);
				}
				lifecycle[key] = m;
			}
			if (m != null) Guard(() => m.Invoke(b, args));
		}

		internal static bool Deliver(GameObject g, string method, object[] args) {
			bool received = false;
			foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList()) {
				foreach (MethodInfo m in Receivers(b.GetType(), method, args.Length == 1)) {
					received = true;
					ParameterInfo[] ps = m.GetParameters();
					Guard(() => m.Invoke(b, ps.Length == 0 ? null : new[] { ConvertTo(args[0], ps[0].ParameterType) }));
				}
			}
			return received;
		}

		static List<MethodInfo> Receivers(Type type, string method, bool withValue) {
			string key = type.FullName + ":" + method + ":" + withValue;
			if (receivers.TryGetValue(key, out List<MethodInfo> list)) return list;
			list = new List<MethodInfo>();
			for (Type t = type; t != null; t = t.BaseType) {
				foreach (MethodInfo m in t.GetMethods(Members)) {
					int n = m.GetParameters().Length;
					if (m.Name == method && !m.IsGenericMethod && (n == 0 || (withValue && n == 1))
						&& !list.Any(x => x.GetBaseDefinition() == m.GetBaseDefinition())) list.Add(m);
				}
			}
			return receivers[key] = list;
		}

		// Depth first, parents first; activeOnly skips inactive objects and their children.
		internal static void Collect(GameObject g, List<GameObject> list, bool activeOnly) {
			if (activeOnly && !g.activeInHierarchy) return;
			list.Add(g);
			foreach (Transform child in g.transform.children.ToList()) Collect(child.gameObject, list, activeOnly);
		}

		static List<Behaviour> Behaviours() {
			List<GameObject> all = new List<GameObject>();
			foreach (Transform root in roots.ToList()) Collect(root.gameObject, all, false);
			return all.SelectMany(g => g.components.OfType<Behaviour>()).ToList();
		}

		// Brings a behaviour's Awake/OnEnable/OnDisable in step with its object's state.
		internal static void Refresh(Behaviour b) {
			if (holding || b.destroyed) return;
			if (!b.awoken && b.gameObject.activeInHierarchy) {
				b.awoken = true;
				Call(b, "Awake");
			}
			bool on = b.enabled && b.gameObject.activeInHierarchy;
			if (on != b.isOn) {
				b.isOn = on;
				Call(b, on ? "OnEnable" : "OnDisable");
			}
		}

		internal static void Refresh(GameObject g) {
			if (holding) return;
			List<GameObject> all = new List<GameObject>();
			Collect(g, all, false);
			foreach (GameObject x in all) foreach (Behaviour b in x.components.OfType<Behaviour>().ToList()) Refresh(b);
		}

		// Instantiate: a deep copy at the root with the fields Unity serializes; references into the copied tree point at the copy.
		internal static Object Copy(Object original, Vector3? position, Quaternion? rotation) {
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = CopyTree(source, null, map);
			foreach (KeyValuePair<Object, Object> pair in map) {
				if (!(pair.Key is Component)) continue;
				for (Type t = pair.Key.GetType(); t != typeof(Object); t = t.BaseType) {
					foreach (FieldInfo f in t.GetFields(Members)) {
						// Only primitives, enums, strings, Vector3, Quaternion, Color and Object
						// references, alone or in arrays and Lists, are copied in this stub.
						// Fields of other types, such as Vector2 or a [Serializable] class, keep
						// the new component's defaults, whereas Unity copies them.
						if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && Copyable(f.FieldType)) {
							f.SetValue(pair.Value, CopyValue(f.GetValue(pair.Key), map));
						}
					}
				}
			}
			copy.name = source.name + "(Clone)";
			copy.transform.localPosition = position ?? source.transform.position;
			copy.transform.rotation = rotation ?? source.transform.rotation;
			roots.Add(copy.transform);
			Refresh(copy);
			return map[original];
		}

		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map) {
			GameObject copy = new GameObject(source.name, false);
			if (!source.activeSelf) copy.SetActive(false);
			map[source] = copy;
			map[source.transform] = copy.transform;
			foreach (Component c in source.components) if (!(c is Transform)) map[c] = copy.Attach(c.GetType());
			if (parent != null) {
				copy.transform.parentT = parent;
				parent.children.Add(copy.transform);
			}
			foreach (Transform child in source.transform.children) CopyTree(child.gameObject, copy.transform, map);
			return copy;
		}

		static bool Plain(Type t) {
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(Vector3) || t == typeof(Quaternion) || t == typeof(Color) || typeof(Object).IsAssignableFrom(t);
		}

		static bool Copyable(Type t) {
			if (t.IsArray) return Plain(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Plain(t.GetGenericArguments()[0]);
			return Plain(t);
		}

		static object CopyValue(object value, Dictionary<Object, Object> map) {
			if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
			if (value is Array a) {
				Array array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) array.SetValue(CopyValue(a.GetValue(i), map), i);
				return array;
			}
			if (value is IList l) {
				IList list = (IList)Activator.CreateInstance(value.GetType());
				foreach (object x in l) list.Add(CopyValue(x, map));
				return list;
			}
			return value;
		}

		internal static void ScheduleDestroy(Object obj, float t) {
			if (t <= 0) pending.Add(obj);
			else delayed.Add(new KeyValuePair<Object, double>(obj, now + t));
		}

		static void EndOfFrame() {
			List<KeyValuePair<Object, double>> due = delayed.Where(d => d.Value <= now + 0.0001).ToList();
			foreach (KeyValuePair<Object, double> d in due) {
				delayed.Remove(d);
				DestroyNow(d.Key);
			}
			while (pending.Count > 0) {
				Object obj = pending[0];
				pending.RemoveAt(0);
				DestroyNow(obj);
			}
			if (pendingLoad == null) return;
			string name = pendingLoad;
			pendingLoad = null;
			foreach (Transform root in roots.ToList()) if (!root.gameObject.keep) DestroyNow(root.gameObject);
			if (!scenes.TryGetValue(name, out Action build)) {
				Debug.LogError("Scene '" + name + "' is not registered");
				return;
			}
			holding = true;
			try {
				build();
			} finally {
				holding = false;
			}
			foreach (Transform root in roots.ToList()) Refresh(root.gameObject);
		}

		static void DestroyNow(Object obj) {
			if (obj.destroyed) return;
			if (obj is GameObject g) {
				List<GameObject> all = new List<GameObject>();
				Collect(g, all, false);
				List<Behaviour> behaviours = all.SelectMany(x => x.components.OfType<Behaviour>()).ToList();
				foreach (Behaviour b in behaviours) {
					if (b.isOn) {
						b.isOn = false;
						Call(b, "OnDisable");
					}
				}
				foreach (Behaviour b in behaviours) if (b.awoken) Call(b, "OnDestroy");
				g.transform.Siblings.Remove(g.transform);
				Kill(g);
			} else if (obj is Component c) {
				if (c is Behaviour b) {
					if (b.isOn) {
						b.isOn = false;
						Call(b, "OnDisable");
					}
					if (b.awoken) Call(b, "OnDestroy");
				}
				// Destroying a Transform removes it here, unlike Unity, which refuses it with an
				// error and keeps the component.
				c.gameObject.components.Remove(c);
				c.destroyed = true;
			} else {
				obj.destroyed = true;
			}
		}

		static void Kill(GameObject g) {
			List<GameObject> all = new List<GameObject>();
			Collect(g, all, false);
			foreach (GameObject x in all) {
				x.destroyed = true;
				foreach (Component c in x.components) c.destroyed = true;
				foreach (IDisposable d in x.disposables) Guard(d.Dispose);
				x.disposables.Clear();
			}
		}
	}
}
