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
	/// The title: downloads the resource, sound and localisation packs from the download address that EndPoint received, installs
	/// the sound files that the sound mapper names and loads the downloaded texts, then logs in with the saved
	/// account (a first run gets a new account from the login's answer, saves it and sets the game up with InitGame).
	/// Start goes on to the master data and Home; Takeover opens the takeover code pop-up (it reboots on success).
	/// </summary>
	[SLua.DoNotToLua]
	public class Title : SceneBase
	{
		/// <summary>The name of a pack group's file list on the download server.</summary>
		public const string FILE_LIST = "filelist";
		const string LAYOUT = "UI_Layout_Title";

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

		private GameObject m_UITitleGo = null;
		private UIPartsRoot m_UIPartsRoot = null;
		private bool m_IsLogin = false;
		private bool m_IsInteractable = false;

		protected override void StartScene()
		{
			AppDebug.DebugLog.PrintNC("Title start");
			LocalSystem<NowLoading>.Instance.StartLoadingL();
			StartCoroutine(titleCoroutine());
		}

		protected override void DestroyScene()
		{
			UIManager.GetInstance().ClearDefaultCancelDelegate();
			if (null != m_UITitleGo)
			{
				Destroy(m_UITitleGo);
			}
		}

		private IEnumerator titleCoroutine()
		{
			// The packs of the resource group (ResourceLoader finds the asset bundles there), the sound group's and the
			// localisation group's (their mappers and the files they name).
			foreach (string group in new[] { ResourceLoader.PackGroup, SoundLoader.GROUP_SOUND, LocalizeLoader.GROUP_LOCALIZE })
			{
				var packs = Singleton<PackFileManager>.GetInstance(true).LoadSetupFromOuter(group, Settings.Alias.DownloadURL + "/" + group, null, Settings.Alias.VersionURL, FILE_LIST, null);
				while (packs.MoveNext()) { yield return null; }
				var status = SingletonGO<DownloadPackFileManager>.GetInstance(true).LoadStatus;
				if (DownloadPackFileManager.LoadStatusType.COMPLETED != status)
				{
					AppDebug.DebugLog.PrintError("Title", "Pack download failed: {0}", status);
					LocalSystem<NowLoading>.Instance.EndLoading();
					var dialog = CmnDialogUtil.CreateOneButtonWithTextIdCoroutine(0, "Network_NetworkError", 0, "Network_Title", null);
					while (dialog.MoveNext()) { yield return null; }
					AppInterface.Reboot();
					yield break;
				}
				AppDebug.DebugLog.PrintNC("Title packs {0}: {1}", group, string.Join(",", SingletonGO<DownloadPackFileManager>.Instance.LatestDownloadList.ToArray()));
			}
			// The sound files that the sound mapper names (those not cached yet), under the loading indicator as the packs;
			// then the downloaded texts.
			var sound = SoundLoader.SetupDownload(null);
			while (sound.MoveNext()) { yield return null; }
			var localize = LocalizeLoader.SetupDownload();
			while (localize.MoveNext()) { yield return null; }

			var login = loginCoroutine();
			while (login.MoveNext()) { yield return login.Current; }
			if (!m_IsLogin) { yield break; }

			var loader = ResourceLoader.LoadPrefab("UI/Menu/Title.assetbundle", "UI_Canvas_Title", UIManager.GetInstance().GetRootContent(Boot.UI_ROOT).parent);
			while (loader.MoveNext()) { yield return null; }
			m_UITitleGo = loader.Current as GameObject;
			m_UIPartsRoot = m_UITitleGo.AddComponent<UIPartsRoot>();
			var uiMgr = UIManager.GetInstance();
			uiMgr.SetButtonEvent(UIManager.LibraryType.uGUI, m_UIPartsRoot.FindChildGameObject(LAYOUT + "/Button_Start"), onStartButton, null);
			uiMgr.SetButtonEvent(UIManager.LibraryType.uGUI, m_UIPartsRoot.FindChildGameObject(LAYOUT + "/Button_Takeover"), onTakeoverButton, null);
			LocalSystem<NowLoading>.Instance.EndLoading();
			m_IsInteractable = true;
			AppDebug.DebugLog.PrintNC("Title ready");
		}

		private object onStartButton(GameObject target, object[] cbParams)
		{
			if (!m_IsInteractable) { return null; }
			m_IsInteractable = false;
			SoundPlayer.OK();
			StartCoroutine(startCoroutine());
			return null;
		}

		private object onTakeoverButton(GameObject target, object[] cbParams)
		{
			if (!m_IsInteractable) { return null; }
			m_IsInteractable = false;
			SoundPlayer.OK();
			EntrySubScene<Takeover>();
			return null;
		}

		/// <summary>The takeover pop-up closed without a takeover: the title's buttons work again.</summary>
		protected override void EndSubSceneNotify(SceneBase endScene, EndStatus endStatus, object resultParam)
		{
			m_IsInteractable = true;
		}

		private IEnumerator startCoroutine()
		{
			LocalSystem<NowLoading>.Instance.StartLoadingS();
			// The tutorials the player has not cleared yet.
			var tutorial = SingletonGO<TutorialManager>.Instance.Load();
			while (tutorial.MoveNext()) { yield return null; }

			SingletonGO<UserDataManager>.Instance.Initialize();
			LocalSystem<NowLoading>.Instance.EndLoading();
			Exit(new EntrySceneController<GetMasterData>(new EntrySceneController<Home>(Home.eFrom.TITLE)));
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
			m_IsLogin = true;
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
