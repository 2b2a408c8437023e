// Stand-in for Unity (UnityEngine core): Object with Unity's destroyed-object null semantics, Destroy, Instantiate, Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	[Flags]
	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

	public class Object
	{
		static int s_nextId;
		int m_id;
		string m_name;
		internal bool m_destroyed;
		internal bool m_placeholder;    // blank stand-in for an asset that is not on this machine

		public virtual string name { get { return m_name ?? ""; } set { m_name = value; } }
		public HideFlags hideFlags { get; set; }
		/// <summary>
		/// The id is handed out on first request, counting up from 1. Unity assigns it when the
		/// object is created.
		/// </summary>
		public int GetInstanceID() { return m_id != 0 ? m_id : (m_id = ++s_nextId); }
		public override int GetHashCode() { return GetInstanceID(); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public override bool Equals(object other)
		{
			var o = other as Object;
			if (ReferenceEquals(o, null) && other != null) return false;
			return Same(this, o);
		}

		// Unity: a destroyed object equals null; two live objects are equal only if they are the same.
		static bool Same(Object a, Object b)
		{
			bool an = ReferenceEquals(a, null), bn = ReferenceEquals(b, null);
			if (an && bn) return true;
			if (bn) return a.m_destroyed;
			if (an) return b.m_destroyed;
			return ReferenceEquals(a, b);
		}
		public static bool operator ==(Object a, Object b) { return Same(a, b); }
		public static bool operator !=(Object a, Object b) { return !Same(a, b); }
		public static implicit operator bool(Object o) { return !Same(o, null); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (!ReferenceEquals(obj, null) && !obj.m_destroyed) EngineLoop.QueueDestroy(obj, t);
		}
		public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
		/// <summary>
		/// allowDestroyingAssets is ignored, and any object is destroyed. Unity refuses to destroy
		/// an asset unless it is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if (!ReferenceEquals(obj, null) && !obj.m_destroyed) obj.DestroyNow();
		}
		internal virtual void DestroyNow() { m_destroyed = true; }

		public static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject ?? (target as Component)?.gameObject;
			if (go == null) return;
			if (go.transform.parent != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
			go.m_scene = SceneManagement.SceneManager.DontDestroyScene;
		}

		public static Object Instantiate(Object original) { return Clone(original, null, false, false, default(Vector3), default(Quaternion)); }
		public static Object Instantiate(Object original, Transform parent) { return Instantiate(original, parent, false); }
		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { return Clone(original, parent, instantiateInWorldSpace, false, default(Vector3), default(Quaternion)); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, null, false, true, position, rotation); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Clone(original, parent, false, true, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent, false); }
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Instantiate((Object)original, parent, worldPositionStays); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Instantiate((Object)original, position, rotation, parent); }

		public static Object FindObjectOfType(Type type) { var all = FindObjectsOfType(type); return all.Length > 0 ? all[0] : null; }
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static T[] FindObjectsOfType<T>() where T : Object { return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o); }
		public static Object[] FindObjectsOfType(Type type)
		{
			var list = new List<Object>();
			foreach (var go in EngineLoop.LiveObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) list.Add(go);
				foreach (var c in go.m_components) if (!c.m_destroyed && type.IsInstanceOfType(c)) list.Add(c);
			}
			return list.ToArray();
		}

		// Instantiate: deep copy of the object tree; references into the copied tree are remapped to the copies.
		static Object Clone(Object original, Transform parent, bool worldStays, bool setPose, Vector3 pos, Quaternion rot)
		{
			if (ReferenceEquals(original, null) || original.m_destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
			var srcGo = original as GameObject ?? (original as Component)?.gameObject;
			if (srcGo == null)
			{
				// This is a shallow copy, so arrays, lists and other reference fields stay shared
				// with the original. Unity copies the serialized data.
				var copy = (Object)original.MemberwiseClone();
				copy.m_id = 0;
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			var root = Shell(srcGo, map);
			root.name = srcGo.name + "(Clone)";
			foreach (var kv in map)
				if (kv.Key is Component && !(kv.Key is Transform)) CopyFields(kv.Key, kv.Value, kv.Key.GetType(), map, 0);
			var t = root.transform;
			if (parent != null)
			{
				if (worldStays) { var src = srcGo.transform; t.SetParentRaw(parent); t.position = src.position; t.rotation = src.rotation; }
				else t.SetParentRaw(parent);
			}
			if (setPose) { t.position = pos; t.rotation = rot; }
			var all = new List<GameObject>();
			root.CollectTree(all);
			foreach (var go in all) EngineLoop.Register(go);
			foreach (var go in all)
				foreach (var c in go.m_components.ToArray())
					if (c is MonoBehaviour b) EngineLoop.AddBehaviour(b);
			return original is Component ? map[original] : root;
		}

		static GameObject Shell(GameObject src, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name, src.transform.GetType(), false);
			go.m_activeSelf = src.m_activeSelf;
			go.m_tag = src.m_tag;
			go.layer = src.layer;
			go.m_placeholder = src.m_placeholder;
			go.m_fillDepth = src.m_fillDepth;
			map[src] = go;
			map[src.transform] = go.transform;
			CopyFields(src.transform, go.transform, src.transform.GetType(), map, 0);
			foreach (var c in src.m_components)
			{
				if (c is Transform || c.m_destroyed) continue;
				var nc = (Component)Activator.CreateInstance(c.GetType(), true);
				nc.m_gameObject = go;
				go.m_components.Add(nc);
				map[c] = nc;
			}
			foreach (var child in src.transform.m_children)
				Shell(child.gameObject, map).transform.SetParentRaw(go.transform);
			return go;
		}

		// Unity serialization rules: public or [SerializeField] fields of the game's types; for the stand-in
		// components (engine side) every field counts, except [NonSerialized] ones.
		static void CopyFields(object src, object dst, Type t, Dictionary<Object, Object> map, int depth)
		{
			for (; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				bool engine = t.Assembly == typeof(Object).Assembly;
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsNotSerialized) continue;
					if (!engine && !f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
					object v;
					if (CopyValue(f.GetValue(src), map, depth, out v)) f.SetValue(dst, v);
				}
			}
		}

		static bool CopyValue(object v, Dictionary<Object, Object> map, int depth, out object r)
		{
			r = v;
			if (v == null || v is string) return true;
			var o = v as Object;
			if (!ReferenceEquals(o, null)) { Object m; if (map.TryGetValue(o, out m)) r = m; return true; }
			var vt = v.GetType();
			if (vt.IsValueType) return true;
			if (v is Array a)
			{
				var na = Array.CreateInstance(vt.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) { object e; if (!CopyValue(a.GetValue(i), map, depth, out e)) return false; na.SetValue(e, i); }
				r = na;
				return true;
			}
			if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
			{
				var nl = (IList)Activator.CreateInstance(vt);
				foreach (var x in (IList)v) { object e; if (!CopyValue(x, map, depth, out e)) return false; nl.Add(e); }
				r = nl;
				return true;
			}
			if (depth < 8 && vt.IsDefined(typeof(SerializableAttribute), false) && vt.Assembly != typeof(object).Assembly && !(v is Delegate))
			{
				var n = New(vt);
				CopyFields(v, n, vt, map, depth + 1);
				r = n;
				return true;
			}
			return false;
		}

		internal static object New(Type t)
		{
			return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
		}
	}
}
