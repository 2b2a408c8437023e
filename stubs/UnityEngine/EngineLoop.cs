// Stand-in for Unity (UnityEngine player loop): headless frame loop with Unity's message order, coroutines, destroys, scene loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class EngineLoop
	{
		public static float FrameStep = 1f / 30f;
		public static string FirstSceneName = "Main";
		public static Action FirstSceneBuilder;
		// The other scenes of the build that have objects, by name (the others load empty).
		public static readonly Dictionary<string, Action> SceneBuilders = new Dictionary<string, Action>();
		public static bool QuitRequested { get; internal set; }

		static readonly List<GameObject> s_objects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> s_pendingStart = new List<MonoBehaviour>();
		static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, double>> s_destroy = new List<KeyValuePair<Object, double>>();
		internal sealed class SceneLoad { internal string name; internal LoadSceneMode mode; internal AsyncOperation op; }
		internal static readonly List<SceneLoad> s_loads = new List<SceneLoad>();
		internal static bool s_inFrame;
		static int s_initStage, s_initLoaded;
		static List<MethodInfo> s_initMethods;

		internal sealed class Messages { internal MethodInfo Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy; }
		static readonly Dictionary<Type, Messages> s_msgs = new Dictionary<Type, Messages>();

		public static IEnumerable<GameObject> RootObjects()
		{
			var list = new List<GameObject>();
			foreach (var go in s_objects) if (!go.m_destroyed && go.m_transform.m_parent == null) list.Add(go);
			return list;
		}

		internal static IEnumerable<GameObject> LiveObjects()
		{
			for (int i = 0; i < s_objects.Count; i++) if (!s_objects[i].m_destroyed) yield return s_objects[i];
		}
		internal static void Register(GameObject go) { s_objects.Add(go); }

		public static void RunFrame()
		{
			RunInitializers(RuntimeInitializeLoadType.AfterSceneLoad);
			s_inFrame = true;
			try
			{
				Time.s_frame++;
				RunStarts();
				// FixedUpdate runs exactly once per frame here, whatever the time step; Unity runs
				// it zero or more times per frame, at its fixed time step.
				foreach (var b in s_behaviours.ToArray()) if (Ready(b)) Call(b, b.m_msgs.FixedUpdate);
				RunStarts();
				foreach (var b in s_behaviours.ToArray()) if (Ready(b)) Call(b, b.m_msgs.Update);
				Resume(false);
				foreach (var b in s_behaviours.ToArray()) if (Ready(b)) Call(b, b.m_msgs.LateUpdate);
				Resume(true);
				ProcessDestroys();
				while (s_loads.Count > 0)
				{
					var load = s_loads[0];
					if (load.op != null && !load.op.allowSceneActivation) { load.op.m_progress = 0.9f; break; }
					s_loads.RemoveAt(0);
					SceneManager.DoLoad(load.name, load.mode);
					if (load.op != null) load.op.m_done = true;
				}
				s_objects.RemoveAll(go => go.m_destroyed);
				s_behaviours.RemoveAll(b => b.m_destroyed);
				s_coroutines.RemoveAll(c => c.m_done);
			}
			finally { s_inFrame = false; }
			// Scaled time advances only after the frame, by deltaTime.
			Time.s_time += Time.deltaTime;
			// Unscaled time advances by the fixed FrameStep each frame, not by real elapsed time
			// as in Unity.
			Time.s_unscaled += FrameStep;
		}

		public static void Reset()
		{
			foreach (var go in RootObjects()) go.DestroyNow();
			s_objects.Clear(); s_behaviours.Clear(); s_pendingStart.Clear(); s_coroutines.Clear();
			s_destroy.Clear(); s_loads.Clear();
			Time.s_time = Time.s_unscaled = 0; Time.s_frame = 0; Time.timeScale = 1f; Time.s_fixed = -1f;
			QuitRequested = false;
			s_initStage = 0;
			SceneManager.ResetScenes();
			Resources.s_cache.Clear();
		}

		static bool Ready(MonoBehaviour b) { return b.m_started && b.m_onEnabled && !b.m_destroyed; }

		internal static Messages Msgs(MonoBehaviour b)
		{
			if (b.m_msgs != null) return b.m_msgs;
			var t = b.GetType();
			Messages m;
			if (!s_msgs.TryGetValue(t, out m))
				s_msgs[t] = m = new Messages
				{
					Awake = Find(t, "Awake"), OnEnable = Find(t, "OnEnable"), Start = Find(t, "Start"), Update = Find(t, "Update"),
					LateUpdate = Find(t, "LateUpdate"), FixedUpdate = Find(t, "FixedUpdate"), OnDisable = Find(t, "OnDisable"), OnDestroy = Find(t, "OnDestroy"),
				};
			return b.m_msgs = m;
		}
		static MethodInfo Find(Type t, string name)
		{
			for (; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				var m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				if (m != null) return m;
			}
			return null;
		}
		// A method by name taking no argument or one (preferred when a value is given), any visibility.
		internal static MethodInfo FindMethod(Type t, string name, object value)
		{
			MethodInfo found = null;
			for (; t != null && found == null; t = t.BaseType)
				foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					int n = m.Name == name ? m.GetParameters().Length : 2;
					if (n <= 1 && (found == null || (n == 1) == (value != null))) found = m;
				}
			return found;
		}

		internal static void Call(MonoBehaviour b, MethodInfo m)
		{
			if (m == null) return;
			try
			{
				var r = m.Invoke(b, null);
				if (r is IEnumerator e && m.Name == "Start") b.StartCoroutine(e);
			}
			catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex, b); }
		}

		internal static bool SendTo(MonoBehaviour b, string name, object value)
		{
			var m = FindMethod(b.GetType(), name, value);
			if (m == null) return false;
			try { m.Invoke(b, m.GetParameters().Length == 1 ? new[] { value } : null); }
			catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex, b); }
			catch (ArgumentException ex) { Debug.LogException(ex, b); }
			return true;
		}

		internal static void AddBehaviour(MonoBehaviour b)
		{
			Msgs(b);
			s_behaviours.Add(b);
			Sync(b);
		}

		// Awake on first activation, then OnEnable/OnDisable as the behaviour's enabled-and-active state changes.
		internal static void Sync(MonoBehaviour b)
		{
			if (b.m_destroyed || b.m_gameObject == null) return;
			bool active = b.m_gameObject.activeInHierarchy;
			if (active && !b.m_awoken)
			{
				b.m_awoken = true;
				s_pendingStart.Add(b);
				Call(b, Msgs(b).Awake);
				if (b.m_destroyed) return;
				active = b.m_gameObject.activeInHierarchy;
			}
			bool on = active && b.enabled;
			if (on && !b.m_onEnabled) { b.m_onEnabled = true; Call(b, Msgs(b).OnEnable); }
			else if (!on && b.m_onEnabled) { b.m_onEnabled = false; Call(b, Msgs(b).OnDisable); }
			if (!active) b.StopAllCoroutines();
		}

		static void RunStarts()
		{
			for (bool any = true; any;)
			{
				any = false;
				var list = s_pendingStart.ToArray();
				s_pendingStart.Clear();
				foreach (var b in list)
				{
					if (b.m_destroyed) continue;
					if (!b.m_onEnabled) { s_pendingStart.Add(b); continue; }
					b.m_started = true;
					any = true;
					Call(b, b.m_msgs.Start);
				}
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (owner.m_destroyed || !owner.m_gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine(owner, routine, method);
			s_coroutines.Add(co);
			owner.m_coroutines.Add(co);
			Step(co);
			return co;
		}

		internal static void Stop(Coroutine co)
		{
			co.m_done = true;
			co.m_owner.m_coroutines.Remove(co);
		}

		// Runs the coroutine to its next yield; a yielded IEnumerator runs nested to completion first.
		static void Step(Coroutine co)
		{
			while (!co.m_done)
			{
				var e = co.m_stack.Peek();
				bool more;
				try { more = e.MoveNext(); }
				catch (Exception ex) { Debug.LogException(ex, co.m_owner); Stop(co); return; }
				if (co.m_done) return;
				if (!more)
				{
					co.m_stack.Pop();
					if (co.m_stack.Count > 0) continue;
					Stop(co);
					// Unity resumes a coroutine waiting on this one at once.
					foreach (var x in s_coroutines.ToArray()) if (!x.m_done && x.m_wait == co) { x.m_wait = null; Step(x); }
					return;
				}
				var y = e.Current;
				if (y is IEnumerator nested) { co.m_stack.Push(nested); continue; }
				co.m_wait = y;
				co.m_frame = Time.s_frame;
				if (y is WaitForSeconds w) co.m_until = Time.s_time + w.m_Seconds;
				return;
			}
		}

		static void Resume(bool endOfFrame)
		{
			foreach (var co in s_coroutines.ToArray())
			{
				if (co.m_done) continue;
				var w = co.m_wait;
				bool ready;
				if (w is WaitForEndOfFrame) ready = endOfFrame;
				else if (endOfFrame || co.m_frame >= Time.s_frame) ready = false;
				else if (w is WaitForSeconds) ready = Time.s_time >= co.m_until - 1e-9;
				else if (w is Coroutine c) ready = c.m_done;
				else if (w is AsyncOperation a) ready = a.isDone;
				else ready = true;
				if (ready) Step(co);
			}
		}

		internal static void QueueDestroy(Object o, float t) { s_destroy.Add(new KeyValuePair<Object, double>(o, Time.s_time + t)); }

		static void ProcessDestroys()
		{
			for (int pass = 0; pass < 100; pass++)
			{
				double now = Time.s_time + 1e-9;
				var due = s_destroy.FindAll(p => p.Value <= now);
				if (due.Count == 0) return;
				s_destroy.RemoveAll(p => p.Value <= now);
				foreach (var p in due) if (!p.Key.m_destroyed) p.Key.DestroyNow();
			}
		}

		// [RuntimeInitializeOnLoadMethod] statics: BeforeSceneLoad ones before the first scene is built, the rest after it.
		internal static void RunInitializers(RuntimeInitializeLoadType upTo)
		{
			int stage = upTo == RuntimeInitializeLoadType.BeforeSceneLoad ? 1 : 2;
			if (s_initStage >= stage) return;
			int loaded = AppDomain.CurrentDomain.GetAssemblies().Length;
			if (s_initMethods == null || loaded != s_initLoaded)
			{
				var asms = new HashSet<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
				foreach (var root in new[] { Assembly.GetEntryAssembly(), FirstSceneBuilder?.Method.DeclaringType?.Assembly })
					if (root != null)
						foreach (var an in root.GetReferencedAssemblies()) { try { asms.Add(Assembly.Load(an)); } catch (Exception) { } }
				var stub = typeof(Object).Assembly.GetName().Name;
				s_initMethods = new List<MethodInfo>();
				foreach (var a in asms)
				{
					if (!Array.Exists(a.GetReferencedAssemblies(), r => r.Name == stub)) continue;
					Type[] types;
					try { types = a.GetTypes(); } catch (ReflectionTypeLoadException ex) { types = Array.FindAll(ex.Types, t => t != null); }
					foreach (var t in types)
						foreach (var m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
							if (m.IsDefined(typeof(RuntimeInitializeOnLoadMethod), false)) s_initMethods.Add(m);
				}
				s_initLoaded = AppDomain.CurrentDomain.GetAssemblies().Length;
			}
			for (int st = s_initStage + 1; st <= stage; st++)
			{
				s_initStage = st;
				foreach (var m in s_initMethods)
				{
					var attr = (RuntimeInitializeOnLoadMethod)m.GetCustomAttribute(typeof(RuntimeInitializeOnLoadMethod));
					if ((attr.loadType == RuntimeInitializeLoadType.BeforeSceneLoad) != (st == 1)) continue;
					try { m.Invoke(null, null); }
					catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
				}
			}
		}
	}
}
