using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Zenlavan;
using Zenlavan.WebAPI;
using App.WebAPI;

namespace App.Scene
{
	/// <summary>
	/// Terms of use: asked again only when the server's policy is newer than the agreed date (PolicyDateSave).
	/// Then the login with the saved account; a first run gets a new account from the login's answer, saves it
	/// and sets the game up (InitGame). Then the master data, then Home.
	/// </summary>
	[SLua.DoNotToLua]
	public class AgreePolicy : SceneBase
	{
		/// <summary>The account file's key (the one Takeover writes it with).</summary>
		public const uint ACCOUNT_CRYPT_KEY = 2719146895u;
		const int ACCOUNT_MAX_SIZE = 64 * 1024;

		/// <summary>The login's own response handling, which also keeps the account a new login hands out.</summary>
		class LoginHandler : DefaultNetworkHandler
		{
			public AccountData NewAccount;

			protected override EnhancedEnumerator _default_Success(string apiName, APIContext context)
			{
				var res = context.Response;
				if (!string.IsNullOrEmpty(res.gameuser_id) && !string.IsNullOrEmpty(res.password))
				{
					NewAccount = createAccountTmpData(res);
				}
				return null;
			}
		}

		protected override void StartScene()
		{
			AppDebug.DebugLog.PrintNC("AgreePolicy start");
			StartCoroutine(agreeCoroutine());
		}

		private IEnumerator agreeCoroutine()
		{
			LocalSystem<NowLoading>.Instance.StartLoadingS();

			API_GetPolicyInfo.ResultList policy = null;
			var api = new API_GetPolicyInfo((info, code, result) => { policy = result; }, null);
			var coroutine = api.CallCoroutine();
			while (coroutine.MoveNext()) { yield return null; }
			if (null == policy) { yield break; }

			var saveMgr = SingletonGO<SaveDataManager>.Instance;
			coroutine = saveMgr.Load<PolicyDateSave>();
			while (coroutine.MoveNext()) { yield return null; }
			var saved = coroutine.Current as PolicyDateSave ?? new PolicyDateSave();

			DateTime newest = DateTime.MinValue;
			string url = string.Empty;
			foreach (var data in policy.dataList ?? new API_GetPolicyInfo.ResultData[0])
			{
				if (null == data.updateDate) { continue; }
				DateTime date = data.updateDate.Parse();
				if (newest < date) { newest = date; url = data.url; }
			}

			if (saved.update_date < newest)
			{
				LocalSystem<NowLoading>.Instance.EndLoading();
				AppDebug.DebugLog.PrintNC("AgreePolicy dialog {0}", newest);
				// Detail opens the terms page and asks again; Agree goes on.
				int button = 0;
				while (1 != button)
				{
					button = -1;
					CmnDialogUtil.CreateTwoButtonWithTextId(0, "Policy_Message", 0, "Policy_Detail", 0, "Policy_Agree", (dlg, cbType, cbParams) =>
					{
						if (DialogBase.CallbackType.Action != cbType) { return null; }
						SoundPlayer.OK();
						button = (null != cbParams && 0 < cbParams.Length && cbParams[0] is int) ? (int)cbParams[0] : 0;
						return null;
					});
					while (0 > button) { yield return null; }
					if (1 != button && !string.IsNullOrEmpty(url)) { Application.OpenURL(url); }
				}

				saved.update_date = newest;
				coroutine = saveMgr.Save(saved);
				while (coroutine.MoveNext()) { yield return null; }
				LocalSystem<NowLoading>.Instance.StartLoadingS();
			}
			AppDebug.DebugLog.PrintNC("AgreePolicy agreed {0}", saved.update_date);

			var login = loginCoroutine();
			while (login.MoveNext()) { yield return login.Current; }
		}

		private IEnumerator loginCoroutine()
		{
			// The saved account (none on a first run).
			string filename = Zenlavan.WebAPI.Request.Login.GetAccountDataFileName();
			var load = SaveDataHelper.DataLoad(filename, ACCOUNT_CRYPT_KEY, ACCOUNT_MAX_SIZE);
			while (load.MoveNext()) { yield return null; }
			var container = load.Current as SaveDataHelper.DataContainer;
			AccountData account = null;
			if (null != container && null != container.data && Zenlavan.WebAPI.Request.Login.ACCOUNT_DATA_VERSION == container.version)
			{
				using (var stream = new MemoryStream(container.data))
				{
					account = CommonUtility.BinaryFormatterDeserialize(stream) as AccountData;
				}
			}
			bool isNew = null == account || string.IsNullOrEmpty(account.gameuser_id);
			APIEnvironment.SetAccountData(isNew ? new AccountData() : account);
			AppDebug.DebugLog.PrintNC(isNew ? "Login: no saved account, new account" : "Login: saved account {0}", isNew ? "" : account.gameuser_id);

			var handler = new LoginHandler();
			APIResponse response = null;
			var context = APICallInterface.Request(new Zenlavan.WebAPI.Request.Login(true, null, handler), (res) => { response = res; return null; }, ProxyType.None);
			var wait = context.WaitForFinish();
			while (wait.MoveNext()) { yield return null; }
			if (null == response || string.Empty != response.result_info)
			{
				// An account the server refuses: say so and go back to the title.
				AppDebug.DebugLog.PrintError("Login", "Login failed: {0}", null != response ? response.result_info : "no response");
				LocalSystem<NowLoading>.Instance.EndLoading();
				var dialog = CmnDialogUtil.CreateOneButtonWithTextIdCoroutine(0, "Network_UnknownException", 0, "Network_Title", null);
				while (dialog.MoveNext()) { yield return null; }
				AppInterface.Reboot();
				yield break;
			}

			if (isNew)
			{
				if (null == handler.NewAccount)
				{
					AppDebug.DebugLog.PrintError("Login", "No account in the login answer");
					yield break;
				}
				account = handler.NewAccount;
				APIEnvironment.SetAccountData(account);
				var save = saveAccount(account);
				while (save.MoveNext()) { yield return null; }

				// A new player's game data: no appearance yet (the making menu sets it).
				var initGame = new API_InitGame(new Dictionary<string, object>(), null, null).CallCoroutine();
				while (initGame.MoveNext()) { yield return null; }
			}
			AppDebug.DebugLog.PrintNC("Login ok: gameuser_id {0}", account.gameuser_id);

			// The tutorials the player has not cleared yet.
			var tutorial = SingletonGO<TutorialManager>.Instance.Load();
			while (tutorial.MoveNext()) { yield return null; }

			SingletonGO<UserDataManager>.Instance.Initialize();
			LocalSystem<NowLoading>.Instance.EndLoading();
			Exit(new EntrySceneController<GetMasterData>(new EntrySceneController<Home>(Home.eFrom.TITLE)));
		}

		private IEnumerator saveAccount(AccountData account)
		{
			using (var stream = new MemoryStream())
			{
				if (!CommonUtility.BinaryFormatterSerialize(stream, account)) { yield break; }
				var save = SaveDataHelper.DataSave(Zenlavan.WebAPI.Request.Login.GetAccountDataFileName(), Zenlavan.WebAPI.Request.Login.ACCOUNT_DATA_VERSION, ACCOUNT_CRYPT_KEY, stream.ToArray());
				while (save.MoveNext()) { yield return null; }
			}
		}
	}
}
