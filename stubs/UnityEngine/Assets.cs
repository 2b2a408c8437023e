// Stand-in for Unity (UnityEngine assets): Resources, TextAsset, AssetBundle — text files are real, a bundle's views are built from its bytes, everything else a named placeholder.
using System;
using System.Collections.Generic;
using System.IO;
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

		public bool isStreamedSceneAssetBundle { get { return false; } }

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
			return bundle;
		}

		// A view: a placeholder prefab whose listed objects are RectTransforms with the listed components and their saved values (and "inactive" for one saved inactive).
		static Object View(string name, List<string> lines, Type type)
		{
			var go = GameObject.Asset(name);
			go.AddComponent<RectTransform>();
			foreach (var line in lines)
			{
				int colon = line.IndexOf(':');
				var path = (colon < 0 ? line : line.Substring(0, colon)).Trim();
				var t = path == "." ? go.transform : go.transform.Find(path);
				if (colon < 0) continue;
				Component last = null;
				foreach (var typeName in line.Substring(colon + 1).Split(' ', StringSplitOptions.RemoveEmptyEntries))
				{
					// "inactive": the object is saved inactive in the prefab.
					if (typeName == "inactive") { t.gameObject.SetActive(false); continue; }
					// "name=value": a saved value of the component named before it (a path in this view for a component).
					int eq = typeName.IndexOf('=');
					if (eq > 0) { SetValue(last, typeName.Substring(0, eq), typeName.Substring(eq + 1), go.transform); continue; }
					var comp = Array.Find(typeof(GameObject).Assembly.GetTypes(), c => c.Name == typeName && typeof(Component).IsAssignableFrom(c));
					if (comp == null) throw new ArgumentException("view " + name + ": no component " + typeName);
					last = t.gameObject.AddComponent(comp);
				}
			}
			if (type == typeof(Object) || type == typeof(GameObject)) return go;
			return typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : Resources.MakeAsset(name, type);
		}
		static void SetValue(Component comp, string name, string text, Transform root)
		{
			var prop = comp.GetType().GetProperty(name);
			var type = prop.PropertyType;
			prop.SetValue(comp, typeof(Component).IsAssignableFrom(type) ? root.Find(text).GetComponent(type)
				: type.IsEnum ? Enum.Parse(type, text) : Convert.ChangeType(text, type, System.Globalization.CultureInfo.InvariantCulture));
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
