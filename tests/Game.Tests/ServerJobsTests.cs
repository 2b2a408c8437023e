using System;
using App;
using App.WebAPI;
using UnityEngine;
using Xunit;
using Zenlavan;

namespace Game.Tests
{
	/// <summary>What a server API answered: its data, or its result_info and result_code.</summary>
	public class Answer<T>
	{
		public T Result;
		public string Info;
		/// <summary>
		/// Starts at -1 so a call that never answers cannot pass as code 0, which the tests read as
		/// success.
		/// </summary>
		public int Code = -1;
		public bool Done;
	}

	/// <summary>The jobs whose code talks to the game server: anti-cheat, deck and skill units, watch list, chip issuance, notifications, log upload.</summary>
	[Collection("Program")]
	public class ServerJobsTests
	{
		public ServerJobsTests(ProgramFixture program) { }

		/// <summary>Sends the request that make builds with the two callbacks, runs frames until it is answered.</summary>
		static Answer<T> Call<T>(Func<Action<string, int, T>, Func<string, int, EnhancedEnumerator>, API_Base<T>> make) where T : class, new()
		{
			var answer = new Answer<T>();
			var api = make((info, code, r) => { answer.Info = info; answer.Code = code; answer.Result = r; answer.Done = true; },
				(info, code) => { answer.Info = info; answer.Code = code; answer.Done = true; return null; });
			EnhancedEnumerator call = api.CallCoroutine(false);
			// The request must finish within 20 frames, or the test fails here.
			Assert.True(Frames.RunUntil(() => !call.MoveNext(), 20));
			// Checked apart from the loop, since the enumerator can end without either callback
			// having fired.
			Assert.True(answer.Done);
			return answer;
		}

		/// <summary>Fetches the user data of those flags again, as the menus do.</summary>
		static void Refresh(uint flags)
		{
			object done = null;
			// Any value in done ends the wait, so the callback's argument is not looked at.
			SingletonGO<UserDataManager>.Instance.GetDataSerializer(flags, true).AsStart("refresh", r => done = true);
			Assert.True(Frames.RunUntil(() => null != done, 20));
		}

		[Fact]
		public void TheAntiCheatCookieForTheServersSeedPassesAndNothingIsDetected()
		{
			var handler = new GameObject("XignCode").AddComponent<XignCodeHandler>();
			var seed = Call<API_GetXCSeed.ResultList>((ok, ng) => new API_GetXCSeed(ok, ng));
			Assert.False(string.IsNullOrEmpty(seed.Result.seed));

			// The plugin's cookie for that seed, on a device where it finds nothing, passes the server's check; another does not.
			Assert.Equal(0, Call<API_CheckXCCookie.ResultData>((ok, ng) => new API_CheckXCCookie(XignCode.XignCodePlugin.GetCookie(seed.Result.seed), ok, ng)).Code);
			Assert.Equal(API_CheckXCCookie.ERR._ERR00, Call<API_CheckXCCookie.ResultData>((ok, ng) => new API_CheckXCCookie("forged:1", ok, ng)).Code);
			handler.IsViewError = true;
			Frames.RunUntil(() => false, 1);
			Assert.False(handler.IsHackDetected);
			Assert.Null(SingletonGO<UIManager>.Instance.GetDisplayDialog());
		}

		[Fact]
		public void ADeckSetOnTheServerIsReadBackAndItsUnitsLevelUp()
		{
			// The null second slot must not come back as a panel. Only the panel with inventory 2
			// is expected after the refresh.
			var panels = new[] { new API_GetDeckList.PanelData { type = "DEF", inventoryId = 2, socketDir = 0, socketNo = 1 }, null };
			Assert.Equal(0, Call<API_SetDeckData.ResultList>((ok, ng) => new API_SetDeckData(1, panels, ok, ng)).Code);
			Refresh((uint)E_UD_UPDATE.FLG_DECK);
			Assert.Equal(new[] { 2 }, Array.ConvertAll(Array.FindAll(SingletonGO<UserDataManager>.Instance.GetData<UDDeckData>().GetDeckData(0).panelList, p => null != p), p => p.inventoryId));
			// The deck as it was, for the other tests of this program.
			var first = new[] { new API_GetDeckList.PanelData { type = "ATK", inventoryId = 1 }, new API_GetDeckList.PanelData { type = "DEF", inventoryId = 2, socketDir = 1 } };
			Assert.Equal(0, Call<API_SetDeckData.ResultList>((ok, ng) => new API_SetDeckData(1, first, ok, ng)).Code);
			Refresh((uint)E_UD_UPDATE.FLG_DECK);

			// Only deck 1 exists: it can be the main deck, deck 2 cannot; the choice is kept on this device.
			Assert.Equal(API_SetMainDeck.ERR._ERR00, Call<API_SetMainDeck.ResultList>((ok, ng) => new API_SetMainDeck(2, ok, ng)).Code);
			Assert.Equal(0, Call<API_SetMainDeck.ResultList>((ok, ng) => new API_SetMainDeck(1, ok, ng)).Code);
			var setting = new BattleSettingSave { main_deck_id = 1 };
			var save = SingletonGO<SaveDataManager>.Instance.Save(setting);
			// The save's last Current is its result, so it is read only after the enumerator has
			// ended.
			Assert.True(Frames.RunUntil(() => !save.MoveNext()));
			Assert.Equal(true, save.Current);

			var up = Call<API_LevelupSkillUnit.ResultList>((ok, ng) => new API_LevelupSkillUnit("1", ok, ng));
			Assert.Equal(2, up.Result.dataList.skillUnitLevel);
			// The same unit cannot be levelled up a second time.
			Assert.Equal(API_LevelupSkillUnit.ERR._ERR00, Call<API_LevelupSkillUnit.ResultList>((ok, ng) => new API_LevelupSkillUnit("1", ok, ng)).Code);
		}

		[Fact]
		public void PlayersJoinAndLeaveTheWatchList()
		{
			Func<string[]> watched = () => Array.ConvertAll(Call<API_GetWatchList.ResultList>((ok, ng) => new API_GetWatchList(ok, ng)).Result.watchList, w => w.gameuserId);
			Assert.Equal(new[] { "000000101", "000000103" }, watched());
			Assert.Equal(0, Call<API_SetWatch.ResultList>((ok, ng) => new API_SetWatch("000000102", ok, ng)).Code);
			Assert.Equal(0, Call<API_ReleaseWatch.ResultList>((ok, ng) => new API_ReleaseWatch(new[] { "000000101" }, ok, ng)).Code);
			// A released player drops out, and a newly watched one is added at the end of the
			// list.
			Assert.Equal(new[] { "000000103", "000000102" }, watched());
			Assert.Equal(API_ReleaseWatch.ERR._ERR00, Call<API_ReleaseWatch.ResultList>((ok, ng) => new API_ReleaseWatch(new[] { "000000101" }, ok, ng)).Code);
			// The list as it was, for the other tests of this program.
			Assert.Equal(0, Call<API_ReleaseWatch.ResultList>((ok, ng) => new API_ReleaseWatch(new[] { "000000103", "000000102" }, ok, ng)).Code);
			Assert.Equal(0, Call<API_SetWatch.ResultList>((ok, ng) => new API_SetWatch("000000101", ok, ng)).Code);
			Assert.Equal(0, Call<API_SetWatch.ResultList>((ok, ng) => new API_SetWatch("000000103", ok, ng)).Code);
		}

		[Fact]
		public void ASpecialScoutGivesAUnitOnceUntilItsTimeComesAgain()
		{
			var scout = Call<API_GetSpecialIssuance.ResultList>((ok, ng) => new API_GetSpecialIssuance(ok, ng));
			// Another test may already have taken the scout. The scouted unit is compared only
			// when this call was granted.
			if (scout.Code == 0)
			{
				Assert.Equal(scout.Result.dataList.masterId, Call<API_GetIssuance.ResultList>((ok, ng) => new API_GetIssuance(ok, ng)).Result.dataList.masterId);
			}
			Assert.Equal(API_GetSpecialIssuance.ERR._ERR00, Call<API_GetSpecialIssuance.ResultList>((ok, ng) => new API_GetSpecialIssuance(ok, ng)).Code);
			Refresh(0x01);
			Assert.True(SingletonGO<UserDataManager>.Instance.GetData<UDPlayerData>().PlayerData.DGetEnableTime > DateTime.UtcNow);
		}

		[Fact]
		public void ThePlayerDataSchedulesTheNotificationForTheNextSpecialScout()
		{
			// Whether or not this call is granted, the next scout lies in the future, and that is
			// what the refresh schedules.
			Call<API_GetSpecialIssuance.ResultList>((ok, ng) => new API_GetSpecialIssuance(ok, ng));
			var notifications = NotificationManager.GetInstance(true);
			// Cancelled first, so the check after the refresh shows that the refresh scheduled it.
			notifications.CancelLocalNotification(NotificationType.SP_ISSUANCE_OK.ToString());
			Assert.False(notifications.CheckScheduledNotification(NotificationType.SP_ISSUANCE_OK.ToString()));
			Refresh(0x01);
			Assert.True(notifications.CheckScheduledNotification(NotificationType.SP_ISSUANCE_OK.ToString()));
			Assert.Equal("SP_ISSUANCE_OK", notifications.GetScheduledNotificationData(NotificationType.SP_ISSUANCE_OK.ToString()));
		}

		[Fact]
		public void TheDebugLogGoesUpAndTheDebugPanelTurnsItsPages()
		{
			Assert.Equal(0, Call<API_LogOutPut.ResultData>((ok, ng) => new API_LogOutPut(API_LogOutPut.eLogType.login, ok, ng)).Code);

			var panel = new GameObject("Debug").AddComponent<DebugUICtrl>();
			panel.types = new[] { new GameObject("Page0"), new GameObject("Page1") };
			panel.ChangeType();
			Assert.True(panel.types[1].activeSelf);
			Assert.False(panel.types[0].activeSelf);
			// From the last page, the panel turns back to the first.
			panel.ChangeType();
			Assert.True(panel.types[0].activeSelf);
		}
	}
}
