// Stand-in for Unity's Resources loading (UnityEngine.Resources): data assets as XML, prefabs as small XML trees, sprite sheets as name lists, blank art.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace UnityEngine {

	// Files under Engine.ResourcesPath: X.asset (a ScriptableObject, root element = type name, read with XmlSerializer),
	// X.prefab (<GameObject name=".." active=".."> with component elements and child GameObjects), X.sprites (one name a line).
	// Every result is cached, so every caller sees the same object, as in Unity.
	public static class Resources {
		internal static readonly Dictionary<string, object> cache = new Dictionary<string, object>();

		static object Cached(string key, Func<object> load) {
			if (!cache.TryGetValue(key, out object value)) cache[key] = value = load();
			return value;
		}

		static string FullPath(string path) { return Path.Combine(Engine.ResourcesPath, path); }

		// Without a type: a data asset, a prefab, or the art under Background/ (textures).
		public static Object Load(string path) {
			if (path.StartsWith("Background/") && !File.Exists(FullPath(path + ".prefab"))) return Load<Texture2D>(path);
			return (Object)Cached(path, () => File.Exists(FullPath(path + ".asset")) ? LoadAsset(FullPath(path + ".asset"))
				: File.Exists(FullPath(path + ".prefab")) ? LoadPrefab(FullPath(path + ".prefab")) : null);
		}

		public static T Load<T>(string path) where T : Object {
			if (typeof(T) != typeof(Texture2D) && typeof(T) != typeof(AudioClip)) return Load(path) as T;
			// Art is not here: a blank placeholder named after the path.
			return (T)Cached(typeof(T).Name + ":" + path, () => {
				T blank = (T)Activator.CreateInstance(typeof(T));
				blank.name = Path.GetFileName(path);
				return blank;
			});
		}

		public static T[] LoadAll<T>(string path) where T : Object {
			if (typeof(T) != typeof(Sprite)) return new T[0];
			return (T[])Cached("sprites:" + path, () => !File.Exists(FullPath(path + ".sprites")) ? new Sprite[0]
				: File.ReadAllLines(FullPath(path + ".sprites")).Select(l => l.Trim()).Where(l => l.Length > 0).Select(n => new Sprite { name = n }).ToArray());
		}

		static Object LoadAsset(string file) {
			using (XmlReader reader = XmlReader.Create(file)) {
				reader.MoveToContent();
				Object asset = (Object)new XmlSerializer(Engine.FindType(reader.LocalName, typeof(ScriptableObject))).Deserialize(reader);
				asset.name = Path.GetFileNameWithoutExtension(file);
				return asset;
			}
		}

		// A prefab is an asset: not in the scene, no lifecycle calls, ready to be instantiated.
		static Object LoadPrefab(string file) {
			List<KeyValuePair<Component, XElement>> members = new List<KeyValuePair<Component, XElement>>();
			GameObject root = Build(XDocument.Load(file).Root, null, members);
			foreach (KeyValuePair<Component, XElement> pair in members) {
				foreach (XAttribute a in pair.Value.Attributes()) {
					MemberInfo m = Engine.Member(pair.Key.GetType(), a.Name.LocalName);
					Type type = m is FieldInfo f ? f.FieldType : ((PropertyInfo)m).PropertyType;
					Transform target = a.Value == "" || a.Value == "." ? root.transform : root.transform.Find(a.Value);
					object value = a.Value;
					if (type == typeof(GameObject)) value = target == null ? null : target.gameObject;
					else if (typeof(Component).IsAssignableFrom(type)) value = target == null ? null : target.gameObject.GetComponent(type);
					Engine.SetMember(pair.Key, a.Name.LocalName, value);
				}
			}
			return root;
		}

		static GameObject Build(XElement e, Transform parent, List<KeyValuePair<Component, XElement>> members) {
			GameObject g = new GameObject((string)e.Attribute("name") ?? "GameObject", true);
			if ((bool?)e.Attribute("active") == false) g.SetActive(false);
			if (parent != null) {
				g.transform.parentT = parent;
				parent.children.Add(g.transform);
			}
			foreach (XElement child in e.Elements()) {
				string name = child.Name.LocalName;
				if (name == "GameObject") {
					Build(child, g.transform, members);
				} else if (name != "Transform" && name != "RectTransform") {
					Type type = Engine.FindType(name, typeof(Component));
					if (type == null) Debug.LogError("The referenced script " + name + " on " + g.name + " is missing!");
					else members.Add(new KeyValuePair<Component, XElement>(g.Attach(type), child));
				}
			}
			return g;
		}
	}
}
