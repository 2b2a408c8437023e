using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;
using Zenlavan;
using static Game.Tests.Steps;

namespace Game.Tests
{
	/// <summary>
	/// The program as the start runs it, against the game server stand-in: launched once for the test process, as the player's
	/// process is (its setup runs once a process); each test goes on from there, rebooting as the game does.
	/// </summary>
	public class ProgramFixture : IDisposable
	{
		public readonly List<string> FirstScenes;
		public readonly bool FirstAsked;
		readonly Process m_Server;

		public ProgramFixture()
		{
			EngineLoop.Reset();
			// A new process makes the singletons' root, kept across scene loads, on first use; an earlier test's Reset removed it.
			UnityEngine.Object.DontDestroyOnLoad(new GameObject("Singleton"));

			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:" + port);

			string root = AppContext.BaseDirectory;
			while (!File.Exists(Path.Combine(root, "Game.sln"))) root = Path.GetDirectoryName(root.TrimEnd('/'));
			m_Server = Process.Start(new ProcessStartInfo("dotnet", "run --project " + Path.Combine(root, "stubs", "GameServer") + " -- --port " + port)
			{
				RedirectStandardOutput = true, UseShellExecute = false,
			});
			string line;
			while ((line = m_Server.StandardOutput.ReadLine()) != null && !line.StartsWith("GameServer listening")) { }
			m_Server.StandardOutput.ReadToEndAsync();	// keeps its log lines flowing

			Host.FirstScene.Launch();
			FirstScenes = Steps.RunToHome(null, out FirstAsked);
		}

		public void Dispose()
		{
			m_Server.Kill(true);
			EngineLoop.Reset();
		}
	}

	[CollectionDefinition("Program")]
	public class ProgramCollection : ICollectionFixture<ProgramFixture> { }

	/// <summary>What a player does on the way: the terms, the title, Home.</summary>
	public static class Steps
	{
		public const string AGREE = "/UIRootMain/CmnDialog/Window/Button_R";	// the terms dialog's Agree button
		public const string START = "/UIRootMain/UI_Canvas_Title/UI_Layout_Title/Button_Start";
		public const string TAKEOVER = "/UIRootMain/UI_Canvas_Title/UI_Layout_Title/Button_Takeover";
		public const string HOME_MENU = "/UIRootMain/UI_Canvas_Home/UI_Layout_Home/Menu";

		/// <summary>The message of the last terms dialog agreed to.</summary>
		public static string TermsMessage;

		/// <summary>Runs frames until Home is up, noting the scenes in turn, pressing Agree on the terms dialog and Start on the title.</summary>
		public static List<string> RunToHome(SceneBase oldRoot, out bool asked)
		{
			var scenes = RunToTitle(oldRoot, out asked);
			Host.Command.Tap(START);
			Frames.RunUntil(() =>
			{
				var scene = CurrentRoot().GetSubScene<SceneBase>(true);
				if (null != scene && scenes[scenes.Count - 1] != scene.GetType().Name) scenes.Add(scene.GetType().Name);
				return scene is App.Scene.Home && null != GameObject.Find("/UIRootMain/UI_Canvas_Home") && !App.LocalSystem<App.Scene.NowLoading>.Instance.IsActive();
			}, 60);
			return scenes;
		}

		/// <summary>
		/// Runs frames until the title's buttons are up, noting the scenes in turn and pressing Agree on the terms dialog; the
		/// scenes of oldRoot, the root before a reboot, are not noted.
		/// </summary>
		public static List<string> RunToTitle(SceneBase oldRoot, out bool asked)
		{
			var scenes = new List<string>();
			var tapped = new HashSet<GameObject>();
			Frames.RunUntil(() =>
			{
				var root = CurrentRoot();
				if (null != oldRoot && ReferenceEquals(root, oldRoot)) return false;	// the scenes of the last boot until the reboot
				var scene = null != root ? root.GetSubScene<SceneBase>(true) : null;
				if (null != scene && (0 == scenes.Count || scenes[scenes.Count - 1] != scene.GetType().Name)) scenes.Add(scene.GetType().Name);
				var agree = GameObject.Find(AGREE);
				if (null != agree && agree.activeInHierarchy && tapped.Add(agree))
				{
					TermsMessage = TextOf("/UIRootMain/CmnDialog/Window/Message");
					Host.Command.Tap(AGREE);
				}
				return scene is App.Scene.Title && null != GameObject.Find(START) && !App.LocalSystem<App.Scene.NowLoading>.Instance.IsActive();
			}, 60);
			asked = 0 < tapped.Count;
			return scenes;
		}

		/// <summary>Runs frames until the object at the path is active, for at most the given real seconds.</summary>
		public static bool RunUntilShown(string path, double seconds = 20)
		{
			return Frames.RunUntil(() => Shown(path), seconds);
		}

		/// <summary>Runs frames until the loading overlay is gone and the menu has had a few frames.</summary>
		public static void Settle()
		{
			for (int i = 0; i < 3; i++) EngineLoop.RunFrame();
			Assert.True(Frames.RunUntil(() => !App.LocalSystem<App.Scene.NowLoading>.Instance.IsActive(), 20));
			for (int i = 0; i < 3; i++) EngineLoop.RunFrame();
		}

		public static bool Shown(string path)
		{
			var go = GameObject.Find(path);
			return null != go && go.activeInHierarchy;
		}

		/// <summary>The object's text, without growing a Text on a placeholder; null when the object or its text is not there.</summary>
		public static string TextOf(string path)
		{
			var go = GameObject.Find(path);
			var text = null != go ? Array.Find(go.GetComponents<Component>(), c => c is UnityEngine.UI.Text) as UnityEngine.UI.Text : null;
			return null != text ? text.text : null;
		}

		/// <summary>Back to the first scene, as the game's own reboot does, and on to Home.</summary>
		public static void RebootToHome()
		{
			bool asked;
			var oldRoot = CurrentRoot();
			Assert.True(App.AppInterface.Reboot());
			RunToHome(oldRoot, out asked);
		}

		public static SceneBase CurrentRoot()
		{
			return Singleton<Zenlavan.SceneManager>.IsInstance ? Singleton<Zenlavan.SceneManager>.Instance.RootScene : null;
		}
	}

	/// <summary>The start: Boot, the title's packs and login, Home; the saved account; the takeover.</summary>
	[Collection("Program")]
	public class BootTests
	{
		const string CODE_INPUT = "/UIRootMain/UI_Canvas_POP_CodeInput/UI_Layout_POP_CodeInput/Window/Point/Set";
		readonly ProgramFixture m_Program;

		public BootTests(ProgramFixture program)
		{
			m_Program = program;
		}

		[Fact]
		public void BootsToHomeAndReusesTheSavedAccountAfterAReboot()
		{
			// The first start: the terms in the built-in texts, a new account.
			Assert.Equal(new[] { "Boot", "EndPoint", "AgreePolicy", "Title", "GetMasterData", "Home" }, m_Program.FirstScenes);
			Assert.True(m_Program.FirstAsked);
			Assert.Equal("利用規約とプライバシーポリシーをお読みのうえ、同意してください。", TermsMessage);
			bool asked;
			string account = Zenlavan.WebAPI.APIEnvironment.AccountData.gameuser_id;
			Assert.False(string.IsNullOrEmpty(account));

			// Back to the first scene: the saved account logs in and the agreed terms are not asked again; the sound files
			// installed before are found by their hashes and not downloaded again.
			var oldRoot = CurrentRoot();
			var console = Console.Out;
			var output = new StringWriter();
			Console.SetOut(output);
			Assert.True(App.AppInterface.Reboot());
			var scenes = RunToHome(oldRoot, out asked);
			Console.SetOut(console);
			Assert.Equal(new[] { "Boot", "EndPoint", "AgreePolicy", "Title", "GetMasterData", "Home" }, scenes);
			Assert.False(asked);
			Assert.Contains("[SoundCache] SameHash :BGM", output.ToString());
			Assert.Contains("[SoundCache] SameHash :Voice", output.ToString());
			Assert.DoesNotContain("[SoundDownloadUrl]", output.ToString());
			Assert.Equal(account, Zenlavan.WebAPI.APIEnvironment.AccountData.gameuser_id);
		}

		[Fact]
		public void TheTitleDownloadsThePacksAndATakeoverCodeFromCodeIssueMovesTheAccount()
		{
			bool asked;
			RebootToHome();
			// The resource group's pack is on this device and serves the menus' asset bundles.
			Assert.True(File.Exists(FileManager.GetPathFromDataPath(FileManager.DataPath.LibraryCaches, "Resource/resource000")));
			Assert.True(Singleton<PackFileManager>.Instance.ContainsFileId(ResourceLoader.PackGroup, "ui/menu/home"));
			string account = Zenlavan.WebAPI.APIEnvironment.AccountData.gameuser_id;

			// CodeIssue issues a code as it opens; its copy button puts "uid\ncode" on the clipboard.
			Host.Command.Tap(HOME_MENU + "/CodeIssue");
			string copy = "/UIRootMain/UI_Canvas_POP_CodeIssue/UI_Layout_POP_CodeIssue/Window/Point/Set/Window/Button_N_Child";
			Assert.True(RunUntilShown(copy));
			var console = Console.Out;
			var output = new StringWriter();
			Console.SetOut(output);
			Host.Command.Tap(copy);
			Console.SetOut(console);
			string[] clipboard = output.ToString().Substring(output.ToString().IndexOf("Clipboard: ") + 11).Trim().Split('\n');

			// Another device: no saved account, so the title logs in with a new one.
			File.Delete(FileManager.GetPathFromDataPath(FileManager.DataPath.Documents, Zenlavan.WebAPI.Request.Login.GetAccountDataFileName()));
			var oldRoot = CurrentRoot();
			Assert.True(App.AppInterface.Reboot());
			RunToTitle(oldRoot, out asked);
			Assert.NotEqual(account, Zenlavan.WebAPI.APIEnvironment.AccountData.gameuser_id);
			Host.Command.Tap(TAKEOVER);
			Assert.True(RunUntilShown(CODE_INPUT + "/Window/Button_Y_Child"));

			// Nothing typed: the code's own message.
			Host.Command.Tap(CODE_INPUT + "/Window/Button_Y_Child");
			Assert.True(RunUntilShown("/UIRootMain/CmnDialog/Window/Message"));
			Assert.Equal("Takeover_EmptyUID", GameObject.Find("/UIRootMain/CmnDialog/Window/Message").GetComponent<UnityEngine.UI.Text>().text);
			Host.Command.Tap("/UIRootMain/CmnDialog/Window/Button_C");

			// The code from CodeIssue: the account is saved, and the reboot logs in with it.
			Host.Command.Type(CODE_INPUT + "/Window/Button_Name/Window/InputField", clipboard[0]);
			Host.Command.Type(CODE_INPUT + "/Window/Button_Code/Window/InputField", clipboard[1]);
			Host.Command.Tap(CODE_INPUT + "/Window/Button_Y_Child");
			Assert.True(Frames.RunUntil(() => account == Zenlavan.WebAPI.APIEnvironment.AccountData.gameuser_id, 20));
			oldRoot = CurrentRoot();
			Host.Command.Tap(CODE_INPUT + "/Window_OK/Button_Y_Child");
			RunToHome(oldRoot, out asked);
			Assert.Equal(account, Zenlavan.WebAPI.APIEnvironment.AccountData.gameuser_id);
		}
	}
}
