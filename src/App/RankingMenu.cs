/*
 * Drives the ranking screen, whose three tabs show the player's own ranking, the top ten and the
 * watch mode, each fetched from the server. Choosing a tab plays the tab-out animation. A
 * coroutine then locks the scene and this menu, fetches the matching API_GetRankingList mode,
 * copies the entries into the ListView, unlocks, and plays the tab-in animation. Each row shows
 * rank, stage, nickname and score, and its button loads that user's profile and hands it to
 * RankingMain. SetMainScene, SetListItemPref and CreateListView must run before any list is
 * loaded; otherwise SetupListView ends at once and the tab never animates back in.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenlavan;
using App.Scene;
using App.WebAPI;

namespace App
{
	//============================================================================
	/// <summary>
	/// ランキング画面制御
	/// </summary>
	//============================================================================
	public class RankingMenu : MonoBehaviour
	{
		private UIPartsRoot	m_UIPartsRoot			= null;
		private bool		m_IsInteractable		= false;

		private App.Scene.RankingMain	m_MainScene		= null;

		/// <summary>
		/// These flags stop MenuIN/MenuOut and TabIN/TabOut from firing the same animation twice in
		/// a row. Interactivity is still applied on every call.
		/// </summary>
		private bool		m_IsMenuIn				= false;			// メニューIN状態
		private bool		m_IsTabIn				= false;			// タブIN状態

		// ランキングメニュー情報
		private enum MenuType
		{
			NONE = 0,
			MYRANK,											// 自分
			TOP10,											// TOP10
			WATCH,											// ビュアー
		};

		public enum TabAnm
		{
			FADE = 0,
			UP,
			DOWN,
			LEFT,
			RIGHT,
		};

		private Animator	m_MenuAnm				= null;		// ランキングアニメーション
		private Animator	m_TabAnm				= null;		// タブアニメーション
		
		// ランキングリスト
		private	ListView						m_ListView		= null;		// リストビュー
		private GameObject						m_ListItemPref	= null;		// ListViewItemのPrefab
		/// <summary>
		/// The API callbacks fill this, and SetupListView reads it after the request. Both
		/// callbacks clear it first, so an error or an empty result shows an empty list.
		/// </summary>
		private System.Collections.Generic.List<App.WebAPI.API_GetRankingList.ResultData> m_RankingData = new System.Collections.Generic.List<App.WebAPI.API_GetRankingList.ResultData>();
		/// <summary>
		/// Starts as MYRANK, so pressing the my-ranking tab first does nothing. SetupDefault loads
		/// the first list because it skips that comparison.
		/// </summary>
		private MenuType						m_CurrentMenu	= MenuType.MYRANK;

		public bool IsInteractable { get { return m_IsInteractable; } }

		// ランキングシーン初期化処理
		public void SetMainScene(App.Scene.RankingMain main)
		{
			m_MainScene = main;
		}

		// リストIVtemPrefabを登録
		public void SetListItemPref(GameObject pref)
		{
			m_ListItemPref = pref;
		}


		void Awake()
		{
			m_UIPartsRoot = gameObject.AddComponent<UIPartsRoot>();

			// アニメーション取得
			Animator anm = m_UIPartsRoot.FindComponent<Animator>("UI_Layout_Ranking");
			if (null != anm) {
				m_MenuAnm = anm;
			}
			anm = m_UIPartsRoot.FindComponent<Animator>("UI_Layout_Ranking/Tab_Anim");
			if (null != anm) {
				m_TabAnm = anm;
			}

			// タブチェンジ 
			Toggle tgl = m_UIPartsRoot.FindComponent<Toggle>("UI_Layout_Ranking/Tab_List/Button_MyRanking");
			if (null != tgl) {
				tgl.onValueChanged.AddListener(OnToggleButtonMyRank);
			}
			tgl = m_UIPartsRoot.FindComponent<Toggle>("UI_Layout_Ranking/Tab_List/Button_Top10");
			if (null != tgl) {
				tgl.onValueChanged.AddListener(OnToggleButtonTop10);
			}
			tgl = m_UIPartsRoot.FindComponent<Toggle>("UI_Layout_Ranking/Tab_List/Button_Watch");
			if (null != tgl) {
				tgl.onValueChanged.AddListener(OnToggleButtonWatch);
			}
		}

		// 操作可能状態の設定
		public void SetInteractable(bool b)
		{
			if (null == m_UIPartsRoot) return;

			m_IsInteractable = b;
			m_UIPartsRoot.ApplyComponentAction<Button>((comp) => 
				{
					(comp as Button).interactable = b;
				}, false, true);

			// Toggles are locked along with buttons, so the tab cannot change while a list is
			// loading.
			m_UIPartsRoot.ApplyComponentAction<Toggle>((comp) => 
				{
					(comp as Toggle).interactable = b;
				}, false, true);
		}

		// メニューイン
		public void MenuIN()
		{
			SetInteractable(true);

			if (m_IsMenuIn) {
				return;
			}

			m_MenuAnm.ResetTrigger("Fade_IN");
			m_MenuAnm.SetTrigger("Fade_IN");
			m_IsMenuIn = true;
		}

		// メニューアウト
		public void MenuOut()
		{
			SetInteractable(false);

			if (!m_IsMenuIn) {
				return;
			}

			m_MenuAnm.ResetTrigger("Fade_Out");
			m_MenuAnm.SetTrigger("Fade_Out");
			m_IsMenuIn = false;
		}

		// リストタブ切り替えイン
		public void TabIN(TabAnm anm)
		{
			SetInteractable(true);

			if (m_IsTabIn) {
				return;
			}

			// Clearing all five IN triggers first stops a trigger left pending by an earlier call
			// from playing after the chosen one. TabOut does the same with the Out triggers.
			m_TabAnm.ResetTrigger("Fade_IN");
			m_TabAnm.ResetTrigger("UP_IN");
			m_TabAnm.ResetTrigger("Down_IN");
			m_TabAnm.ResetTrigger("Left_IN");
			m_TabAnm.ResetTrigger("Right_IN");

			// A value outside these five cases sets no trigger, yet m_IsTabIn still becomes true.
			switch (anm) {
			case TabAnm.FADE:
				m_TabAnm.SetTrigger("Fade_IN");
				break;
			case TabAnm.UP:
				m_TabAnm.SetTrigger("UP_IN");
				break;
			case TabAnm.DOWN:
				m_TabAnm.SetTrigger("Down_IN");
				break;
			case TabAnm.LEFT:
				m_TabAnm.SetTrigger("Left_IN");
				break;
			case TabAnm.RIGHT:
				m_TabAnm.SetTrigger("Right_IN");
				break;
			}

			m_IsTabIn = true;
		}

		// リストタブ切り替えアウト
		public void TabOut(TabAnm anm)
		{
			SetInteractable(false);

			if (!m_IsTabIn) {
				return;
			}

			m_TabAnm.ResetTrigger("Fade_Out");
			m_TabAnm.ResetTrigger("UP_Out");
			m_TabAnm.ResetTrigger("Down_Out");
			m_TabAnm.ResetTrigger("Left_Out");
			m_TabAnm.ResetTrigger("Right_Out");

			switch (anm) {
			case TabAnm.FADE:
				m_TabAnm.SetTrigger("Fade_Out");
				break;
			case TabAnm.UP:
				m_TabAnm.SetTrigger("UP_Out");
				break;
			case TabAnm.DOWN:
				m_TabAnm.SetTrigger("Down_Out");
				break;
			case TabAnm.LEFT:
				m_TabAnm.SetTrigger("Left_Out");
				break;
			case TabAnm.RIGHT:
				m_TabAnm.SetTrigger("Right_Out");
				break;
			}

			m_IsTabIn = false;
		}

		// リストの生成
		public void CreateListView()
		{
			// The list is built only once. Later calls return early, as they also do when the
			// prefab or the scroll view node is missing.
			if (null != m_ListView) {
				return;
			}

			if (null == m_ListItemPref) {
				return;
			}

			GameObject go = m_UIPartsRoot.FindChildGameObject("UI_Layout_Ranking/Tab_Anim/ScrollView_All/ScrollView");
			if (null == go) {
				return;
			}

			// 親Pathを取得
			RectTransform parent = go.transform as RectTransform;
			// ListView生成
			m_ListView = LVUtil.InitListView<ListView>(ListView.Direction.Vertical, parent, "RankingListView", m_ListItemPref);
			// The initialize callback wires each row's button, and the data-changed callback fills
			// the row's labels from its ranking entry.
			m_ListView.SetInitializeItemCallback(initializeItemCallback);
			m_ListView.SetItemDataChangedCallback(itemDataChangedCallback);

			return;
		}

		// マイランキングリストに切り替え
		private void OnToggleButtonMyRank(bool b)
		{
			if (!b) {
				return;
			}
			SoundPlayer.OK();
			SetupListMyRank();
		}
		// TOP10リストに切り替え
		private void OnToggleButtonTop10(bool b)
		{
			if (!b) {
				return;
			}
			SoundPlayer.OK();
			SetupListTop10();
		}
		// ビュワーリストに切り替え
		private void OnToggleButtonWatch(bool b)
		{
			if (!b) {
				return;
			}
			SoundPlayer.OK();
			SetupWatch();
		}

		// 画面表示初期設定
		public void SetupDefault()
		{
			// Unlike the tab handlers, this reloads whatever m_CurrentMenu holds without comparing
			// first, so it works for the initial MYRANK too.
			TabOut(TabAnm.UP);
			System.Action act = () =>
			{
				TabIN(TabAnm.DOWN);
			};
			StartCoroutine(SetupListView(act));
		}


		// リストの更新(マイランキング)
		private void SetupListMyRank()
		{
			// Reselecting the current tab does nothing. Otherwise the tab animates out upward, the
			// list reloads, and the tab comes back in from below.
			if (m_CurrentMenu == MenuType.MYRANK) {
				return;
			}
			m_CurrentMenu = MenuType.MYRANK;

			TabOut(TabAnm.UP);
			System.Action act = () =>
			{
				TabIN(TabAnm.DOWN);
			};
			StartCoroutine(SetupListView(act));
			return;
		}

		// リストの更新(TOP10)
		private void SetupListTop10()
		{
			if (m_CurrentMenu == MenuType.TOP10) {
				return;
			}

			m_CurrentMenu = MenuType.TOP10;

			TabOut(TabAnm.UP);
			System.Action act = () =>
			{
				TabIN(TabAnm.DOWN);
			};
			StartCoroutine(SetupListView(act));
			return;
		}
		
		// リストの更新(ビュワー)
		private void SetupWatch()
		{
			if (m_CurrentMenu == MenuType.WATCH) {
				return;
			}

			m_CurrentMenu = MenuType.WATCH;

			TabOut(TabAnm.UP);
			System.Action act = () =>
			{
				TabIN(TabAnm.DOWN);
			};
			StartCoroutine(SetupListView(act));
			return;
		}


		private System.Collections.IEnumerator SetupListView(System.Action cbEnd)
		{
			// Without a ListView this ends before the loading screen starts, and cbEnd is never
			// called, so the tab stays out.
			if (null == m_ListView) {
				yield break;
			}

			LocalSystem<NowLoading>.Instance.StartLoadingS();
			m_MainScene.SetInteractable(false);
			SetInteractable(false);

			m_ListView.RemoveItemDataAll();
			m_ListView.RemoveItemAll();

			// MenuType.NONE has no case and falls back to the my mode.
			API_GetRankingList.Mode mode = API_GetRankingList.Mode.my;
			switch (m_CurrentMenu) {
			case MenuType.MYRANK:		mode = API_GetRankingList.Mode.my;		break;
			case MenuType.TOP10:		mode = API_GetRankingList.Mode.top;		break;
			case MenuType.WATCH:		mode = API_GetRankingList.Mode.watch;	break;
			}

			// ランキングリストの取得
			API_GetRankingList api = new API_GetRankingList(mode,
				ApiRankingListCBComplete,
				ApiRankingListCBError);
			// yield return null waits one frame per step, so the request advances one step each
			// frame. The rows added below are whatever the callbacks left in m_RankingData.
			EnhancedEnumerator enumerator = api.CallCoroutine(false);
			while (enumerator.MoveNext()) {
				yield return null;
			}

			for (int i = 0; i < m_RankingData.Count; i++) {
				API_GetRankingList.ResultData data = m_RankingData[i];
				// Each row is keyed by its rank and carries the ranking entry as its data; for
				// example, rank 3 becomes "item3".
				m_ListView.AddItemData<ListItemData>("item" + data.rank, data);
			}

			m_ListView.RepositionItem();
			m_ListView.ScrollPosition = new Vector2(0f, 1f);	// 先頭位置へ


			// The locks are lifted before cbEnd, which in every caller here plays TabIN.
			SetInteractable(true);
			m_MainScene.SetInteractable(true);
			LocalSystem<NowLoading>.Instance.EndLoading();

			if (null != cbEnd) {
				cbEnd();
			}
			yield break;
		}

		//------------------------------------------------------------
		// Apiコールバック

		private void ApiRankingListCBComplete(string result_info, int result_code, API_GetRankingList.ResultList result)
		{
			m_RankingData.Clear();

			// A null list leaves m_RankingData empty, so the screen shows no rows.
			if (result.dataList == null) {
				AppDebug.Debug.LogWarning("RankingList is Empty");
				return;
			}

			for (int i = 0; i < result.dataList.Length; i++) {
				API_GetRankingList.ResultData value = result.dataList[i];
				m_RankingData.Add(value);
			}
		}

		private EnhancedEnumerator ApiRankingListCBError(string result_info, int result_code)
		{
			// Clearing here stops the previous tab's entries from being listed after a failed
			// request.
			m_RankingData.Clear();

			switch (result_code) {
			// エラーコードと対応したエラーメッセージを設定
			case 260000:
			case 260001:
				return CmnDialogUtil.CreateMsgWithTextIdCoroutine(1200, "DataNotFound", (dlg, cbType, cbprm) =>
				{
					SoundPlayer.OK();
					return null;
				});
			}

			return null;
		}

		// リストアイテム初期化時イベント
		object initializeItemCallback(GameObject target, object[] cbParams)
		{
			ListItem item = cbParams[0] as ListItem;
			if (null == item) {
				return null;
			}
			// Only rows whose "All/Button_Deck" child has a Button get a click handler. The row
			// itself is passed along, so the click reads the row's data at that moment.
			Transform rootT = item.transform.Find("All/Button_Deck");
			Button	button = null;
			if (null != rootT) {
				button = rootT.GetComponent<Button>();
			}

			if (null == button) {
				return null;
			}
			UIUtil.AddEventHandler(button.gameObject, OpenButtonClickCallback, new object[] { item }, null);
			return null;
		}

		// リストアイテムデータ変更時イベント
		object itemDataChangedCallback(GameObject target, object[] cbParams)
		{
			ListItem item = cbParams[0] as ListItem;
			ListItemData iData = cbParams[1] as ListItemData;

			if (null == item || iData == null) {
				return null;
			}

			// cbParams[1] is the ListItemData added in SetupListView, and its ItemData is the
			// ranking entry. For example, stage 5 makes the label read "STAGE 5".
			API_GetRankingList.ResultData data = iData.ItemData as API_GetRankingList.ResultData;

			ListViewUtility.LVUtil_setListItemLabel(item, "Text_No", data.rank.ToString());
			ListViewUtility.LVUtil_setListItemLabel(item, "Text_Stage", string.Format("STAGE {0}", data.stage));
			ListViewUtility.LVUtil_setListItemLabel(item, "Text_Name", data.nickname);
			ListViewUtility.LVUtil_setListItemLabel(item, "Text_Pt", string.Format("{0}", data.score));
			return null;
		}

		// 開く場合
		private object OpenButtonClickCallback(GameObject target, object[] cbParams)
		{
			// The sound plays before the InputDisabled check, so a blocked click still makes a
			// sound.
			SoundPlayer.OK();
			if (m_ListView.InputDisabled) {
				return null;
			}

			ListItem item = cbParams[0] as ListItem;
			if (null == item) {
				return null;
			}

			// The entry is read from the row when the click happens, not when the handler was
			// bound.
			ListItemData listItem = item.ItemData as ListItemData;
			API_GetRankingList.ResultData data = listItem.ItemData as API_GetRankingList.ResultData;

			if (null == data) {
				return null;
			}
			LocalSystem<NowLoading>.Instance.StartLoadingS();

			UserProfileData profileData = null;

			// The profile is fetched by gameuserId and stored by the first step. The second step
			// ends the loading screen and opens the pop-up only if a profile came back.
			CoroutineExtensions.AsStart(CoroutineManager.BeginSerializer()
										.Add(SingletonGO<UserProfileManager>.Instance.GetDataFromServer(data.gameuserId, false),
					obj =>
					{
						profileData = obj as UserProfileData;
						return null;
					})
										.Add(CoroutineManager.Function(() =>
						{
							LocalSystem<NowLoading>.Instance.EndLoading();
							if(profileData != null)
							{
								m_MainScene.OpenUserProfilePop(profileData);
							}
							return null;
						})), "OpenButtonClickCallback");
			return null;
		}
	}
}
