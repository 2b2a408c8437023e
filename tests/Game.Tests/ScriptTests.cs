using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;
using Zenlavan;
using Zenlavan.WebAPI;

namespace Game.Tests
{
	/// <summary>The first scene of the script test: it hands on to a Lua scene through Root's EntryScriptScene path.</summary>
	public class ScriptBootScene : SceneBase
	{
		protected override void UpdateScene() { Exit(new EntryScriptSceneController(null, "$.test.scene", 7)); }
	}

	/// <summary>The script proxy as a game sets it up: its script comes from the built-in scripts, the API name picks the function.</summary>
	public class TestScriptProxy : APIProxy_ScriptBase
	{
		public override string ScriptFilename { get { return "$.test.api"; } }
		protected override string getFunctionName(APIContext context) { return context.Request.APIName; }
	}

	/// <summary>Lua scripting: the built-in scripts pack read by ScriptLoader, a script scene under Root, an API answered by a script.</summary>
	public class ScriptTests
	{
		const string SCENE = @"
function StartScene()
	context.component:setParam('answer', context.component.Argument * 6)
end
function UpdateScene()
	if context.component:getParam('answer') then context.component:Exit(nil) end
end";

		const string API = @"
function Sum(context)
	local r = Zenlavan.WebAPI.APIResponse('1', '')
	r.result_data = '{""sum"":' .. (tonumber(context.Request:GetParam('a')) + tonumber(context.Request:GetParam('b'))) .. '}'
	return r
end";

		public ScriptTests()
		{
			EngineLoop.Reset();
			UnityEngine.Object.DontDestroyOnLoad(new GameObject("Singleton"));
		}

		/// <summary>The built-in scripts pack in the format PackFileManager reads (as the download server's packs are made), under Resources.</summary>
		static void WriteBuiltinScripts(Dictionary<string, string> scripts)
		{
			const string PACK = "ECOEE430ZZNGMS3EJPBNUPTYE7";
			const int ENTRY = 280;
			int headSize = 10 + ENTRY * scripts.Count;
			var head = new byte[headSize - 6];
			var data = new MemoryStream();
			PackUtility.SetBytesFromInt_LE(head, 0, scripts.Count);
			int at = 4;
			foreach (var script in scripts)
			{
				Encoding.ASCII.GetBytes(script.Key).CopyTo(head, at);
				byte[] bytes = Encoding.UTF8.GetBytes(script.Value);
				PackUtility.CryptBlockDataFromKey(true, bytes, 0, bytes.Length, script.Key);
				PackUtility.SetBytesFromInt_LE(head, at + 256, headSize + (int)data.Length);
				PackUtility.SetBytesFromInt_LE(head, at + 260, bytes.Length);
				data.Write(bytes, 0, bytes.Length);
				at += ENTRY;
			}
			PackUtility.CryptDataFromKey(true, head, 0, head.Length, PACK);
			var file = new MemoryStream();
			file.Write(new[] { (byte)'P', (byte)'K' }, 0, 2);
			var size = new byte[4];
			PackUtility.SetBytesFromInt_LE(size, 0, headSize);
			file.Write(size, 0, 4);
			file.Write(head, 0, head.Length);
			data.WriteTo(file);
			string dir = Path.Combine(AppContext.BaseDirectory, "Resources", App.ScriptLoader.GROUP_BUILTIN_SCRIPTS);
			Directory.CreateDirectory(dir);
			File.WriteAllBytes(Path.Combine(dir, PACK + ".bytes"), file.ToArray());
		}

		[Fact]
		public void AScriptSceneUnderRootAndAScriptProxyRunTheBuiltinScripts()
		{
			WriteBuiltinScripts(new Dictionary<string, string> { { "test/scene", SCENE }, { "test/api", API } });
			new GameObject("ApiPump").AddComponent<ApiPump>();
			EnhancedEnumerator setup = App.ScriptLoader.SetupBuiltin();
			Assert.True(Frames.RunUntil(() => !setup.MoveNext()));

			// Root enters the script scene that the first scene's controller names; the script computes from its argument.
			var sceneManager = SceneManager.GetInstance(forceCreate: true);
			sceneManager.EntryBootScene<App.Scene.Root, ScriptBootScene>();
			DefaultScriptScene scene = null;
			Assert.True(Frames.RunUntil(() => null != (scene = sceneManager.RootScene.GetSubScene<DefaultScriptScene>()) && null != scene.getParam("answer")));
			Assert.Equal(42.0, scene.getParam("answer"));
			// The script ends its scene with no next one: Root quits.
			Assert.True(Frames.RunUntil(() => EngineLoop.QuitRequested));

			// An API sent through the script proxy: the script's function of that name answers.
			APIContext.SetProxyScriptType<TestScriptProxy>();
			APIResponse response = null;
			var request = new RequestBase("Sum", null, null, null, 0);
			request.SetParam("a", "19");
			request.SetParam("b", "23");
			APICallInterface.Request(request, r => response = r, ProxyType.Script);
			Assert.True(Frames.RunUntil(() => null != response));
			Assert.Equal("", response.result_info);
			Assert.Equal("{\"sum\":42}", response.result_data);
		}
	}
}
