// Stand-in for Unity (UnityEngine assets): Resources, TextAsset, AssetBundle — text files are real, a bundle's views are built from its bytes, everything else a named placeholder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] m_bytes;
		public TextAsset() : this("") { }
		public TextAsset(string text) { m_bytes = Encoding.UTF8.GetBytes(text); }
		internal TextAsset(byte[] bytes) { m_bytes = bytes; }

		public byte[] bytes { get { return m_bytes; } }
		public string text
		{
			get
			{
				int bom = m_bytes.Length >= 3 && m_bytes[0] == 0xEF && m_bytes[1] == 0xBB && m_bytes[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(m_bytes, bom, m_bytes.Length - bom);
			}
		}
		public override string ToString() { return text; }
	}

	public static class Resources
	{
		internal static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();
		static readonly string[] s_textExt = { ".txt", ".json", ".bytes", ".xml", ".csv", ".html", ".htm", ".yaml", ".fnt" };
		static string Dir { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		internal static string TextFile(string path)
		{
			var b = Path.Combine(Dir, path);
			foreach (var ext in s_textExt) if (File.Exists(b + ext)) return b + ext;
			return File.Exists(b) ? b : null;
		}

		// A text file becomes a TextAsset; a missing text asset is null; anything else missing is a placeholder named after it.
		internal static Object MakeAsset(string path, Type type)
		{
			var name = Path.GetFileNameWithoutExtension(path);
			if (type.IsAssignableFrom(typeof(TextAsset)))
			{
				var file = TextFile(path);
				if (file != null) return new TextAsset(File.ReadAllBytes(file)) { name = name };
				if (type == typeof(TextAsset)) return null;
			}
			if (type == typeof(Object) || type == typeof(GameObject)) return GameObject.Asset(name);
			if (typeof(Component).IsAssignableFrom(type)) return GameObject.Asset(name).GetComponent(type);
			if (type.IsAbstract) return null;
			var o = (Object)Object.New(type);
			o.name = name;
			o.m_placeholder = true;
			return o;
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type systemTypeInstance)
		{
			var key = systemTypeInstance.FullName + ":" + path;
			Object o;
			if (s_cache.TryGetValue(key, out o) && o != null) return o;
			return s_cache[key] = MakeAsset(path, systemTypeInstance);
		}

		public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
		public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
		public static ResourceRequest LoadAsync(string path, Type type) { return new ResourceRequest { m_asset = Load(path, type), m_done = true }; }

		public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
		public static T[] LoadAll<T>(string path) where T : Object { return Array.ConvertAll(LoadAll(path, typeof(T)), o => (T)o); }
		// Only the text files under the folder are known here.
		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			var list = new List<Object>();
			var dir = Path.Combine(Dir, path);
			if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)) && Directory.Exists(dir))
				foreach (var f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
				{
					if (Array.IndexOf(s_textExt, Path.GetExtension(f).ToLowerInvariant()) < 0) continue;
					var rel = Path.GetRelativePath(Dir, f);
					list.Add(Load(Path.Combine(Path.GetDirectoryName(rel), Path.GetFileNameWithoutExtension(rel)), typeof(TextAsset)));
				}
			return list.ToArray();
		}

		public static void UnloadAsset(Object assetToUnload)
		{
			foreach (var k in new List<string>(s_cache.Keys)) if (ReferenceEquals(s_cache[k], assetToUnload)) s_cache.Remove(k);
		}
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { m_done = true }; }
	}

	public class AssetBundle : Object
	{
		readonly Dictionary<string, Object> m_assets = new Dictionary<string, Object>();
		readonly List<string> m_names = new List<string>();
		// The views the bundle's bytes hold: asset name -> its lines "path: Type Type" (path "." is the root).
		readonly Dictionary<string, List<string>> m_views = new Dictionary<string, List<string>>();

		bool m_scene;
		public bool isStreamedSceneAssetBundle { get { return m_scene; } }

		// Like Unity, the bundle is ready on a later frame, not at once.
		public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary) { return new AssetBundleCreateRequest { m_bundle = binary != null ? Read(binary) : null, m_doneFrame = Time.frameCount + 1 }; }

		// The bytes of a bundle here: a first line "AssetBundle <id>", then for each view "== <asset name>" and its lines.
		static AssetBundle Read(byte[] binary)
		{
			var bundle = new AssetBundle();
			List<string> view = null;
			foreach (var raw in Encoding.UTF8.GetString(binary).Split('\n'))
			{
				var line = raw.Trim();
				if (line.StartsWith("== ")) bundle.m_views[line.Substring(3).Trim()] = view = new List<string>();
				else if (view != null && line.Length > 0 && !line.StartsWith("//")) view.Add(line);
			}
			// A view "<scene>.unity" is a scene of the bundle: loading that scene makes its objects, as the roots of the scene.
			foreach (var kv in bundle.m_views)
			{
				if (!kv.Key.EndsWith(".unity")) continue;
				var scene = kv.Key.Substring(0, kv.Key.Length - 6);
				var lines = kv.Value;
				bundle.m_scene = true;
				EngineLoop.SceneBuilders[scene] = () =>
				{
					var view = (GameObject)View(scene, lines, typeof(GameObject));
					foreach (var child in view.transform.m_children.ToArray()) Instantiate(child.gameObject).name = child.name;
				};
			}
			return bundle;
		}

		// A view: a placeholder prefab whose listed objects are RectTransforms with the listed components (and "inactive" for one saved inactive).
		// As a prefab names its scripts, a component is found by its type name in the loaded assemblies. "position=x,y,z" and
		// "rotation=x,y,z" (Euler angles) give the object's local pose; "Type.field=value" a serialized value (or a public property) of its component
		// (a number, string, bool, enum, a path in the same view for an object or component reference, null for one the prefab leaves unset,
		// or a list of these separated by commas).
		static Object View(string name, List<string> lines, Type type)
		{
			var go = GameObject.Asset(name);
			go.AddComponent<RectTransform>();
			var values = new List<KeyValuePair<Transform, string>>();
			foreach (var line in lines)
			{
				int colon = line.IndexOf(':');
				var path = (colon < 0 ? line : line.Substring(0, colon)).Trim();
				var t = path == "." ? go.transform : go.transform.Find(path);
				if (colon < 0) continue;
				foreach (var typeName in line.Substring(colon + 1).Split(' ', StringSplitOptions.RemoveEmptyEntries))
				{
					// "inactive": the object is saved inactive in the prefab.
					if (typeName == "inactive") { t.gameObject.SetActive(false); continue; }
					if (typeName.Contains('=')) { values.Add(new KeyValuePair<Transform, string>(t, typeName)); continue; }
					var comp = ComponentType(typeName);
					if (comp == null) throw new ArgumentException("view " + name + ": no component " + typeName);
					t.gameObject.AddComponent(comp);
				}
			}
			foreach (var v in values) SetValue(go.transform, v.Key, v.Value);
			if (type == typeof(Object) || type == typeof(GameObject)) return go;
			return typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : Resources.MakeAsset(name, type);
		}

		static readonly Dictionary<string, Type> s_componentTypes = new Dictionary<string, Type>();
		static Type ComponentType(string typeName)
		{
			Type found;
			if (s_componentTypes.TryGetValue(typeName, out found)) return found;
			foreach (var asm in new[] { typeof(GameObject).Assembly }.Concat(AppDomain.CurrentDomain.GetAssemblies()))
			{
				Type[] types;
				try { types = asm.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException ex) { types = Array.FindAll(ex.Types, t => t != null); }
				found = Array.Find(types, c => (c.Name == typeName || c.FullName == typeName) && typeof(Component).IsAssignableFrom(c));
				if (found != null) break;
			}
			return s_componentTypes[typeName] = found;
		}

		static void SetValue(Transform root, Transform t, string entry)
		{
			int eq = entry.IndexOf('=');
			string key = entry.Substring(0, eq), text = entry.Substring(eq + 1);
			if (key == "position" || key == "rotation")
			{
				var f = Array.ConvertAll(text.Split(','), x => float.Parse(x, System.Globalization.CultureInfo.InvariantCulture));
				if (key == "position") t.localPosition = new Vector3(f[0], f[1], f[2]);
				else t.localRotation = Quaternion.Euler(f[0], f[1], f[2]);
				return;
			}
			int dot = key.LastIndexOf('.');
			var comp = t.gameObject.GetComponent(ComponentType(key.Substring(0, dot)));
			System.Reflection.FieldInfo field = null;
			for (var ct = comp.GetType(); field == null && ct != null; ct = ct.BaseType)
				field = ct.GetField(key.Substring(dot + 1), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
			// Else a public property of the component (a uGUI one's value, a toggle's group).
			var prop = null == field ? comp.GetType().GetProperty(key.Substring(dot + 1)) : null;
			if (field == null && prop == null) throw new ArgumentException("view: no field " + key);
			var ft = null != field ? field.FieldType : prop.PropertyType;
			object value;
			// A list or array: its items separated by commas.
			var item = ft.IsArray ? ft.GetElementType() : ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) ? ft.GetGenericArguments()[0] : null;
			if (text == "null") value = null;
			else if (item != null)
			{
				var list = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(item));
				foreach (var part in text.Split(',', StringSplitOptions.RemoveEmptyEntries)) list.Add(Value(root, item, part));
				if (ft.IsArray) { var array = Array.CreateInstance(item, list.Count); list.CopyTo(array, 0); value = array; }
				else value = list;
			}
			else value = Value(root, ft, text);
			object old = null != field ? field.GetValue(comp) : null;
			if (null != field) field.SetValue(comp, value);
			else prop.SetValue(comp, value);
			// The placeholder child that the fill wired in its place goes: the prefab has no such child.
			var oldGo = old is Component oc ? oc.gameObject : old as GameObject;
			if (!ReferenceEquals(oldGo, null) && !ReferenceEquals(old, value) && oldGo.m_placeholder && oldGo.transform.parent == t && oldGo.name == key.Substring(dot + 1)) oldGo.transform.SetParentRaw(null);
		}

		static object Value(Transform root, Type ft, string text)
		{
			if (ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft))
			{
				var target = text == "." ? root : root.Find(text);
				return ft == typeof(GameObject) ? (object)target.gameObject : target.gameObject.GetComponent(ft);
			}
			if (ft.IsEnum) return Enum.Parse(ft, text);
			return Convert.ChangeType(text, ft, System.Globalization.CultureInfo.InvariantCulture);
		}
		public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary, uint crc) { return LoadFromMemoryAsync(binary); }

		// Assets are placeholders named after the asset path (text assets: the real files under Resources/).
		public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
		public T LoadAsset<T>(string name) where T : Object { return LoadAsset(name, typeof(T)) as T; }
		public Object LoadAsset(string name, Type type)
		{
			if (!m_names.Contains(name)) m_names.Add(name);
			var key = type.FullName + ":" + name;
			Object o;
			if (m_assets.TryGetValue(key, out o) && o != null) return o;
			List<string> view;
			return m_assets[key] = m_views.TryGetValue(name, out view) ? View(name, view, type) : Resources.MakeAsset(name, type);
		}
		public AssetBundleRequest LoadAssetAsync(string name) { return LoadAssetAsync(name, typeof(Object)); }
		public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object { return LoadAssetAsync(name, typeof(T)); }
		public AssetBundleRequest LoadAssetAsync(string name, Type type) { return Request(LoadAssetWithSubAssets(name, type)); }

		Object[] LoadAssetWithSubAssets(string name, Type type) { var o = LoadAsset(name, type); return o != null ? new[] { o } : new Object[0]; }
		public AssetBundleRequest LoadAssetWithSubAssetsAsync(string name) { return LoadAssetWithSubAssetsAsync(name, typeof(Object)); }
		public AssetBundleRequest LoadAssetWithSubAssetsAsync<T>(string name) where T : Object { return LoadAssetWithSubAssetsAsync(name, typeof(T)); }
		public AssetBundleRequest LoadAssetWithSubAssetsAsync(string name, Type type) { return Request(LoadAssetWithSubAssets(name, type)); }

		// The bundle's content list is not known here: "all assets" are the names it was asked for, as assets of the type.
		public Object[] LoadAllAssets() { return LoadAllAssets(typeof(Object)); }
		public T[] LoadAllAssets<T>() where T : Object { return Array.ConvertAll(LoadAllAssets(typeof(T)), o => (T)o); }
		public Object[] LoadAllAssets(Type type)
		{
			var list = new List<Object>();
			foreach (var name in m_names) { var o = LoadAsset(name, type); if (o != null) list.Add(o); }
			return list.ToArray();
		}
		public AssetBundleRequest LoadAllAssetsAsync() { return Request(LoadAllAssets()); }
		public AssetBundleRequest LoadAllAssetsAsync<T>() where T : Object { return Request(LoadAllAssets(typeof(T))); }
		public AssetBundleRequest LoadAllAssetsAsync(Type type) { return Request(LoadAllAssets(type)); }

		static AssetBundleRequest Request(Object[] assets) { return new AssetBundleRequest { m_assets = assets, m_done = true }; }

		public bool Contains(string name) { return true; }
		public string[] GetAllAssetNames() { return new List<string>(m_views.Keys).ToArray(); }
		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects) foreach (var o in m_assets.Values) DestroyImmediate(o);
			m_assets.Clear();
			m_destroyed = true;
		}
	}

	public class AssetBundleManifest : Object
	{
		public string[] GetAllAssetBundlesWithVariant() { return new string[0]; }
		public string[] GetAllDependencies(string assetBundleName) { return new string[0]; }
	}
}
