using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zenlavan;

namespace App.Scene
{
	/// <summary>What the main character on the Home stage does for the open menu.</summary>
	public enum HomeChrState
	{
		MenuBase,
		MenuBattle,
		MenuCharactor,
		MenuCostume,
		MenuShopLoadEnd,
	}

	/// <summary>
	/// The hub. Its menus are sub-scenes: a menu button names a MstMainMenu row, whose sceneType is the scene
	/// entered. The open menu registers a change handler that closes it and exits with the change parameters
	/// ({ scene type, sParam, button }); Home then enters the next menu.
	/// </summary>
	[SLua.DoNotToLua]
	public partial class Home : SceneBase
	{
		public enum eFrom
		{
			TITLE,
			BATTLE,
		}

		const string LAYOUT = "UI_Layout_Home";
		const string HEADER = "UI_Parts_Header";

		private GameObject m_UIHomeGo = null;
		private UIPartsRoot m_UIPartsRoot = null;
		private List<Button> m_MenuButtons = new List<Button>();
		private bool m_IsInteractable = false;
		private HomeChrState m_MainChrState = HomeChrState.MenuBase;

		private UIManager.EventCallback m_MenuChangeHandler = null;
		private UIManager.EventCallback m_BackHandler = null;
		private UIManager.EventCallback m_CancelHandler = null;
		private UIManager.EventCallback m_TitleHandler = null;
		private SceneBase m_HandlerScene = null;

		protected override void StartScene()
		{
			AppDebug.DebugLog.PrintNC("Home start ({0})", EntryParam);
			if (!LocalSystem<NowLoading>.Instance.IsActive())
			{
				LocalSystem<NowLoading>.Instance.StartLoadingL();
			}
			StartCoroutine(startCoroutine());
		}

		private IEnumerator startCoroutine()
		{
			// The player data the header shows; the appearance and the worn costumes the player's model on the stage is made of,
			// and the deck, which the battles take too.
			var userData = SingletonGO<UserDataManager>.Instance.GetDataSerializer((uint)(E_UD_UPDATE.FLG_PLAYER | E_UD_UPDATE.FLG_DECK | E_UD_UPDATE.FLG_APPEARANCE | E_UD_UPDATE.FLG_EQUIP)).GetEnumerator();
			while (userData.MoveNext()) { yield return null; }

			Transform rootMain = UIManager.GetInstance().GetRootContent("UIRootMain");
			var loader = ResourceLoader.LoadPrefab("UI/Menu/Home.assetbundle", "UI_Canvas_Home", rootMain.parent);
			while (loader.MoveNext()) { yield return null; }
			m_UIHomeGo = loader.Current as GameObject;
			if (null == m_UIHomeGo)
			{
				AppDebug.DebugLog.PrintError("Home", "UI_Canvas_Home is not loaded");
				Exit();
				yield break;
			}
			m_UIPartsRoot = m_UIHomeGo.AddComponent<UIPartsRoot>();

			var uiMgr = UIManager.GetInstance();
			// The menu buttons of the layout (UI_Layout_Home/Menu); each button's name is a MstMainMenu index.
			GameObject menu = m_UIPartsRoot.FindChildGameObject(LAYOUT + "/Menu");
			foreach (Button button in null != menu ? menu.GetComponentsInChildren<Button>(true) : new Button[0])
			{
				uiMgr.SetButtonEvent(UIManager.LibraryType.uGUI, button.gameObject, OnMenuButton, null);
				button.interactable = !IsDisableMenu(button.name);
				m_MenuButtons.Add(button);
			}
			GameObject back = m_UIPartsRoot.FindChildGameObject(HEADER + "/Window/Button_Back");
			if (null != back)
			{
				back.GetComponent<Button>();
				uiMgr.SetButtonEvent(UIManager.LibraryType.uGUI, back, OnBackButton, null);
			}
			uiMgr.SetDefaultCancelDelegate(OnCancel);
			var parts = startHomeParts(rootMain);
			while (parts.MoveNext()) { yield return parts.Current; }
			RefleshHeader();

			LocalSystem<NowLoading>.Instance.EndLoading();
			SetInteractable(true);
			AppDebug.DebugLog.PrintNC("Home ready");
			StartCoroutine(showNotices());
		}

		protected override void UpdateScene()
		{
		}

		protected override void DestroyScene()
		{
			UIManager.GetInstance().ClearDefaultCancelDelegate();
			if (null != m_UIHomeGo)
			{
				Destroy(m_UIHomeGo);
			}
			destroyHomeParts();
		}

		/// <summary>A menu ended: its exit parameters name the next menu (or Home itself).</summary>
		protected override void EndSubSceneNotify(SceneBase endScene, EndStatus endStatus, object resultParam)
		{
			if (m_HandlerScene == endScene)
			{
				clearHandlers();
			}
			if (Status == SceneStatus.End) { return; }

			// A root scene controller (a battle) leaves Home for that scene.
			var controller = resultParam as SceneController;
			if (null != controller)
			{
				Exit(controller);
				return;
			}
			HomeMenuInOut(true);
			HeaderInOut(true);
			var cbParams = resultParam as object[];
			var type = (null != cbParams && 0 < cbParams.Length) ? cbParams[0] as Type : null;
			if (null != type && typeof(Home) != type)
			{
				entryMenu(type, cbParams);
				return;
			}
			SetMainChrState(HomeChrState.MenuBase);
			SetInteractable(true);
		}

		private void entryMenu(Type type, object[] cbParams)
		{
			AppDebug.DebugLog.PrintNC("Home menu {0}", type.Name);
			SetInteractable(false);
			object sParam = 1 < cbParams.Length ? cbParams[1] : null;
			EntrySubScene(type, sParam, cbParams);
		}

		private void clearHandlers()
		{
			m_MenuChangeHandler = m_BackHandler = m_CancelHandler = m_TitleHandler = null;
			m_HandlerScene = null;
		}

		//-----------------------
		// menus
		//-----------------------

		private object OnMenuButton(GameObject target, object[] cbParams)
		{
			if (!m_IsInteractable) { return null; }
			SoundPlayer.OK();
			ChangeMenu(target.name, null, target);
			return null;
		}

		private object OnBackButton(GameObject target, object[] cbParams)
		{
			if (!m_IsInteractable || null == m_BackHandler) { return null; }
			SoundPlayer.CANCEL();
			var type = m_BackHandler(target, cbParams) as Type;
			if (null != type) { changeMenu(type, null, target); }
			return null;
		}

		private object OnCancel(GameObject target, object[] cbParams)
		{
			if (null != m_CancelHandler) { m_CancelHandler(target, cbParams); }
			return null;
		}

		/// <summary>The MstMainMenu row named by the button; sceneType is the scene in App.Scene.</summary>
		public void ChangeMenu(string menuName, object sParam, GameObject target)
		{
			var mst = Singleton<MasterDataManager>.Instance.GetAccessObject<MstMainMenu>();
			MainMenuInfo info = null != mst ? mst.GetMainMenuInfo(menuName) : null;
			if (null == info || info.isDisable)
			{
				AppDebug.DebugLog.PrintWarning("Home", "No menu {0}", menuName);
				return;
			}
			Type type = Type.GetType("App.Scene." + info.sceneType) ?? Type.GetType("App." + info.sceneType);
			if (null == type || !typeof(SceneBase).IsAssignableFrom(type))
			{
				AppDebug.DebugLog.PrintWarning("Home", "No scene {0} for menu {1}", info.sceneType, menuName);
				return;
			}
			changeMenu(type, sParam ?? info.sParam, target);
		}

		private void changeMenu(Type type, object sParam, GameObject target)
		{
			var cbParams = new object[] { type, sParam, target };
			// The open menu closes itself and exits with cbParams; with none open Home enters it now.
			if (null != m_MenuChangeHandler && null != m_HandlerScene && m_HandlerScene.IsActive)
			{
				m_MenuChangeHandler(target, cbParams);
				return;
			}
			if (typeof(Home) != type)
			{
				entryMenu(type, cbParams);
			}
		}

		/// <summary>Whether the change parameters point at the asking scene.</summary>
		public static bool CheckMyScene(Type myType, object[] cbParams)
		{
			return null != cbParams && 0 < cbParams.Length && myType == cbParams[0] as Type;
		}

		public void GotoHome()
		{
			changeMenu(typeof(Home), null, null);
		}

		public void SetMenuChangeButtonHandler(UIManager.EventCallback handler, SceneBase scene)
		{
			m_MenuChangeHandler = handler;
			m_HandlerScene = scene;
		}

		public void SetBackBtnHandler(UIManager.EventCallback back, UIManager.EventCallback cancel, SceneBase scene)
		{
			m_BackHandler = back;
			m_CancelHandler = cancel;
			m_HandlerScene = scene;
		}

		public void SetTitleBtnHandler(UIManager.EventCallback handler)
		{
			m_TitleHandler = handler;
		}

		public bool IsDisableMenu(string menuName)
		{
			var mst = Singleton<MasterDataManager>.Instance.GetAccessObject<MstMainMenu>();
			MainMenuInfo info = null != mst ? mst.GetMainMenuInfo(menuName) : null;
			return null == info || info.isDisable;
		}

		public void SetInteractable(bool b)
		{
			m_IsInteractable = b;
			setPartsInteractable(b);
			foreach (var button in m_MenuButtons)
			{
				if (null != button) { button.interactable = b && !IsDisableMenu(button.name); }
			}
		}

		/// <summary>Shows or hides the Home menu bar.</summary>
		public void HomeMenuInOut(bool isIn)
		{
			if (null == m_UIPartsRoot) { return; }
			GameObject go = m_UIPartsRoot.FindChildGameObject(LAYOUT);
			if (null != go) { go.SetActive(isIn); }
		}

		/// <summary>Shows or hides the header.</summary>
		public void HeaderInOut(bool isIn)
		{
			if (null == m_UIPartsRoot) { return; }
			GameObject go = m_UIPartsRoot.FindChildGameObject(HEADER);
			if (null != go) { go.SetActive(isIn); }
			if (isIn) { RefleshHeader(); }
		}

		/// <summary>The header shows the player data again (HomeHeaderMenu reads it).</summary>
		public void RefleshHeader()
		{
			if (null != m_HeaderMenu) { m_HeaderMenu.StartUserDataMonitor(); }
		}

		public void SetMainChrState(HomeChrState state)
		{
			m_MainChrState = state;
		}

		public void SetMainChrStateSub(HomeChrState state)
		{
			m_MainChrState = state;
		}

		public void SetCameraTargetMain()
		{
		}

		public void SetCameraTargetNav()
		{
		}

		/// <summary>The sign-in token lasts 23 hours; an old one is dropped so that it is asked for again.</summary>
		public IEnumerator CheckTokenTimeOver()
		{
			var auth = SingletonGO<AuthManager>.Instance;
			if (null != auth && auth.IsTokenTimeOver())
			{
				auth.ClearAll();
			}
			yield break;
		}

		/// <summary>Shows the tutorial of this kind once, then marks it cleared.</summary>
		public IEnumerator ViewTutorial(TutorialDefine.Kind kind)
		{
			var tutorial = SingletonGO<TutorialManager>.Instance;
			if (null == tutorial || tutorial.CheckCleared(kind)) { yield break; }
			var coroutine = tutorial.CallTutorialWindow(kind.ToString(), null);
			while (coroutine.MoveNext()) { yield return coroutine.Current; }
			coroutine = tutorial.TutorialClear(kind);
			while (coroutine.MoveNext()) { yield return coroutine.Current; }
		}

		/// <summary>The navigator speaks a line: the cue on the voice channel.</summary>
		public void PlayNaviVoice(string cueName)
		{
			SoundPlayer.Voice(cueName);
		}
	}
}
