using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zenlavan;
using App;
using App.Scene;
using static Game.Tests.Steps;

namespace Game.Tests
{
	/// <summary>Home's battle menus, entered as a player does: the battle is played on its stage and comes back to Home.</summary>
	[Collection("Program")]
	public class BattleMenuTests
	{
		const string AD_CLOSE = "/UIRootMain/UI_Canvas_Advertisement/UI_Layout_Advertisement/DownRoot/DownBG/Button_N";
		const string DIALOG = "/UIRootMain/CmnDialog/Window";
		const string ANNOUNCE = "/UIRootMain/UI_Canvas_POP_MenuBattle_Announce/UI_Layout_BattleSetting_Announce/Window/Button_N";
		const string ATTACK = "/BattleSystems/UI/ControlUI/Type05/RightButtons/NearAttack";
		const string HUD = "/BattleSystems/UI/ControlUI/Type05/";

		public BattleMenuTests(ProgramFixture program) { }

		[Fact]
		public void TheSoloBattleIsPlayedToItsEndWithAHit()
		{
			RebootToHome();
			Settle();

			// BattleAlone: its pop-up starts the battle by itself once the offline room is joined (Button_N would cancel). The
			// player and the NPC start at their points; the attack button's hit lowers the NPC's life; the time ends the battle.
			bool announced;
			Vector3 player = Vector3.one, npc = Vector3.one;
			float life = 0f;
			bool hit = false;
			int points = Points();
			Assert.Equal(new[] { "Home", "BattleAlone", "Home" }, Battle("/BattleAlone", out announced, () =>
			{
				GameFlowManager flow = LocalSystem<GameFlowManager>.Instance;
				NpcCharacter pawn = UnityEngine.Object.FindObjectOfType<NpcCharacter>();
				if (null == flow || null == pawn || !flow.IsBattle()) return;
				if (0f == life)
				{
					player = LocalSystem<CharacterManager>.Instance.MainCharacter.transform.position;
					npc = pawn.transform.position;
					life = pawn.Status.Life;
				}
				hit |= pawn.Status.Life < life;
				if (!hit && 0 == Time.frameCount % 10) Host.Command.Tap(ATTACK);
			}));
			Assert.True(announced);
			Assert.Equal(new Vector3(0, 0, 0), player);		// Stage01's respawn point, and its NPC's
			Assert.Equal(new Vector3(0, 0, 2), npc);
			Assert.True(hit);
			Assert.True(points < Points());				// EndBattle gave the player the battle's points
			Assert.Equal(Home.eFrom.BATTLE, CurrentRoot().GetSubScene<Home>(true).EntryParam);
		}

		[Fact]
		public void TheTutorialIsPlayedThroughItsStepsToItsOwnEnd()
		{
			RebootToHome();
			Settle();

			// BattleTutorial: each step's window (closed by Battle) and message, then what the step asks, by the HUD's
			// objects: a drag on the move pad, the action button for the items and goods, standing at the converter,
			// throws held on Throw, the synthesis panel then Cancel and throws; the tutorial's own end, then Home.
			bool first = !SingletonGO<App.TutorialManager>.Instance.CheckCleared(App.TutorialDefine.Kind.BATTLE_FIRST);
			var windows = new List<string>();
			string step = null;
			int frame = 0;
			bool announced, ended = false;
			IEnumerator held = null;
			Assert.Equal(new[] { "Home", "BattleTutorial", "Home" }, Battle("/BattleTutorial", out announced, () =>
			{
				string window = Shown(DIALOG) ? TextOf(DIALOG + "/Message") : null;
				if (null != window && (0 == windows.Count || windows[windows.Count - 1] != window)) windows.Add(window);
				BattleTutorialManager tutorial = LocalSystem<BattleTutorialManager>.Instance;
				if (null == tutorial) return;
				ended |= tutorial.IsTutorialEnd;
				string message = Shown("/BattleSystems/UI/Message/Window") ? TextOf("/BattleSystems/UI/Message/Window/Text") : null;
				if (message != step) { step = message; frame = 0; }
				if (null != held && !held.MoveNext()) held = null;
				frame++;
				switch (step)
				{
					case "T_200": if (1 == frame) held = Host.Command.Drag(HUD + "JoyPad", 0, 100, 30); break;
					case "T_200_3":
						if (10 == frame) Host.Command.Tap(HUD + "SkillButtons/Skill1");
						goto case "T_200_2";
					case "T_200_2":
						if (0 == frame % 30) Host.Command.Tap(HUD + "RightButtons/Action");
						break;
					case "T_200_6":
						if (60 == frame) Host.Command.Tap(HUD + "BimUI/PowUp/Cartridge");
						if (65 == frame) Host.Command.Tap(HUD + "BimUI/CheckWindow/OK");
						if (155 == frame) Host.Command.Tap(HUD + "RightButtons/Cancel");
						if (185 <= frame && 0 == frame % 40) held = Host.Command.Drag(HUD + "RightButtons/Throw", 0, 0, 10);
						break;
					case "T_200_5":
					case "T_200_7":
						if (0 == frame % 40) held = Host.Command.Drag(HUD + "RightButtons/Throw", 0, 0, 10);
						break;
				}
			}));
			Assert.Equal(new[] { "T_200", "T_200_2", "T_200_3", "T_200_4", "T_200_5", "T_200_6", "T_200_7", "T_200_8" }, windows);
			Assert.True(ended);
			Assert.Equal(first ? Home.eFrom.TITLE : Home.eFrom.BATTLE, CurrentRoot().GetSubScene<Home>(true).EntryParam);
			Assert.True(SingletonGO<App.TutorialManager>.Instance.CheckCleared(App.TutorialDefine.Kind.BATTLE_FIRST));
		}

		[Fact]
		public void TheActionButtonComesUpForTheTutorialsReliefGoodsOnAStageWithoutGimmicks()
		{
			RebootToHome();
			Settle();

			// BattleTutorial on Stage01, which has no gimmicks: after the first move the goods drop beside the player, and
			// the action button (GimmickChangeButton) comes up for them. Then back to Home by the game's reboot.
			bool tapped = false, moved = false;
			IEnumerator held = null;
			Assert.True(Frames.RunUntil(() =>
			{
				if (Tappable(AD_CLOSE)) Host.Command.Tap(AD_CLOSE);
				else if (!tapped && Tappable(HOME_MENU + "/BattleTutorial")) { Host.Command.Tap(HOME_MENU + "/BattleTutorial"); tapped = true; }
				if (Tappable(DIALOG + "/Button_C")) Host.Command.Tap(DIALOG + "/Button_C");
				if (null != held && !held.MoveNext()) held = null;
				if (!moved && Shown("/BattleSystems/UI/Message/Window") && "T_200" == TextOf("/BattleSystems/UI/Message/Window/Text")) { held = Host.Command.Drag(HUD + "JoyPad", 0, 100, 30); moved = true; }
				var action = GameObject.Find(HUD + "RightButtons/Action");
				return null != action && action.GetComponent<GimmickChangeButton>().m_actionAnm.GetBool("isAction");
			}, 60));
			RebootToHome();
			Assert.True(Shown(HOME_MENU));
		}

		/// <summary>The player's points, as the server has them now.</summary>
		static int Points()
		{
			var read = SingletonGO<UserDataManager>.Instance.GetDataSerializer(1u, true).GetEnumerator();
			Assert.True(Frames.RunUntil(() => !read.MoveNext()));
			return SingletonGO<UserDataManager>.Instance.GetData<UDPlayerData>().PlayerData.btooomPoint;
		}

		/// <summary>
		/// Taps the Home menu button (closing the notice banner, the menu's tutorial notice and the tutorial's windows on the
		/// way) and runs frames until a new Home is up, noting the root scenes in turn; inBattle runs each frame of the battle scene.
		/// </summary>
		static List<string> Battle(string button, out bool announced, Action inBattle)
		{
			var scenes = new List<string>();
			SceneBase last = null;
			bool tapped = false, popup = false;
			Assert.True(Frames.RunUntil(() =>
			{
				var scene = CurrentRoot().GetSubScene<SceneBase>(true);
				if (null != scene && !ReferenceEquals(scene, last)) { scenes.Add(scene.GetType().Name); last = scene; }
				if (scene is BattleBase) inBattle();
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
