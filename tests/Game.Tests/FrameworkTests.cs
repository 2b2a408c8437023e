using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;
using Zenlavan;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>Frames of the stand-in's loop, as the start runs them.</summary>
	static class Frames
	{
		/// <summary>The tests' save data goes to a folder of their own, before the game first asks for its paths.</summary>
		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void UseOwnDataFolder()
		{
			// A new folder name each run, so saves left by an earlier run are never read back into
			// these tests.
			Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N")));
		}

		/// <summary>Runs frames until done, for at most the given real seconds (files and HTTP answer in real time).</summary>
		public static bool RunUntil(Func<bool> done, double seconds = 10)
		{
			var clock = System.Diagnostics.Stopwatch.StartNew();
			// The condition is checked before the first frame, so one that already holds runs no
			// frame at all. The limit is wall-clock time, not a frame count.
			while (!done() && clock.Elapsed.TotalSeconds < seconds)
			{
				EngineLoop.RunFrame();
				// The pause gives file reads and HTTP replies real time to arrive between frames.
				System.Threading.Thread.Sleep(1);
			}
			// The condition is checked once more, so one met on the last frame before the deadline
			// still counts.
			return done();
		}
	}

	/// <summary>Scenes that log what the scene stack does to them.</summary>
	public class BootScene : SceneBase
	{
		public static List<string> Log = new List<string>();
		protected override void StartScene() { Log.Add("boot start " + EntryParam); }
		protected override void UpdateScene() { Exit(new EntrySceneController<NextScene>("next", 7)); }
		protected override void DestroyScene() { Log.Add("boot destroy"); }
	}

	public class NextScene : SceneBase
	{
		protected override void StartScene() { BootScene.Log.Add("next start " + EntryParam + " " + Argument); }
		protected override void UpdateScene() { Exit(); }
	}

	/// <summary>Steps the main-thread jobs and the Web API contexts each frame, as the game's frame object does.</summary>
	public class ApiPump : MonoBehaviour
	{
		void Update()
		{
			if (Singleton<JobManager>.IsInstance) Singleton<JobManager>.Instance.Update();
			Zenlavan.WebAPI.APICallInterface.Update();
		}
	}

	public class FrameworkTests
	{
		public FrameworkTests()
		{
			// The loop is shared static state, so each test starts from a fresh one. Tests in this
			// assembly never run in parallel, so no two tests step it at once.
			EngineLoop.Reset();
		}

		[Fact]
		public void SceneStackEntersTheNextSceneTheControllerNamesAndQuitsWithoutOne()
		{
			BootScene.Log.Clear();
			SceneManager.GetInstance(forceCreate: true).EntryBootScene<App.Scene.Root, BootScene>();
			// The start runs inside EntryBootScene, before any frame. EntryParam adds nothing
			// here, which leaves the trailing space.
			Assert.Equal(new[] { "boot start " }, BootScene.Log);

			Assert.True(Frames.RunUntil(() => BootScene.Log.Count == 3));
			// The boot scene is destroyed before the next one starts. "next" and 7 are the entry
			// param and the argument the controller carried.
			Assert.Equal(new[] { "boot start ", "boot destroy", "next start next 7" }, BootScene.Log);
			Assert.False(EngineLoop.QuitRequested);

			// The next scene exits with no controller: the root quits the application.
			Assert.True(Frames.RunUntil(() => EngineLoop.QuitRequested));
		}

		static IEnumerator Steps(List<string> log, string name, int frames)
		{
			log.Add(name + " begin " + Time.frameCount);
			for (int i = 0; i < frames; i++) yield return null;
			log.Add(name + " end " + Time.frameCount);
			yield return name;
		}

		[Fact]
		public void SerializerRunsInTurnAndParallelizerTogether()
		{
			var log = new List<string>();
			object serialResult = null;
			CoroutineManager.BeginSerializer()
				.Add(Steps(log, "a", 3), r => "after " + r)
				.Add(Steps(log, "b", 2))
				.AsStart("serial", r => serialResult = r);
			Assert.True(Frames.RunUntil(() => serialResult != null));
			Assert.Equal("b", serialResult);
			// The third word of each log line is Time.frameCount at that moment.
			int aEnd = int.Parse(log[1].Split(' ')[2]), bBegin = int.Parse(log[2].Split(' ')[2]);
			Assert.Equal(new[] { "a begin", "a end", "b begin", "b end" }, log.ConvertAll(l => l.Substring(0, l.LastIndexOf(' '))));
			// The comparison is >= because b may begin in the same frame that a ended.
			Assert.True(bBegin >= aEnd);

			log.Clear();
			object parallelResult = null;
			var finished = new List<object>();
			CoroutineManager.BeginParallelizer(() => "all")
				.Add(Steps(log, "c", 6), r => { finished.Add(r); return null; })
				.Add(Steps(log, "d", 2), r => { finished.Add(r); return null; })
				.AsStart("parallel", r => parallelResult = r);
			Assert.True(Frames.RunUntil(() => parallelResult != null));
			Assert.Equal("all", parallelResult);
			// d waits 2 frames and c waits 6, so d finishes first even though it was added second.
			Assert.Equal(new object[] { "d", "c" }, finished);
			// Both begin before either ends, in the order they were added.
			Assert.StartsWith("c begin", log[0]);
			Assert.StartsWith("d begin", log[1]);
		}

		[Fact]
		public void JsonFileProxyAnswersFromTheFileAndFailsWithoutOne()
		{
			var dir = Path.Combine(Application.streamingAssetsPath, "APIProxy");
			Directory.CreateDirectory(dir);
			File.WriteAllText(Path.Combine(dir, "GetLocalizedTextList.json"), "{\"list\":[1,2]}");
			new GameObject("ApiPump").AddComponent<ApiPump>();

			Zenlavan.WebAPI.APIResponse found = null, missing = null;
			Zenlavan.WebAPI.APICallInterface.Request(new Zenlavan.WebAPI.Request.GetLocalizedTextList("1", null), r => found = r, Zenlavan.WebAPI.ProxyType.JsonFile);
			Zenlavan.WebAPI.APICallInterface.Request(new Zenlavan.WebAPI.RequestBase("NoFileForThis", null, null, null, 0), r => missing = r, Zenlavan.WebAPI.ProxyType.JsonFile);
			Assert.True(Frames.RunUntil(() => found != null && missing != null));

			// An empty result_info is what a found file gives.
			Assert.Equal("", found.result_info);
			Assert.Equal("{\"list\":[1,2]}", found.result_data);
			Assert.True(found.isFromJson);
			Assert.Equal("file_not_found", missing.result_info);
		}

		[Fact]
		public void SecureValueRefusesAValueChangedBehindItsBack()
		{
			var secure = new SecureValue<int>(100);
			secure.Value = 120;
			Assert.True(secure.UpdateSecurity());
			Assert.Equal(120, secure.Value);

			// A memory editor writes the field directly.
			typeof(SecureValue<int>).GetField("_value", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(secure, 9999);
			// The direct write bypasses the setter, so the check no longer matches.
			Assert.False(secure.UpdateSecurity());
			Assert.False(secure.IsValidValue());
			secure.Value = 5;
			// Once the check has failed, the setter no longer takes a new value.
			Assert.Equal(9999, secure.Value);
		}
	}
}
