// The start: does the Unity player's part (loads the first scene, runs frames) and the input device's and the
// screen's part through a few lines read from standard input (tap, type, drag, screen, wait, quit).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
	/// <summary>The first scene: the Settings object (inspector values from Assets/Settings.json) and the Bootstrap object.</summary>
	public static class FirstScene
	{
		public const string Name = "Main";

		public static void Build()
		{
			// Unity fills serialized fields before Awake: add the component to an inactive object, fill it, then activate.
			var settingsObject = new GameObject("Settings");
			settingsObject.SetActive(false);
			var settings = settingsObject.AddComponent<Settings.SettingObject>();
			var json = Path.Combine(AppContext.BaseDirectory, "Settings.json");
			if (File.Exists(json))
			{
				JsonUtility.FromJsonOverwrite(File.ReadAllText(json), settings);
			}
			// GAME_SERVER_URL points the first request at a game server on another port of this machine.
			var server = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
			if (!string.IsNullOrEmpty(server) && settings.Current != null)
			{
				settings.Current.NetworkSetting.ServerURL = settings.Current.NetworkSetting.ServerURL_SSL = server;
			}
			settingsObject.SetActive(true);
			new GameObject("EventSystem").AddComponent<EventSystem>();

			new GameObject("Bootstrap").AddComponent<App.Bootstrap>();
		}

		/// <summary>The error scene, where the settings' exception and security-error redirects lead: the ErrorScene object.</summary>
		public const string ErrorSceneName = "Error";

		public static void BuildErrorScene()
		{
			new GameObject("ErrorScene").AddComponent<App.ErrorScene>();
		}

		/// <summary>Sets the engine up as the player does at launch and loads the first scene.</summary>
		public static void Launch()
		{
			EngineLoop.FirstSceneName = Name;
			EngineLoop.FirstSceneBuilder = Build;
			EngineLoop.SceneBuilders[ErrorSceneName] = BuildErrorScene;
			UnityEngine.SceneManagement.SceneManager.LoadScene(Name);
		}
	}

	public static class Program
	{
		public static int Main(string[] args)
		{
			int frameLimit = int.MaxValue;
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--frames" && i + 1 < args.Length) frameLimit = int.Parse(args[++i]);
			}

			var lines = new BlockingCollection<string>();
			var reader = new Thread(() =>
			{
				string line;
				while ((line = Console.In.ReadLine()) != null) lines.Add(line);
				lines.CompleteAdding();
			}) { IsBackground = true };
			reader.Start();

			FirstScene.Launch();
			int waitFrames = 0;
			var clock = System.Diagnostics.Stopwatch.StartNew();
			for (int frame = 0; frame < frameLimit && !EngineLoop.QuitRequested; frame++)
			{
				while (waitFrames == 0 && lines.TryTake(out var line))
				{
					if (!Command.Run(line.Trim(), ref waitFrames)) frameLimit = 0;
				}
				if (waitFrames > 0) waitFrames--;
				Command.Held.RemoveAll(touch => !touch.MoveNext());
				EngineLoop.RunFrame();
				// Frames keep to real time, as on the device: the server answers in real time.
				var ahead = (frame + 1) * EngineLoop.FrameStep * 1000 - clock.Elapsed.TotalMilliseconds;
				if (ahead > 0) Thread.Sleep((int)ahead);
			}
			// The player's process ends with it, worker threads and all.
			Environment.Exit(0);
			return 0;
		}
	}

	/// <summary>The input lines: what a finger and an eye on the device would do.</summary>
	public static class Command
	{
		/// <summary>The touches held now (drag lines), each stepped before a frame until it is lifted.</summary>
		public static readonly List<IEnumerator> Held = new List<IEnumerator>();

		/// <returns>false on quit.</returns>
		public static bool Run(string line, ref int waitFrames)
		{
			if (line.Length == 0) return true;
			var parts = line.Split(' ', 3);
			switch (parts[0])
			{
				case "quit":
					return false;
				case "wait":
					waitFrames = parts.Length > 1 ? int.Parse(parts[1]) : 1;
					break;
				case "screen":
					Console.Write(Screen());
					break;
				case "drag":
					parts = line.Split(' ');
					if (parts.Length > 4) Held.Add(Drag(parts[1], float.Parse(parts[2]), float.Parse(parts[3]), int.Parse(parts[4])));
					break;
				case "tap":
					if (parts.Length > 1) Tap(line.Substring(4).Trim());
					break;
				case "type":
					if (parts.Length > 1) Type(parts[1], parts.Length > 2 ? parts[2] : "");
					break;
				default:
					Console.WriteLine("unknown command: " + parts[0]);
					break;
			}
			return true;
		}

		static GameObject Find(string path)
		{
			var go = GameObject.Find(path.StartsWith("/") ? path : "/" + path);
			if (go == null) Console.WriteLine("not found: " + path);
			return go;
		}

		/// <summary>A tap on the object: pointer down, up and click through uGUI's handlers (Button, Toggle, IPointerClickHandler), and NGUI's OnClick message.</summary>
		public static void Tap(string path)
		{
			var go = Find(path);
			if (go == null) return;
			var pointer = new PointerEventData(EventSystem.current) { clickCount = 1, pointerPressRaycast = new RaycastResult { gameObject = go } };
			ExecuteEvents.ExecuteHierarchy(go, pointer, ExecuteEvents.pointerDownHandler);
			ExecuteEvents.ExecuteHierarchy(go, pointer, ExecuteEvents.pointerUpHandler);
			ExecuteEvents.ExecuteHierarchy(go, pointer, ExecuteEvents.pointerClickHandler);
			if (Array.Exists(go.GetComponents<Component>(), c => c is UIButton))
			{
				go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			}
		}

		/// <summary>
		/// A touch held on the object, stepped before each frame: pointer down and a drag to (dx, dy) screen pixels from the
		/// press point before each of the next n frames, then pointer up (IPointerDownHandler, IDragHandler, IPointerUpHandler).
		/// </summary>
		public static IEnumerator Drag(string path, float dx, float dy, int n)
		{
			var go = Find(path);
			if (go == null) yield break;
			var press = new Vector2(go.transform.position.x, go.transform.position.y);
			var pointer = new PointerEventData(EventSystem.current) { pressPosition = press, position = press, pointerPressRaycast = new RaycastResult { gameObject = go } };
			ExecuteEvents.ExecuteHierarchy(go, pointer, ExecuteEvents.pointerDownHandler);
			for (int i = 0; i < n; i++)
			{
				pointer.position = press + new Vector2(dx, dy);
				ExecuteEvents.ExecuteHierarchy(go, pointer, ExecuteEvents.dragHandler);
				yield return null;
			}
			ExecuteEvents.ExecuteHierarchy(go, pointer, ExecuteEvents.pointerUpHandler);
		}

		/// <summary>Text entry into an InputField, then its end-edit event.</summary>
		public static void Type(string path, string text)
		{
			var go = Find(path);
			var input = go == null ? null : (InputField)Array.Find(go.GetComponents<Component>(), c => c is InputField);
			if (input == null) return;
			input.ActivateInputField();
			input.text = text;
			input.DeactivateInputField();
		}

		/// <summary>The active UI objects under each canvas or panel, in hierarchy order, with their texts.</summary>
		public static string Screen()
		{
			var sb = new StringBuilder();
			foreach (var root in EngineLoop.RootObjects())
			{
				Walk(root.transform, 0, false, sb);
			}
			return sb.ToString();
		}

		static void Walk(Transform t, int depth, bool underUi, StringBuilder sb)
		{
			var go = t.gameObject;
			if (!go.activeInHierarchy) return;
			// The components the object has, without asking for one: a placeholder would grow what is asked of it.
			var components = go.GetComponents<Component>();
			foreach (var c in components) underUi |= c is Canvas || c is UIPanel;
			if (underUi)
			{
				sb.Append(' ', depth * 2).Append(go.name);
				foreach (var c in components)
				{
					if (c is Text text) sb.Append(" \"").Append(text.text).Append('"');
					else if (c is UILabel label) sb.Append(" \"").Append(label.text).Append('"');
					else if (c is InputField input) sb.Append(" [").Append(input.text).Append(']');
					else if (c is Button || c is UIButton) sb.Append(c is Button b && !b.IsInteractable() ? " (button, disabled)" : " (button)");
					else if (c is Toggle toggle) sb.Append(toggle.isOn ? " (on)" : " (off)");
				}
				sb.Append('\n');
			}
			for (int i = 0; i < t.childCount; i++)
			{
				Walk(t.GetChild(i), underUi ? depth + 1 : depth, underUi, sb);
			}
		}
	}
}
