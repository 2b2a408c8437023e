using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Zenlavan;
using App.WebAPI;

namespace App.Scene
{
	/// <summary>
	/// Home's parts: the header (HomeHeaderMenu), the reward case slots with their info pop-up and open demo,
	/// the notice banners (HomeAdvertisement) with their downloaded textures and the web view, and the Home
	/// stage objects the menus look for (HomeModel with its camera, the player at MainPos and the navigator at NavPos,
	/// the effect list and root).
	/// </summary>
	public partial class Home
	{
		const string BUNDLE = "UI/Menu/Home.assetbundle";
		const string CASE_SLOT = LAYOUT + "/Case/Case_0";
		const int CASE_NUM = 4;

		private HomeHeaderMenu m_HeaderMenu = null;
		private readonly List<HomeCaseCtrl> m_CaseCtrls = new List<HomeCaseCtrl>();
		private GameObject m_CaseInfoPopGo = null;
		private HomeCaseInfoPop m_CaseInfoPop = null;
		private GameObject m_AdvertisementGo = null;
		private HomeAdvertisement m_Advertisement = null;
		private readonly DLTextures m_DLTexture = new DLTextures();
		private HomePCState m_HomePCState = HomePCState.Load;
		private GameObject m_HomeModel = null;
		private GameObject m_EftList = null;
		private GameObject m_EftRoot = null;
		private OpenCaseRootCtrl m_DemoCaseRoot = null;

		/// <summary>Builds Home's parts on the loaded Home canvas (called once the canvas is there).</summary>
		private IEnumerator startHomeParts(Transform rootMain)
		{
			// The stage objects first: the header and the menus find them by name.
			m_EftList = new GameObject("HomeEftList");
			m_EftList.AddComponent<EffectList>();
			m_EftRoot = new GameObject("EffectRoot");
			m_HomeModel = new GameObject("HomeModel");
			var camera = new GameObject("HomeCamera", typeof(Camera), typeof(Animator));
			camera.transform.SetParent(m_HomeModel.transform, false);
			camera.AddComponent<HomeCamera>();
			var load = loadModel<CharacterCreate>("MainPos", "ChrCreatePref");
			while (load.MoveNext()) { yield return load.Current; }
			load = loadModel<CharacterNav>("NavPos", "ChrNavPref");
			while (load.MoveNext()) { yield return load.Current; }
			m_DemoCaseRoot = new GameObject("DemoCase").AddComponent<OpenCaseRootCtrl>();
			m_DemoCaseRoot.transform.SetParent(m_HomeModel.transform, false);
			m_DemoCaseRoot.gameObject.SetActive(false);

			// The header is on the Home canvas (UI_Parts_Header).
			m_HeaderMenu = m_UIHomeGo.AddComponent<HomeHeaderMenu>();
			m_HeaderMenu.SetHomeScene(this);

			// The case slots: slot n shows the case at position n - 1, with its model on the stage.
			var cases = SingletonGO<UserDataManager>.Instance.GetDataSerializer((uint)E_UD_UPDATE.FLG_CASE).GetEnumerator();
			while (cases.MoveNext()) { yield return cases.Current; }
			for (int i = 0; i < CASE_NUM; i++)
			{
				GameObject slot = m_UIPartsRoot.FindChildGameObject(CASE_SLOT + (i + 1));
				if (null == slot) { continue; }
				var model = new GameObject("Case_0" + (i + 1)).AddComponent<OpenCaseRootCtrl>();
				model.transform.SetParent(m_HomeModel.transform, false);
				var ctrl = slot.AddComponent<HomeCaseCtrl>();
				ctrl.SetHomeScene(this);
				ctrl.SetOpenCaseRootCtrl(model);
				slot.GetComponent<Button>();
				UIUtil.AddEventHandler(slot, ctrl.OnCaseSelect);
				m_CaseCtrls.Add(ctrl);
			}
			setupCases();

			var loader = ResourceLoader.LoadPrefab(BUNDLE, "UI_Canvas_POP_Case", rootMain.parent);
			while (loader.MoveNext()) { yield return null; }
			m_CaseInfoPopGo = loader.Current as GameObject;
			if (null != m_CaseInfoPopGo)
			{
				m_CaseInfoPop = m_CaseInfoPopGo.AddComponent<HomeCaseInfoPop>();
				m_CaseInfoPop.SetHomeScene(this);
			}
			loader = ResourceLoader.LoadPrefab(BUNDLE, "UI_Canvas_Advertisement", rootMain.parent);
			while (loader.MoveNext()) { yield return null; }
			m_AdvertisementGo = loader.Current as GameObject;
			if (null != m_AdvertisementGo)
			{
				// It hides itself in Awake until there is a banner to show.
				m_Advertisement = m_AdvertisementGo.AddComponent<HomeAdvertisement>();
				m_Advertisement.SetHomeScene(this);
			}
		}

		/// <summary>Makes a model position under HomeModel and loads the character prefab (its T builds the model) into it.</summary>
		private IEnumerator loadModel<T>(string posName, string prefabName) where T : Component
		{
			var pos = new GameObject(posName);
			pos.transform.SetParent(m_HomeModel.transform, false);
			var loader = ResourceLoader.LoadPrefab("cmn/chr.assetbundle", prefabName, pos.transform, true);
			while (loader.MoveNext()) { yield return null; }
			var go = loader.Current as GameObject;
			if (null != go)
			{
				go.transform.localPosition = Vector3.zero;
				go.transform.localRotation = Quaternion.identity;
				// The character prefab: the root holds the Animator and T, its child the model and its controls.
				GameObject model = go.transform.Find("Model").gameObject;
				model.GetComponent<ChrModelCtrl>();
				model.GetComponent<AvatarMatCtrl>();
				model.GetComponent<AvatarScaleCtrl>();
				go.GetComponent<T>();
			}
		}

		/// <summary>The model T that loadModel put at this position of the Home stage (HomeModel/posName), or null.</summary>
		public static T FindStageModel<T>(string posName) where T : Component
		{
			GameObject pos = GameObject.Find("HomeModel/" + posName);
			return null != pos ? pos.GetComponentInChildren<T>() : null;
		}

		private void destroyHomeParts()
		{
			foreach (var go in new[] { m_CaseInfoPopGo, m_AdvertisementGo, m_HomeModel, m_EftList, m_EftRoot })
			{
				if (null != go) { Destroy(go); }
			}
		}

		/// <summary>Input on or off for the header and the case slots.</summary>
		private void setPartsInteractable(bool b)
		{
			if (null != m_HeaderMenu) { m_HeaderMenu.SetInteractable(b); }
			foreach (var ctrl in m_CaseCtrls) { ctrl.SetInteractable(b); }
		}

		//-----------------------
		// cases
		//-----------------------

		private void setupCases()
		{
			UDCaseData data = SingletonGO<UserDataManager>.Instance.GetData<UDCaseData>();
			for (int i = 0; i < m_CaseCtrls.Count; i++)
			{
				m_CaseCtrls[i].SetupCaseData(null != data ? data.GetCaseData(i) : null);
			}
		}

		/// <summary>Opens the info pop-up of a locked or unlocking case.</summary>
		public void OpenCaseInfoPop(HomeCaseCtrl ctrl)
		{
			if (null == m_CaseInfoPop) { return; }
			m_CaseInfoPop.MenuIN(ctrl);
		}

		/// <summary>Whether a case is being unlocked now (only one at a time).</summary>
		public bool HasUnlockingCase()
		{
			foreach (var ctrl in m_CaseCtrls)
			{
				if (CaseState.Release == ctrl.GetCurrentState()) { return true; }
			}
			return false;
		}

		/// <summary>Reads the cases again and shows them in their slots.</summary>
		public void ResetCase()
		{
			StartCoroutine(resetCase());
		}

		private IEnumerator resetCase()
		{
			SingletonGO<UserDataManager>.Instance.SetNeedUpdateF((uint)E_UD_UPDATE.FLG_CASE);
			var cases = SingletonGO<UserDataManager>.Instance.GetDataSerializer((uint)E_UD_UPDATE.FLG_CASE).GetEnumerator();
			while (cases.MoveNext()) { yield return cases.Current; }
			setupCases();
		}

		/// <summary>
		/// The opening of a case (from its slot, or bought in the shop): the case model of this look opens, the
		/// player data is read again (the header counts the currencies up), and what was got is shown.
		/// </summary>
		public IEnumerator OpenDemo(int money, int getMoney, int gem, int getGem, int modelDisp, SkillUIDefine.GetSkillUnit[] units, OpenCaseRootCtrl caseRoot = null)
		{
			OpenCaseRootCtrl root = caseRoot ?? m_DemoCaseRoot;
			if (null != root)
			{
				bool isActive = root.gameObject.activeSelf;
				root.gameObject.SetActive(true);
				root.SetCaseType((OpenCaseCtrl.CaseType)modelDisp);
				var open = root.PlayOpen(modelDisp);
				while (open.MoveNext()) { yield return open.Current; }
				root.gameObject.SetActive(isActive);
			}
			SingletonGO<UserDataManager>.Instance.SetNeedUpdateF((uint)(E_UD_UPDATE.FLG_PLAYER | E_UD_UPDATE.FLG_INVENTORY));
			var serializer = SingletonGO<UserDataManager>.Instance.GetDataSerializer((uint)(E_UD_UPDATE.FLG_PLAYER | E_UD_UPDATE.FLG_INVENTORY)).GetEnumerator();
			while (serializer.MoveNext()) { yield return serializer.Current; }
			RefleshHeader();

			var text = new StringBuilder();
			text.AppendFormat("TC {0} + {1}\nGEM {2} + {3}", money, getMoney, gem, getGem);
			if (null != units && 0 < units.Length) { text.AppendFormat("\nUNIT x {0}", units.Length); }
			bool wasLoading = LocalSystem<NowLoading>.Instance.IsActive();
			if (wasLoading) { LocalSystem<NowLoading>.Instance.EndLoading(); }
			var dialog = CmnDialogUtil.CreateOneButtonCoroutine(text.ToString(), CmnDialogUtil.LabelType.OK, "Close",
				(dlg, cbType, cbprm) => { SoundPlayer.OK(); return null; });
			while (dialog.MoveNext()) { yield return dialog.Current; }
			if (wasLoading) { LocalSystem<NowLoading>.Instance.StartLoadingS(); }
		}

		//-----------------------
		// notices and web view
		//-----------------------

		/// <summary>The textures downloaded for Home (the notice banners).</summary>
		public DLTextures GetDLTexture()
		{
			return m_DLTexture;
		}

		/// <summary>Fetches the notices; their banner pictures are downloaded and shown in the banner pop-up.</summary>
		private IEnumerator showNotices()
		{
			if (null == m_Advertisement) { yield break; }
			API_GetNoticeList.ResultList notices = null;
			var api = new API_GetNoticeList((info, code, result) => { notices = result; }, (info, code) => null);
			var coroutine = api.CallCoroutine(false);
			while (coroutine.MoveNext()) { yield return coroutine.Current; }
			if (null == notices || null == notices.pictureList || 0 == notices.pictureList.Length) { yield break; }
			var names = new List<string>();
			foreach (var picture in notices.pictureList)
			{
				if (null != picture) { names.Add(picture.bannerName); }
			}
			var load = m_DLTexture.LoadResource(names.ToArray());
			while (load.MoveNext()) { yield return load.Current; }
			m_Advertisement.SetAdData(new List<API_GetNoticeList.PictureData>(notices.pictureList));
			m_Advertisement.MenuIN();
		}

		/// <summary>Opens the address in the web view (a device service); Home waits until it is closed.</summary>
		public void CallWebview(string url)
		{
			if (string.IsNullOrEmpty(url)) { return; }
			AppDebug.DebugLog.PrintNC("Webview {0}", url);
			bool isInteractable = m_IsInteractable;
			SetInteractable(false);
			CmnDialogUtil.CreateWebview((dlg, cbType, cbprm) =>
			{
				SetInteractable(isInteractable);
				return null;
			}, url);
		}

		/// <summary>As CallWebview, with the player's uid added to the address.</summary>
		public void CallWebviewWithUID(string url)
		{
			if (string.IsNullOrEmpty(url)) { return; }
			UDPlayerData playerData = SingletonGO<UserDataManager>.Instance.GetData<UDPlayerData>();
			ulong uid = null != playerData && null != playerData.PlayerData ? playerData.PlayerData.userUid : 0;
			CallWebview(url + (url.Contains("?") ? "&" : "?") + "uid=" + uid);
		}

		//-----------------------
		// stage
		//-----------------------

		/// <summary>What the PC screen on the Home stage shows (the shop loading or shown).</summary>
		public void SetHomePCAnm(HomePCState state)
		{
			m_HomePCState = state;
			Transform pc = null != m_HomeModel ? m_HomeModel.transform.Find("PC") : null;
			Animator anim = null != pc ? pc.GetComponent<Animator>() : null;
			if (null != anim) { anim.SetTrigger(state.ToString()); }
		}

		/// <summary>The Home stage's shadow distance for the graphic level of the config.</summary>
		public void ChangeHomeShadowDistance()
		{
			ConfigSave cfg = SingletonGO<ConfigManager>.Instance.Cache;
			if (null == cfg) { return; }
			GraphicUtil.SetHomeShadowDistance(cfg.graphic_level);
		}
	}
}
