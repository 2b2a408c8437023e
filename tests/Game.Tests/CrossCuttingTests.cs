using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Zenlavan;

namespace Game.Tests
{
	/// <summary>The jobs with no server part: ADV script parsing, the list view, the deck board's chips, the error scene.</summary>
	public class CrossCuttingTests
	{
		public CrossCuttingTests()
		{
			EngineLoop.Reset();
			UnityEngine.Object.DontDestroyOnLoad(new GameObject("Singleton"));
			new GameObject("ApiPump").AddComponent<ApiPump>();
		}

		static object Run(EnhancedEnumerator coroutine)
		{
			Assert.True(Frames.RunUntil(() => !coroutine.MoveNext()));
			return coroutine.Current;
		}

		[Fact]
		public void AdvParserReadsTheTextsAndTheSequenceLabels()
		{
			// The inspector's two text assets of an AdvSource.
			var source = new GameObject("Adv").AddComponent<App.AdvSource>();
			typeof(App.AdvSource).GetField("m_TextSource", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
				.SetValue(source, new TextAsset("[{\"id\":\"t1\",\"text\":\"{0} has {1}\"},{\"id\":\"t2\",\"text\":\"Bye\"}]"));
			typeof(App.AdvSource).GetField("m_SeqSource", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
				.SetValue(source, new TextAsset("<adv><item seq=\"label\" name=\"start\"/><item seq=\"nothing\" name=\"x\"/><item seq=\"LABEL\" name=\"end\"/></adv>"));

			var data = Run(App.AdvParser.LoadAdvData(source)) as App.AdvData;
			Assert.NotNull(data);
			Assert.Equal(2, data.GetSeqList().Count);
			Assert.Equal(0, data.GetLabelIndex("start"));
			Assert.Equal(1, data.GetLabelIndex("end"));
			Assert.Equal(-1, data.GetLabelIndex("x"));
			string name;
			data.GetSeqList()[1].GetParam("name", out name);
			Assert.Equal("end", name);
			Assert.Equal("Bye", data.GetText("t2").OrgContent);
			Assert.Equal("Kit has 3", data.GetTextEx("t1", "Kit", "3").OrgContent);
		}

		[Fact]
		public void TheListViewMakesARowForEachItemData()
		{
			var parent = new GameObject("Canvas").AddComponent<RectTransform>();
			parent.sizeDelta = new Vector2(400f, 400f);
			var row = new GameObject("Row").AddComponent<RectTransform>();
			row.sizeDelta = new Vector2(400f, 40f);
			var view = App.LVUtil.InitListView<App.ListView>(ListViewBase.Direction.Vertical, parent, "List", row.gameObject);
			var shown = new Dictionary<string, GameObject>();
			view.SetInitializeItemCallback((target, p) => null);
			view.SetItemDataChangedCallback((target, p) => { shown[(string)((ListItemData)p[1]).ItemData] = target; return null; });
			foreach (string s in new[] { "a", "b", "c" }) view.AddItemData<ListItemData>("item" + s, s);
			view.RepositionItem();

			Assert.True(Frames.RunUntil(() => shown.Count == 3));
			Assert.Equal(3, new HashSet<GameObject>(shown.Values).Count);
			Assert.All(shown.Values, go => Assert.Equal(view.Content, go.transform.parent));
		}

		[Fact]
		public void AChipDroppedOnASlotIsSetThereAndLeavesItOnTheList()
		{
			// The deck board: one slot (type 0, no. 0) and a chip of the owned list (type 1, inventory id 7).
			var board = new GameObject("Board");
			board.SetActive(false);
			var slot = new GameObject("Slot").AddComponent<App.Droppable>();
			slot.transform.SetParent(board.transform);
			slot.gameObject.AddComponent<Animator>();
			slot.UniqueId = 0;
			var list = new GameObject("List").AddComponent<App.Droppable>();
			list.transform.SetParent(board.transform);
			list.Type = 1;
			var chip = new GameObject("Chip").AddComponent<App.Draggable>();
			chip.gameObject.AddComponent<RectTransform>();
			chip.transform.SetParent(board.transform);
			chip.Type = 1;
			chip.UniqueId = 7;
			var placed = new GameObject("Placed").AddComponent<App.Draggable>();
			placed.gameObject.AddComponent<RectTransform>();
			placed.transform.SetParent(board.transform);
			board.AddComponent<App.SkillCustomize>();
			board.SetActive(true);
			var pointer = new PointerEventData(null) { pointerId = 0, dragging = true };

			// Drag the chip over the slot and drop it: the slot lights while it hovers, and takes the chip.
			pointer.pointerDrag = chip.gameObject;
			chip.OnBeginDrag(pointer);
			slot.OnPointerEnter(pointer);
			Assert.Equal(1, slot.GetComponent<Animator>().GetInteger("Select"));
			slot.OnDrop(pointer);
			Assert.True(chip.IsMoveEnd);
			chip.OnEndDrag(pointer);
			Assert.Equal(0, slot.GetComponent<Animator>().GetInteger("Select"));

			// The chip is on the board now: it cannot be caught from the list again.
			chip.OnBeginDrag(pointer);
			Assert.Equal(-1, board.GetComponent<App.SkillCustomize>().PointerId);

			// The slot's chip let go over the list leaves the board, and the list's chip can be caught again.
			pointer.pointerDrag = placed.gameObject;
			placed.OnBeginDrag(pointer);
			Assert.Equal(0, board.GetComponent<App.SkillCustomize>().PointerId);
			list.OnDrop(pointer);
			placed.OnEndDrag(pointer);
			pointer.pointerDrag = chip.gameObject;
			chip.OnBeginDrag(pointer);
			Assert.Equal(0, board.GetComponent<App.SkillCustomize>().PointerId);
		}
	}

	/// <summary>The error scene, where the settings send the program on a security error.</summary>
	[Collection("Program")]
	public class ErrorSceneTests
	{
		public ErrorSceneTests(ProgramFixture program) { }

		[Fact]
		public void TamperingLeadsToTheErrorSceneWhoseButtonReboots()
		{
			// The first scene's settings: a security error (a secure value changed behind its back) redirects to the error scene.
			Assert.Equal(Host.FirstScene.ErrorSceneName, Settings.SettingObject.GetInstance().SystemSetting.SecurityErrorSceneName);
			var oldRoot = Steps.CurrentRoot();

			// A memory editor writes a checked value directly.
			var secure = new SecureValue<int>(100);
			Singleton<SecurityManager>.Instance.AddSecurity(secure, 0.1f);
			typeof(SecureValue<int>).GetField("_value", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(secure, 9999);
			Assert.True(Frames.RunUntil(() => null != GameObject.Find("ErrorScene")));
			Singleton<SecurityManager>.Instance.ClearSecurity();
			const string MESSAGE = "/UIRootMain/CmnDialog/Window/Message";
			Assert.True(Frames.RunUntil(() => { var m = GameObject.Find(MESSAGE); return null != m && m.activeInHierarchy && "Error_Text" == m.GetComponent<UnityEngine.UI.Text>().text; }));

			// Its button reboots: the first scene again, and on to Home.
			Host.Command.Tap("/UIRootMain/CmnDialog/Window/Button_C");
			bool asked;
			Assert.Equal("Home", Steps.RunToHome(oldRoot, out asked)[^1]);
			Assert.Null(GameObject.Find("ErrorScene"));
		}
	}
}
