// Stand-in for Unity (UnityEngine core): GameObject and Component — components, activation, Find, SendMessage, placeholders.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal Transform m_transform;
		internal bool m_activeSelf = true;
		internal bool m_isAsset;        // prefab asset (Resources/AssetBundle): not in a scene, gets no messages
		internal int m_fillDepth;
		internal string m_tag = "Untagged";
		internal int m_scene;           // scene handle of a root object

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, typeof(Transform), true) { }
		public GameObject(string name, params Type[] components)
			: this(name, Array.Exists(components, t => typeof(RectTransform).IsAssignableFrom(t)) ? typeof(RectTransform) : typeof(Transform), true)
		{
			foreach (var t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
		}
		internal GameObject(string name, Type transformType, bool register)
		{
			this.name = name;
			m_transform = (Transform)Activator.CreateInstance(transformType, true);
			m_transform.m_gameObject = this;
			m_components.Add(m_transform);
			m_scene = SceneManager.ActiveHandle;
			if (register) EngineLoop.Register(this);
		}

		// Placeholder prefab asset standing for a missing asset.
		internal static GameObject Asset(string name)
		{
			var go = new GameObject(name, typeof(Transform), false);
			go.m_isAsset = true;
			go.m_placeholder = true;
			return go;
		}

		public Transform transform { get { return m_transform; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any value is accepted in this stub; Unity logs an error for a layer outside 0 to 31.
		/// </summary>
		public int layer { get; set; }
		/// <summary>
		/// Any string is accepted in this stub; Unity throws when the tag is not defined in the
		/// project.
		/// </summary>
		public string tag { get { return m_tag; } set { m_tag = value; } }
		public bool activeSelf { get { return m_activeSelf; } }
		public bool activeInHierarchy
		{
			get
			{
				if (m_destroyed || m_isAsset || !m_activeSelf) return false;
				var p = m_transform.m_parent;
				return p == null || p.gameObject.activeInHierarchy;
			}
		}
		public Scene scene { get { var t = m_transform; while (t.m_parent != null) t = t.m_parent; return new Scene(t.gameObject.m_scene); } }

		public void SetActive(bool value)
		{
			if (m_activeSelf == value) return;
			m_activeSelf = value;
			Refresh();
		}

		// Brings every behaviour of this subtree in line with its active/enabled state (Awake/OnEnable/OnDisable).
		internal void Refresh()
		{
			foreach (var c in m_components.ToArray()) if (c is MonoBehaviour b) EngineLoop.Sync(b);
			foreach (var ch in m_transform.m_children.ToArray()) ch.gameObject.Refresh();
		}

		internal void CollectTree(List<GameObject> list)
		{
			list.Add(this);
			foreach (var ch in m_transform.m_children) ch.gameObject.CollectTree(list);
		}

		internal override void DestroyNow()
		{
			if (m_destroyed) return;
			var all = new List<GameObject>();
			CollectTree(all);
			foreach (var go in all)
				foreach (var c in go.m_components.ToArray())
					if (c is MonoBehaviour b && b.m_onEnabled) { b.m_onEnabled = false; EngineLoop.Call(b, EngineLoop.Msgs(b).OnDisable); }
			foreach (var go in all)
			{
				foreach (var c in go.m_components.ToArray()) if (!(c is Transform)) c.DestroyComponent();
				go.m_transform.m_destroyed = true;
				go.m_destroyed = true;
			}
			m_transform.SetParentRaw(null);
		}

		public Component AddComponent(Type componentType)
		{
			if (typeof(Transform).IsAssignableFrom(componentType))
			{
				if (!componentType.IsInstanceOfType(m_transform)) m_transform.Replace(componentType);
				return m_transform;
			}
			// DisallowMultipleComponent is not checked in this stub, so a second instance is
			// always added; Unity refuses it and returns null.
			foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (req != null && !req.IsAbstract && GetComponent(req) == null) AddComponent(req);
			var comp = (Component)Activator.CreateInstance(componentType, true);
			comp.m_gameObject = this;
			m_components.Add(comp);
			if (m_placeholder) Fill(comp);
			if (comp is MonoBehaviour b) EngineLoop.AddBehaviour(b);
			return comp;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		// A component added to a placeholder gets its unset serialized GameObject/Component fields wired to placeholder children.
		void Fill(Component comp)
		{
			if (m_fillDepth >= 3) return;
			for (var t = comp.GetType(); t != null && t != typeof(Component); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					var ft = f.FieldType;
					if (f.IsInitOnly || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true))) continue;
					if (ft != typeof(GameObject) && !(typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract)) continue;
					if (!ReferenceEquals(f.GetValue(comp), null)) continue;
					var child = new GameObject(f.Name, typeof(RectTransform).IsAssignableFrom(ft) ? ft : (m_transform is RectTransform ? typeof(RectTransform) : typeof(Transform)), !m_isAsset);
					child.m_isAsset = m_isAsset;
					child.m_placeholder = true;
					child.m_fillDepth = m_fillDepth + 1;
					child.m_transform.SetParentRaw(m_transform);
					f.SetValue(comp, ft == typeof(GameObject) ? (object)child : child.GetComponent(ft));
				}
		}

		public Component GetComponent(Type type)
		{
			foreach (var c in m_components) if (type.IsInstanceOfType(c)) return c;
			// A placeholder grows any missing concrete component on request; Unity returns null
			// when the component is absent.
			if (m_placeholder && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract) return AddComponent(type);
			return null;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(string type)
		{
			foreach (var c in m_components) if (c.GetType().Name == type) return c;
			return null;
		}
		public Component[] GetComponents(Type type) { return m_components.FindAll(type.IsInstanceOfType).ToArray(); }
		public T[] GetComponents<T>() { return Array.ConvertAll(GetComponents(typeof(T)), c => (T)(object)c); }

		public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			var found = FindInChildren(type, includeInactive);
			if (found == null && m_placeholder && (includeInactive || activeInHierarchy || m_isAsset)) return GetComponent(type);
			return found;
		}
		Component FindInChildren(Type type, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy && !m_isAsset) return null;
			foreach (var c in m_components) if (type.IsInstanceOfType(c)) return c;
			foreach (var ch in m_transform.m_children) { var r = ch.gameObject.FindInChildren(type, includeInactive); if (r != null) return r; }
			return null;
		}
		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T), false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			var list = new List<Component>();
			CollectInChildren(type, includeInactive, list);
			// A placeholder with none of them below it grows one on itself, as GetComponentInChildren does.
			if (list.Count == 0 && m_placeholder && (includeInactive || activeInHierarchy || m_isAsset) && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract) list.Add(GetComponent(type));
			return list.ToArray();
		}
		void CollectInChildren(Type type, bool includeInactive, List<Component> list)
		{
			if (!includeInactive && !activeInHierarchy && !m_isAsset) return;
			foreach (var c in m_components) if (type.IsInstanceOfType(c)) list.Add(c);
			foreach (var ch in m_transform.m_children) ch.gameObject.CollectInChildren(type, includeInactive, list);
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return Array.ConvertAll(GetComponentsInChildren(typeof(T), includeInactive), c => (T)(object)c); }

		public Component GetComponentInParent(Type type)
		{
			for (var t = m_transform; t != null; t = t.m_parent)
			{
				if (!t.gameObject.activeInHierarchy && !t.gameObject.m_isAsset) continue;
				foreach (var c in t.gameObject.m_components) if (type.IsInstanceOfType(c)) return c;
			}
			return null;
		}
		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			if (activeInHierarchy) foreach (var c in m_components.ToArray())
				if (c is MonoBehaviour b && !b.m_destroyed) received |= EngineLoop.SendTo(b, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			var all = new List<GameObject>();
			CollectTree(all);
			// The options argument is ignored, so a missing receiver is never reported in this
			// stub; Unity reports it under RequireReceiver.
			foreach (var go in all) if (go.activeInHierarchy) go.SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
		}

		public bool CompareTag(string tag) { return m_tag == tag; }

		// Unity: finds an active object by name, or by path "a/b" ("/a/b": a is a root object).
		public static GameObject Find(string name)
		{
			var parts = name.Split('/');
			bool rooted = name.StartsWith("/");
			foreach (var go in EngineLoop.LiveObjects())
			{
				if (!go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
				var t = go.m_transform;
				int i = parts.Length - 1;
				for (; i > (rooted ? 1 : 0); i--)
				{
					t = t.m_parent;
					if (t == null || t.gameObject.name != parts[i - 1]) break;
				}
				if (i == (rooted ? 1 : 0) && (!rooted || t.m_parent == null)) return go;
			}
			return null;
		}
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			var list = new List<GameObject>();
			foreach (var go in EngineLoop.LiveObjects()) if (go.activeInHierarchy && go.m_tag == tag) list.Add(go);
			return list.ToArray();
		}
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Component : Object
	{
		[NonSerialized] internal GameObject m_gameObject;

		public GameObject gameObject { get { return m_gameObject; } }
		public Transform transform { get { return m_gameObject?.m_transform; } }
		public override string name { get { return m_gameObject != null ? m_gameObject.name : base.name; } set { if (m_gameObject != null) m_gameObject.name = value; else base.name = value; } }
		public string tag { get { return m_gameObject.tag; } set { m_gameObject.tag = value; } }
		public bool CompareTag(string tag) { return m_gameObject.CompareTag(tag); }

		public Component GetComponent(Type type) { return m_gameObject.GetComponent(type); }
		public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
		public Component GetComponent(string type) { return m_gameObject.GetComponent(type); }
		public Component[] GetComponents(Type type) { return m_gameObject.GetComponents(type); }
		public T[] GetComponents<T>() { return m_gameObject.GetComponents<T>(); }
		public Component GetComponentInChildren(Type t) { return m_gameObject.GetComponentInChildren(t); }
		public T GetComponentInChildren<T>() { return m_gameObject.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return m_gameObject.GetComponentInChildren<T>(includeInactive); }
		public Component[] GetComponentsInChildren(Type t, bool includeInactive = false) { return m_gameObject.GetComponentsInChildren(t, includeInactive); }
		public T[] GetComponentsInChildren<T>() { return m_gameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }
		public Component GetComponentInParent(Type t) { return m_gameObject.GetComponentInParent(t); }
		public T GetComponentInParent<T>() { return m_gameObject.GetComponentInParent<T>(); }

		public void SendMessage(string methodName) { m_gameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { m_gameObject.SendMessage(methodName, value); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { m_gameObject.SendMessage(methodName, value, options); }
		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { m_gameObject.BroadcastMessage(methodName, parameter, options); }

		internal override void DestroyNow()
		{
			if (m_destroyed) return;
			if (this is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
			if (this is MonoBehaviour b && b.m_onEnabled) { b.m_onEnabled = false; EngineLoop.Call(b, EngineLoop.Msgs(b).OnDisable); }
			DestroyComponent();
		}
		internal void DestroyComponent()
		{
			if (m_destroyed) return;
			var b = this as MonoBehaviour;
			if (b != null)
			{
				b.m_onEnabled = false;
				b.StopAllCoroutines();
				if (b.m_awoken) EngineLoop.Call(b, EngineLoop.Msgs(b).OnDestroy);
			}
			m_destroyed = true;
			m_gameObject?.m_components.Remove(this);
		}
	}
}
