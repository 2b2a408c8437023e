// Stand-in for Unity (UnityEngine.SceneManagement): scenes hold no data; the first scene's name rebuilds it (a reboot), others load empty.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		internal readonly int m_Handle;
		internal Scene(int handle) { m_Handle = handle; }

		public int handle { get { return m_Handle; } }
		public string name { get { return SceneManager.NameOf(m_Handle); } }
		public bool IsValid() { return SceneManager.Find(m_Handle) != null; }
		/// <summary>
		/// Here every valid scene counts as loaded. In Unity a scene still loading is valid but not
		/// yet loaded.
		/// </summary>
		public bool isLoaded { get { return IsValid(); } }
	}

	public static class SceneManager
	{
		internal const int DontDestroyScene = -1;
		internal sealed class Data { internal string name; internal int handle; }
		static List<Data> s_scenes;
		static int s_active, s_next;

		static List<Data> Scenes { get { if (s_scenes == null) ResetScenes(); return s_scenes; } }
		internal static void ResetScenes()
		{
			s_scenes = new List<Data> { new Data { name = null, handle = ++s_next } };
			s_active = s_next;
		}
		internal static Data Find(int handle) { return Scenes.Find(d => d.handle == handle); }
		internal static string NameOf(int handle)
		{
			if (handle == DontDestroyScene) return "DontDestroyOnLoad";
			var d = Find(handle);
			return d == null ? null : d.name ?? EngineLoop.FirstSceneName;
		}
		internal static int ActiveHandle { get { var s = Scenes; return s_active; } }

		public static Scene GetActiveScene() { return new Scene(ActiveHandle); }
		public static Scene GetSceneByName(string name)
		{
			var d = Scenes.Find(x => (x.name ?? EngineLoop.FirstSceneName) == name);
			return new Scene(d != null ? d.handle : 0);
		}
		public static bool SetActiveScene(Scene scene)
		{
			if (!scene.IsValid()) return false;
			s_active = scene.handle;
			return true;
		}

		/// <summary>
		/// Unity looks the index up in the build settings. Here any index but 0 becomes "Scene"
		/// followed by the number.
		/// </summary>
		static string IndexName(int buildIndex) { return buildIndex == 0 ? EngineLoop.FirstSceneName : "Scene" + buildIndex; }
		public static void LoadScene(int sceneBuildIndex) { LoadScene(IndexName(sceneBuildIndex), LoadSceneMode.Single); }
		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { LoadScene(IndexName(sceneBuildIndex), mode); }
		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
		// Inside a frame the load happens at the end of that frame; outside one (host start, tests) at once.
		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			if (!EngineLoop.s_inFrame) { DoLoad(sceneName, mode); return; }
			EngineLoop.s_loads.Add(new EngineLoop.SceneLoad { name = sceneName, mode = mode });
		}
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(IndexName(sceneBuildIndex), LoadSceneMode.Single); }
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) { return LoadSceneAsync(IndexName(sceneBuildIndex), mode); }
		public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			var op = new AsyncOperation();
			EngineLoop.s_loads.Add(new EngineLoop.SceneLoad { name = sceneName, mode = mode, op = op });
			return op;
		}

		public static bool UnloadScene(int sceneBuildIndex) { return UnloadScene(IndexName(sceneBuildIndex)); }
		public static bool UnloadScene(string sceneName)
		{
			var scene = GetSceneByName(sceneName);
			if (!scene.IsValid()) return false;
			foreach (var go in EngineLoop.RootObjects()) if (go.m_scene == scene.handle) go.DestroyNow();
			Scenes.RemoveAll(d => d.handle == scene.handle);
			if (s_active == scene.handle && Scenes.Count > 0) s_active = Scenes[0].handle;
			return true;
		}

		internal static void DoLoad(string name, LoadSceneMode mode)
		{
			bool first = name == EngineLoop.FirstSceneName;
			if (first) EngineLoop.RunInitializers(RuntimeInitializeLoadType.BeforeSceneLoad);
			if (mode == LoadSceneMode.Single)
			{
				foreach (var go in EngineLoop.RootObjects()) if (go.m_scene != DontDestroyScene) go.DestroyNow();
				Scenes.Clear();
			}
			var d = new Data { name = name, handle = ++s_next };
			Scenes.Add(d);
			int prev = s_active;
			s_active = d.handle;
			if (first && EngineLoop.FirstSceneBuilder != null) EngineLoop.FirstSceneBuilder();
			else if (!first && EngineLoop.SceneBuilders.TryGetValue(name, out var build)) build();
			if (mode == LoadSceneMode.Additive) s_active = prev;
			if (first) EngineLoop.RunInitializers(RuntimeInitializeLoadType.AfterSceneLoad);
		}
	}
}
