using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zenlavan;
using App.Scene;
using static Game.Tests.Steps;

namespace Game.Tests
{
	/// <summary>Home's battle menus, entered as a player does; with no stage scene here the battle goes back to Home.</summary>
	[Collection("Program")]
	public class BattleMenuTests
	{
		const string AD_CLOSE = "/UIRootMain/UI_Canvas_Advertisement/UI_Layout_Advertisement/DownRoot/DownBG/Button_N";
		const string DIALOG = "/UIRootMain/CmnDialog/Window";
		const string ANNOUNCE = "/UIRootMain/UI_Canvas_POP_MenuBattle_Announce/UI_Layout_BattleSetting_Announce/Window/Button_N";

		public BattleMenuTests(ProgramFixture program) { }

		[Fact]
		public void TheSoloAndTutorialBattlesLeaveHomeForTheirScenesAndComeBackToHome()
		{
			RebootToHome();
			Settle();

			// BattleAlone: its pop-up starts the battle by itself once the offline room is joined (Button_N would cancel).
			bool announced;
			Assert.Equal(new[] { "Home", "BattleAlone", "Home" }, Battle("/BattleAlone", out announced));
			Assert.True(announced);
			Assert.Equal(Home.eFrom.BATTLE, CurrentRoot().GetSubScene<Home>(true).EntryParam);

			// BattleTutorial: no pop-up; back to Home from TITLE the first time (it clears the first-battle tutorial), then from BATTLE.
			bool first = !SingletonGO<App.TutorialManager>.Instance.CheckCleared(App.TutorialDefine.Kind.BATTLE_FIRST);
			Assert.Equal(new[] { "Home", "BattleTutorial", "Home" }, Battle("/BattleTutorial", out announced));
			Assert.Equal(first ? Home.eFrom.TITLE : Home.eFrom.BATTLE, CurrentRoot().GetSubScene<Home>(true).EntryParam);
			Assert.True(SingletonGO<App.TutorialManager>.Instance.CheckCleared(App.TutorialDefine.Kind.BATTLE_FIRST));
		}

		/// <summary>
		/// Taps the Home menu button (closing the notice banner and the menu's tutorial notice on the way) and runs frames
		/// until a new Home is up, noting the root scenes in turn.
		/// </summary>
		static List<string> Battle(string button, out bool announced)
		{
			var scenes = new List<string>();
			SceneBase last = null;
			bool tapped = false, popup = false;
			Assert.True(Frames.RunUntil(() =>
			{
				var scene = CurrentRoot().GetSubScene<SceneBase>(true);
				if (null != scene && !ReferenceEquals(scene, last)) { scenes.Add(scene.GetType().Name); last = scene; }
				popup |= Shown(ANNOUNCE);
				if (Tappable(AD_CLOSE)) Host.Command.Tap(AD_CLOSE);
				else if (!tapped && Tappable(HOME_MENU + button)) { Host.Command.Tap(HOME_MENU + button); tapped = true; }
				if (Tappable(DIALOG + "/Button_C")) Host.Command.Tap(DIALOG + "/Button_C");
				return 3 == scenes.Count && Shown(HOME_MENU) && !App.LocalSystem<NowLoading>.Instance.IsActive();
			}, 60), string.Join(" ", scenes));
			announced = popup;
			return scenes;
		}

		static bool Tappable(string path)
		{
			var go = GameObject.Find(path);
			var b = null != go && go.activeInHierarchy ? Array.Find(go.GetComponents<Component>(), c => c is Button) as Button : null;
			return null != b && b.interactable;
		}

		[Fact]
		public void TheTrainingRoomIsMadeAndJoinedByIdWithOneOfFourAndItsStartDisabled()
		{
			RebootToHome();
			Settle();
			const string P = "/UIRootMain/UI_Canvas_POP_TrainingBattle_Child/UI_Layout_POP_Default/Window/Point/UI_Parts_TrainingBattle/";

			// Home -> BattleTraining (the banner and the menu's tutorial notice closed on the way) -> Create: the room, alone in it.
			Assert.True(Frames.RunUntil(() =>
			{
				if ("1/4" == TextOf(P + "Id_Display/Text_TimeNum")) return true;
				if (Tappable(AD_CLOSE)) Host.Command.Tap(AD_CLOSE);
				else if (Tappable(HOME_MENU + "/BattleTraining")) Host.Command.Tap(HOME_MENU + "/BattleTraining");
				if (Tappable(DIALOG + "/Button_C")) Host.Command.Tap(DIALOG + "/Button_C");
				if (Tappable(P + "Select/Button_Y_Child")) Host.Command.Tap(P + "Select/Button_Y_Child");
				return false;
			}, 60));
			Assert.False(Tappable(P + "Id_Display/Button_Y"));	// the start: disabled below two players

			// Back, then join by the room's id (the room is kept in this process), then by an id that no room has.
			Assert.Equal("1/4", Join(P, "Id_Display/Button_N", TextOf(P + "Id_Display/Text_IDNum"), () => TextOf(P + "Id_Wait/Text_TimeNum")));
			Assert.Equal("RoomJoinFailed", Join(P, "Id_Wait/Button_N", "1", () => Shown(DIALOG) ? TextOf(DIALOG + "/Message") : null));
			Host.Command.Tap(DIALOG + "/Button_C");
			Host.Command.Tap("/UIRootMain/UI_Canvas_POP_TrainingBattle_Child/UI_Layout_POP_Default/Window/Button_N");
			Assert.True(Frames.RunUntil(() => Tappable(HOME_MENU + "/BattleTraining"), 20));
		}

		/// <summary>Taps back to Select, then the entry, types the id and searches; runs frames until the answer is there.</summary>
		static string Join(string P, string back, string id, Func<string> answer)
		{
			Host.Command.Tap(P + back);
			Host.Command.Tap(P + "Select/Button_N1_Child");
			Host.Command.Type(P + "Id_Input/InputField", id);
			Host.Command.Tap(P + "Id_Input/Button_Y");
			Frames.RunUntil(() => !string.IsNullOrEmpty(answer()), 20);
			return answer();
		}
	}
}
