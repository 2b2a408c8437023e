using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zenlavan;
using static Game.Tests.Steps;

namespace Game.Tests
{
	/// <summary>Home's menus of ranking, profile, achievements and awards, beta points; the tutorials and the sign-in token.</summary>
	[Collection("Program")]
	public class HomeRankingAndProfileTests
	{
		const string RANKING = "/UIRootMain/UI_Canvas_Ranking/UI_Layout_Ranking";
		const string RANKING_LIST = RANKING + "/Tab_Anim/ScrollView_All/ScrollView/RankingListView";
		const string PROFILE = "/UIRootMain/UI_Canvas_Common_FollowerProfile/UI_Layout_POP_Common_FollowerProfile/Window";
		const string ACHIEVEMENT = "/UIRootMain/UI_Canvas_Achievement/UI_Layout_Achievement";
		const string ACHIEVEMENT_LIST = ACHIEVEMENT + "/Tab_Anim/ScrollView_All/ScrollView/AchievementListView";
		const string AWARD_LIST = "/UIRootMain/UI_Canvas_POP_Common_Achievement/UI_Layout_POP_Common_Achievement/Window/ScrollView_Achievement/ScrollView/AchievementListView";
		const string BETA = "/UIRootMain/UI_Canvas_POP_BetaTakeOver/UI_Layout_POP_BetaTakeOver/Window/Point/Set";
		const string DIALOG = "/UIRootMain/CmnDialog/Window";
		const string GEMS = "/UIRootMain/UI_Canvas_Home/UI_Parts_Header/Window/Item/Text_Item_Num";
		readonly ProgramFixture m_Program;

		public HomeRankingAndProfileTests(ProgramFixture program)
		{
			m_Program = program;
		}

		[Fact]
		public void RankingListsItsRowsForEachMode()
		{
			RebootToHome();
			Host.Command.Tap(HOME_MENU + "/Ranking");
			Assert.True(RunUntilShown(RANKING_LIST));
			Settle();

			// My ranking (the first tab): the player's place among its neighbours, in order.
			Assert.Equal(new[] { true, false, false }, new[] { "Button_MyRanking", "Button_Top10", "Button_Watch" }.Select(b => GameObject.Find(RANKING + "/Tab_List/" + b).GetComponent<Toggle>().isOn));
			var my = Rows(RANKING_LIST);
			Assert.InRange(my.Count, 2, 11);
			for (int i = 1; i < my.Count; i++) Assert.Equal(int.Parse(my[i - 1]["Text_No"]) + 1, int.Parse(my[i]["Text_No"]));
			Assert.Contains(my, r => "Player" == r["Text_Name"]);

			// Top: from the first place down, with the stage and the points.
			Host.Command.Tap(RANKING + "/Tab_List/Button_Top10");
			Settle();
			var top = Rows(RANKING_LIST);
			Assert.True(top.Count >= my.Count);
			Assert.Equal(new[] { "1", "STAGE 4", "Kaito", "2400" }, new[] { top[0]["Text_No"], top[0]["Text_Stage"], top[0]["Text_Name"], top[0]["Text_Pt"] });
			Assert.Equal(new[] { "2", "STAGE 3", "Himiko", "1500" }, new[] { top[1]["Text_No"], top[1]["Text_Stage"], top[1]["Text_Name"], top[1]["Text_Pt"] });
			for (int i = 0; i < top.Count; i++) Assert.Equal((i + 1).ToString(), top[i]["Text_No"]);

			// Tapped again, the tab on stays the only one on.
			Host.Command.Tap(RANKING + "/Tab_List/Button_Top10");
			Settle();
			Assert.Equal(new[] { false, true, false }, new[] { "Button_MyRanking", "Button_Top10", "Button_Watch" }.Select(b => GameObject.Find(RANKING + "/Tab_List/" + b).GetComponent<Toggle>().isOn));

			// Watch: the two players this player watches, at their places.
			Host.Command.Tap(RANKING + "/Tab_List/Button_Watch");
			Settle();
			var watch = Rows(RANKING_LIST);
			Assert.Equal(new[] { "1 Kaito", "3 Date" }, watch.ConvertAll(r => r["Text_No"] + " " + r["Text_Name"]));

			// Back to my ranking: the same rows again.
			Host.Command.Tap(RANKING + "/Tab_List/Button_MyRanking");
			Settle();
			Assert.Equal(my.ConvertAll(r => r["Text_No"] + " " + r["Text_Name"]), Rows(RANKING_LIST).ConvertAll(r => r["Text_No"] + " " + r["Text_Name"]));
		}

		[Fact]
		public void ProfileShowsThePlayersValuesAndListedPlayersFromTheCache()
		{
			RebootToHome();
			string id = Zenlavan.WebAPI.APIEnvironment.AccountData.gameuser_id;

			// Profile: the player's own profile, fetched anew and kept by the manager.
			Host.Command.Tap(HOME_MENU + "/Profile");
			Assert.True(RunUntilShown(PROFILE + "/Text_Name"));
			Settle();
			Assert.Equal("Player", TextOf(PROFILE + "/Text_Name"));
			Assert.Equal(id, TextOf(PROFILE + "/Text_ID"));
			Assert.Equal("STAGE 1", TextOf(PROFILE + "/Text_Stage"));
			Assert.Equal("0", TextOf(PROFILE + "/Text_Pt"));
			Assert.Equal("0", TextOf(PROFILE + "/Text_BattleNum"));
			Assert.Equal("0", TextOf(PROFILE + "/Text_WatchNum"));
			Assert.True(int.Parse(TextOf(PROFILE + "/Text_Rank")) >= 5);	// below the four other players with points
			var own = SingletonGO<App.UserProfileManager>.Instance.GetData(id);
			Assert.Equal(id, own.gameuserId);
			Host.Command.Tap(PROFILE + "/Button_N");
			Assert.True(Frames.RunUntil(() => !Shown(PROFILE), 20));	// closed, Profile ends

			// A listed player's profile from the ranking; opened again, it comes from the cache.
			OpenProfileFromTop("Kaito", PROFILE + "/Text_Name");
			Assert.Equal(new[] { "Kaito", "000000101", "STAGE 4", "1", "2400", "86" },
				new[] { "Text_Name", "Text_ID", "Text_Stage", "Text_Rank", "Text_Pt", "Text_BattleNum" }.Select(n => TextOf(PROFILE + "/" + n)).ToArray());
			Assert.True(int.Parse(TextOf(PROFILE + "/Text_WatchNum")) >= 4);	// three others and this player watch Kaito
			var kaito = SingletonGO<App.UserProfileManager>.Instance.GetData("000000101");
			Assert.NotNull(kaito);
			Host.Command.Tap(PROFILE + "/Button_N");
			Settle();
			Host.Command.Tap(RowPath(RANKING_LIST, "Kaito") + "/All/Button_Deck");
			Settle();
			Assert.Same(kaito, SingletonGO<App.UserProfileManager>.Instance.GetData("000000101"));
			Assert.Equal("Kaito", TextOf(PROFILE + "/Text_Name"));
		}

		[Fact]
		public void AchievementsListTheirProgressAndAProfileListsItsAwards()
		{
			RebootToHome();
			Host.Command.Tap(HOME_MENU + "/Achievement");
			Assert.True(RunUntilShown(ACHIEVEMENT_LIST));
			Settle();
			Assert.Equal(new[] { true, false }, new[] { "Button_Challenge", "Button_Clear" }.Select(b => GameObject.Find(ACHIEVEMENT + "/Tab_List/" + b).GetComponent<Toggle>().isOn));	// the challenge tab on
			Assert.Equal(new[] { "First battle 0/1", "Win ten battles 0/10", "Weekly player 1/7" }, Rows(ACHIEVEMENT_LIST).ConvertAll(r => r["Text_Title"] + " " + r["Text_Num"]));

			// The cleared tab reloads the list with the achievements whose count has reached its total.
			Host.Command.Tap(ACHIEVEMENT + "/Tab_List/Button_Clear");
			Settle();
			Assert.Equal(new[] { "Log in every day 1/1" }, Rows(ACHIEVEMENT_LIST).ConvertAll(r => r["Text_Title"] + " " + r["Text_Num"]));

			// Awards: a listed player's profile, its award button.
			OpenProfileFromTop("Kaito", PROFILE + "/Button_Award");
			Host.Command.Tap(PROFILE + "/Button_Award");
			Assert.True(RunUntilShown(AWARD_LIST));
			Settle();
			var awards = Rows(AWARD_LIST);
			Assert.Equal(new[] { "(x30)", "(x1)" }, awards.ConvertAll(r => r["Text_Achievement_Num"]));
			Assert.All(awards, r => Assert.False(string.IsNullOrEmpty(r["Text_Achievement"])));
		}

		[Fact]
		public void BetaPointsAreClaimedByCodeAndNotByTheUnlinkedSignIn()
		{
			RebootToHome();
			Host.Command.Tap(HOME_MENU + "/BBall");
			Assert.True(RunUntilShown(BETA + "/Window_Base/Button_Y_Child"));
			Settle();
			var disp = GameObject.Find(BETA).GetComponent<Animator>();
			int gems = int.Parse(TextOf(GEMS));

			// By the sign-in: nobody is signed in, so no Garnorex id is linked: the not-linked window.
			Host.Command.Tap(BETA + "/Window_Base/Button_Y_Child");
			Settle();
			Assert.True(disp.GetBool("NG00"));
			Host.Command.Tap(BETA + "/Window_NG00/Button_Y_Child");
			Assert.True(disp.GetBool("CodeInput"));

			// A code left empty: nothing is sent and the code's window stays, with no message.
			Host.Command.Tap(BETA + "/Window_CodeInput/Button_Y_Child");
			Settle();
			Assert.False(disp.GetBool("NG01"));
			Assert.False(disp.GetBool("OK"));
			Assert.False(Shown(DIALOG));

			// An unknown code: the code-not-found window.
			Host.Command.Type(BETA + "/Window_CodeInput/Button_Code/Window/InputField", "NOCODE");
			Host.Command.Tap(BETA + "/Window_CodeInput/Button_Y_Child");
			Settle();
			Assert.True(disp.GetBool("NG01"));
			Assert.False(disp.GetBool("OK"));

			// A beta account's code: its points are received, and the header shows them.
			Host.Command.Type(BETA + "/Window_CodeInput/Button_Code/Window/InputField", "BETA0002");
			Host.Command.Tap(BETA + "/Window_CodeInput/Button_Y_Child");
			Settle();
			Assert.True(disp.GetBool("OK"));
			Assert.True(Frames.RunUntil(() => (gems + 500).ToString() == TextOf(GEMS), 20));
		}

		[Fact]
		public void TheTitleLoadsTheTutorialsHomeShowsOneOnceAndTheSignInTokenIsOver()
		{
			RebootToHome();
			var tutorial = SingletonGO<App.TutorialManager>.Instance;
			var home = CurrentRoot().GetSubScene<App.Scene.Home>(true);
			// The server's list of unachieved tutorials, loaded by the title.
			Assert.False(tutorial.CheckCleared(App.TutorialDefine.Kind.HOME_BTLTRAINING));

			// Nobody is signed in: no token, counted as timed out, and Home's check clears it.
			var auth = SingletonGO<App.AuthManager>.Instance;
			Assert.True(auth.IsTokenTimeOver());
			RunCoroutine(home.CheckTokenTimeOver());
			Assert.Equal(string.Empty, auth.GetToken());

			// A menu's first visit shows its tutorial window; OK closes it and the clear is reported.
			bool done = false;
			home.StartCoroutine(Then(home.ViewTutorial(App.TutorialDefine.Kind.HOME_BTLTRAINING), () => done = true));
			Assert.True(RunUntilShown(DIALOG));
			Assert.Equal("HOME_BTLTRAINING", TextOf(DIALOG + "/Message"));
			Host.Command.Tap(DIALOG + "/Button_C");
			Assert.True(Frames.RunUntil(() => done, 20));
			Assert.True(tutorial.CheckCleared(App.TutorialDefine.Kind.HOME_BTLTRAINING));

			// The server keeps it: after a reboot the title's list no longer has it, and no window shows. The long loading on
			// the way shows a built-in tip.
			var oldRoot = CurrentRoot();
			Assert.True(App.AppInterface.Reboot());
			string tip = "/NowLoading/Loading_L/Tips/Text_Title";
			Assert.True(Frames.RunUntil(() => Shown(tip), 20));
			Assert.Contains(TextOf(tip), new[] { "Presents", "Costumes", "Cases" });
			bool asked;
			RunToHome(oldRoot, out asked);
			Assert.False(Shown(tip));
			Assert.True(SingletonGO<App.TutorialManager>.Instance.CheckCleared(App.TutorialDefine.Kind.HOME_BTLTRAINING));
			Assert.False(SingletonGO<App.TutorialManager>.Instance.CheckCleared(App.TutorialDefine.Kind.HOME_BTLALONE));
		}

		//---------------------------------------------------------------------------------------------

		/// <summary>Home → Ranking → Top, then the named player's row: that player's profile, once the path in it is shown.</summary>
		static void OpenProfileFromTop(string name, string shownPath)
		{
			Host.Command.Tap(HOME_MENU + "/Ranking");
			Assert.True(RunUntilShown(RANKING_LIST));
			Settle();
			Host.Command.Tap(RANKING + "/Tab_List/Button_Top10");
			Settle();
			Host.Command.Tap(RowPath(RANKING_LIST, name) + "/All/Button_Deck");
			Assert.True(RunUntilShown(shownPath));
			Settle();
		}

		/// <summary>The rows of the list view at the path, top to bottom, with their texts by object name: the list is scrolled from its top to its bottom as a finger would, noting each row as it is shown.</summary>
		static List<Dictionary<string, string>> Rows(string listPath)
		{
			var scroll = Array.Find(GameObject.Find(listPath).GetComponents<Component>(), c => c is ScrollRect) as ScrollRect;
			var rows = new List<Dictionary<string, string>>();
			var seen = new HashSet<object>();
			for (int step = 40; step >= 0; step--)
			{
				scroll.normalizedPosition = new Vector2(0f, step / 40f);
				EngineLoop.RunFrame();
				foreach (var item in ShownRows(scroll.content))
				{
					if (seen.Add(item.ItemData)) rows.Add(Texts(item.transform, new Dictionary<string, string>()));
				}
			}
			scroll.normalizedPosition = new Vector2(0f, 1f);
			EngineLoop.RunFrame();
			return rows;
		}

		/// <summary>The rows in use, top to bottom.</summary>
		static List<App.ListItem> ShownRows(Transform content)
		{
			var shown = new List<App.ListItem>();
			for (int i = 0; i < content.childCount; i++)
			{
				var item = Array.Find(content.GetChild(i).GetComponents<Component>(), c => c is App.ListItem) as App.ListItem;
				if (null != item && null != item.ItemData) shown.Add(item);
			}
			shown.Sort((a, b) => b.transform.localPosition.y.CompareTo(a.transform.localPosition.y));
			return shown;
		}

		static Dictionary<string, string> Texts(Transform t, Dictionary<string, string> texts)
		{
			var text = Array.Find(t.GetComponents<Component>(), c => c is Text) as Text;
			if (null != text) texts[t.name] = text.text;
			for (int i = 0; i < t.childCount; i++) Texts(t.GetChild(i), texts);
			return texts;
		}

		/// <summary>The path of the shown row whose Text_Name is the name.</summary>
		static string RowPath(string listPath, string name)
		{
			foreach (var item in ShownRows(GameObject.Find(listPath + "/Viewport/Content").transform))
			{
				var texts = Texts(item.transform, new Dictionary<string, string>());
				if (texts.ContainsKey("Text_Name") && name == texts["Text_Name"]) return listPath + "/Viewport/Content/" + item.name;
			}
			throw new Xunit.Sdk.XunitException("no shown row " + name);
		}

		static void RunCoroutine(System.Collections.IEnumerator co)
		{
			while (co.MoveNext()) EngineLoop.RunFrame();
		}

		static System.Collections.IEnumerator Then(System.Collections.IEnumerator co, Action done)
		{
			while (co.MoveNext()) yield return co.Current;
			done();
		}
	}
}
