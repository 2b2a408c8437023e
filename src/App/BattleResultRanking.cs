/*
 * Drives the battle result ranking screen. It looks up its animators and texts under a
 * UIPartsRoot, fills a vertical list view with one row per BattleResultInfo, and opens a player's
 * profile when a row's button is pressed. The owning scene hands in the row prefab, itself and the
 * result data before calling SetupBaseInfo, CreateListView and SetupRankingList, because those
 * methods read the stored fields without checking them. Rows are wired in two stages: the
 * initialize callback attaches a button handler and a BattleResultRankPartsCtrl to each row, and
 * the data-changed callback fills the labels.
 */
using Zenlavan;
using AppDebug;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace App
{
	public class BattleResultRanking : MonoBehaviour
	{
		// ランキングのリストアイテムの設定をする
		public void SetListItemPref(GameObject pref) { m_ListItemPref = pref; }

		// メインのシーンを設定する
		public void SetMainScene(App.Scene.BattleResult main) { m_MainScene = main; }

		// 結果情報を設定
		public void SetResultInfo(List<BattleResultInfo> list, ResultBaseInfo baseInfo)
		{
			// The list is copied into a new List, so later adds or removes on the caller's list do
			// not change the rows; the BattleResultInfo elements themselves stay shared.
			m_ResultInfoList = new List<BattleResultInfo>(list);
			m_ResultBaseInfo = baseInfo;
		}

		private void Awake()
		{
			// Each lookup assigns its field only when the path is found, so a missing child leaves
			// that field null; TabIN, TabOUT, SetupBaseInfo and the show and hide methods then use
			// these fields without checking.
			m_UIPartsRoot = this.gameObject.AddComponent<UIPartsRoot>();
			Animator wk = m_UIPartsRoot.FindComponent<Animator>("UI_Layout_BattleRanking");
			if(null != wk) m_ResultRankAnim = wk;
			wk = m_UIPartsRoot.FindComponent<Animator>("UI_Layout_BattleRanking/Clear");
			if(null != wk) m_BattleClearAnim = wk;
			wk = m_UIPartsRoot.FindComponent<Animator>("UI_Layout_BattleRanking/Tab_Anim");
			if(null != wk) m_ListAnim = wk;
			Text txt = m_UIPartsRoot.FindComponent<Text>("UI_Layout_BattleRanking/Stage/Text_Stage");
			if(null != txt) m_StageNameText = txt;
			txt = m_UIPartsRoot.FindComponent<Text>("UI_Layout_BattleRanking/Text_Announce");
			// The announce text starts with the first message; ShowResultRanking switches it to
			// the second one unless it is called with isFirst set.
			if (null != txt) { m_AnnounceText = txt; m_AnnounceText.text = Utility.GetText(1600, "BattleResult_Announce1"); }
		}

		// インタラクティブ.
		public void SetInteractable(bool b)
		{
			if (null == m_UIPartsRoot) { return; }

			m_UIPartsRoot.ApplyComponentAction<Button>((comp) =>
			{
				(comp as Button).interactable = b;
			}, false, true);

			m_UIPartsRoot.ApplyComponentAction<Toggle>((comp) =>
			{
				(comp as Toggle).interactable = b;
			}, false, true);
		}

		/// <summary>
		/// タブ再生処理
		/// </summary>
		public void TabIN()
		{
			// m_IsListAnmIn keeps Fade_IN and Fade_Out alternating, so repeated TabIN calls raise
			// the trigger only once; resetting the trigger first clears any pending set before it
			// is raised again.
			if (m_IsListAnmIn) { return; }

			m_ListAnim.ResetTrigger("Fade_IN");
			m_ListAnim.SetTrigger("Fade_IN");
			m_IsListAnmIn = true;
		}

		/// <summary>
		/// タブ停止処理
		/// </summary>
		public void TabOUT()
		{
			if (!m_IsListAnmIn) { return; }

			m_ListAnim.ResetTrigger("Fade_Out");
			m_ListAnim.SetTrigger("Fade_Out");
			m_IsListAnmIn = false;
		}

		/// <summary>
		/// 初期化
		/// </summary>		
		public void SetupBaseInfo()
		{
			m_StageNameText.text = m_ResultBaseInfo.mapName;
			EndReasonAnime();
		}

		public void EndReasonAnime()
		{
			// Only TimeUp and WalkOff play a clear animation, through the Time and KO triggers;
			// any other end reason leaves the clear animator untouched.
			switch (m_ResultBaseInfo.endReason)
			{
				case EndReason.TimeUp:
					m_BattleClearAnim.SetTrigger("Time");
					break;

				case EndReason.WalkOff:
					m_BattleClearAnim.SetTrigger("KO");
					break;

				default:
					break;
			}
		}

		// Listを作る.
		public void CreateListView()
		{
			// Building the list view happens once: after m_ListView exists, later calls return
			// here, so the two callbacks are registered only once.
			if (null != m_ListView) { return; }		// すでにListViewを作成している場合はリターン.
			if (null == m_ListItemPref) { return; }	// リストプレハブが設定されていなければリターン.

			GameObject partsRoot = m_UIPartsRoot.FindChildGameObject("UI_Layout_BattleRanking/Tab_Anim/ScrollView_All/ScrollView");
			if (null == partsRoot) { return; }

			var parts3 = partsRoot.transform as RectTransform;			
			m_ListView = LVUtil.InitListView<ListView>(ListViewBase.Direction.Vertical, parts3, "RankListView", m_ListItemPref);
			m_ListView.SetInitializeItemCallback(initializeItemCallback);
			m_ListView.SetItemDataChangedCallback(itemDataChangedCallback);
		}

		/// <summary>
		/// ランキングリスト再生
		/// </summary>
		public void SetupRankingList()
		{
			// TabOUT clears the in flag first, so the TabIN passed as the end callback raises
			// Fade_IN again after the rows are rebuilt; if the list view was never created,
			// SetupListView returns early, TabIN is not called and the tab stays faded out.
			TabOUT();
			Action cb = delegate()
			{
				TabIN();
			};

			SetupListView(cb);
		}

		/// <summary>
		/// リストビュー更新
		/// </summary>
		private void SetupListView(Action cbEnd)
		{
			if (null == m_ListView) { return; }

			// Both the data entries and the row objects are cleared, so each call rebuilds the
			// list from m_ResultInfoList instead of appending to it.
			m_ListView.RemoveItemDataAll();
			m_ListView.RemoveItemAll();

			for (int ii = 0; ii < m_ResultInfoList.Count; ++ii)
			{
				BattleResultInfo info = m_ResultInfoList[ii];
				// Each entry is keyed by its position, so the third result becomes "player2", and
				// rows keep the order of the list passed to SetResultInfo; the end callback runs
				// synchronously once rows and scroll position are set.
				m_ListView.AddItemData<ListItemData>("player"+ii, info);				
			}

			m_ListView.RepositionItem();

			// スクロール位置を最初に
			m_ListView.ScrollPosition = new Vector2(0.0f, 1.0f);

			if (null != cbEnd)
			{
				cbEnd();
			}
		}

		// リストアイテム初期化時のコールバック.
		private object initializeItemCallback(GameObject target, object[] cbParams)
		{
			// cbParams[0] carries the row's ListItem; anything else ends the setup with nothing
			// attached.
			ListItem listItem = cbParams[0] as ListItem;
			if (listItem == null) { return null; }
			
			Transform detailBtnTr = listItem.transform.Find("All/Button");
			Button detailBtn = null;

			if (detailBtnTr != null)
			{
				detailBtn = detailBtnTr.GetComponent<Button>();
			}

			// Without an All/Button child the row gets neither the click handler nor a
			// BattleResultRankPartsCtrl.
			if (detailBtn == null) { return null; }

			// The ListItem itself is passed as the handler parameter, so OnDetailButtonCallback
			// reads the row's current data at click time.
			UIUtil.AddEventHandler(detailBtn.gameObject, OnDetailButtonCallback, new object[] { listItem });

			// The component added here is the one itemDataChangedCallback later fetches with
			// GetComponent, to pass it each row's data and the end reason.
			BattleResultRankPartsCtrl partsCtrl = listItem.gameObject.AddComponent<BattleResultRankPartsCtrl>();
			partsCtrl.SetUp(listItem);

			return null;
		}
		
		// データが変更した場合のコールバック.
		private object itemDataChangedCallback(GameObject target, object[] cbParams)
		{
			ListItem listItem = cbParams[0] as ListItem;
			ListItemData listData = cbParams[1] as ListItemData;

			if (null == listItem || null == listData) return null;

			// ItemData is the BattleResultInfo added in SetupListView; the stage label is built by
			// concatenation, so a userStage of 3 shows as "STAGE 3".
			BattleResultInfo info = listData.ItemData as BattleResultInfo;
			
			ListViewUtility.LVUtil_setListItemLabel(listItem,"Text_Name", info.chrInfo.userName);
			ListViewUtility.LVUtil_setListItemLabel(listItem,"Text_Stage", "STAGE " + info.chrInfo.userStage);
			ListViewUtility.LVUtil_setListItemLabel(listItem,"Text_MyChip_Num", info.chip.ToString());
			ListViewUtility.LVUtil_setListItemLabel(listItem,"Text_Death_Num", info.death.ToString());
			ListViewUtility.LVUtil_setListItemLabel(listItem,"Text_CData_Num", info.cdata.ToString());
			
			BattleResultRankPartsCtrl partsCtrl = listItem.gameObject.GetComponent<BattleResultRankPartsCtrl>();
			partsCtrl.ChangeData(listData, m_ResultBaseInfo.endReason);

			return null;
		}

		/// <summary>
		/// リザルトリスト表示
		/// </summary>
		public void ShowResultRanking(bool isFirst = false)
		{
			m_ResultRankAnim.SetTrigger("Fade_IN");			
			// With isFirst true, the announce text set in Awake stays; otherwise it is replaced
			// with the second announce message.
			if (!isFirst) { m_AnnounceText.text = Utility.GetText(1600, "BattleResult_Announce2"); }
		}

		/// <summary>
		/// リザルトリスト非表示
		/// </summary>
		public void HideResultRanking()
		{
			m_ResultRankAnim.SetTrigger("Fade_Out");
		}
				
		/// <summary>
		/// 詳細ボタンを押されたら呼ばれる
		/// </summary>
		private object OnDetailButtonCallback(GameObject target, object[] cbParams)
		{
			AppDebug.Debug.Log("OnDetail");
			SoundPlayer.OK();
			// The OK sound plays before the input check, so a press while list input is disabled
			// still sounds but opens nothing.
			if (m_ListView.InputDisabled) { return null; }

			ListItem listItem = cbParams[0] as ListItem;
			if (null == listItem) { return null; }
			// The row's data chain runs ListItem, then ListItemData, then BattleResultInfo; an
			// entry without a result returns before the loading screen starts.
			ListItemData listData = listItem.ItemData as ListItemData;			
			BattleResultInfo info = listData.ItemData as BattleResultInfo;
			if (info == null) { return null; }

			LocalSystem<Scene.NowLoading>.Instance.StartLoadingS();

			UserProfileData profileData = null;
			// The serializer first runs the server fetch and stores its result in profileData,
			// then runs a step that closes the loading screen; the popup opens through the main
			// scene only when a profile came back, so a null result just ends loading.
			CoroutineManager.BeginSerializer()
				.Add(SingletonGO<UserProfileManager>.Instance.GetDataFromServer(info.chrInfo.gameUserId), (obj) =>
				{
					profileData = obj as UserProfileData;
					return null;
				})
				.Add(CoroutineManager.Function(() =>
				{
					LocalSystem<Scene.NowLoading>.Instance.EndLoading();
					if (profileData != null) { m_MainScene.OpenUserProfilePop(profileData); }
					return null;
				}), null).AsStart("OpenButtonClickCallback");
			
			return null;
		}
		
		// ランキングリストアニメーション再生中？
		private bool m_IsListAnmIn = false;		

		// ランキングで使用するリストプレハブ.
		private GameObject m_ListItemPref;

		// ランキングで使用するリストビュー.
		private ListView m_ListView	= null;

		/// <summary>
		/// 対戦結果情報
		/// </summary>
		private List<BattleResultInfo> m_ResultInfoList;
		private ResultBaseInfo m_ResultBaseInfo;

		private UIPartsRoot m_UIPartsRoot;

		private Animator m_ResultRankAnim;
		private Animator m_BattleClearAnim;

		private Animator m_ListAnim;
		private	Text	 m_StageNameText;
		private	Text	 m_AnnounceText;

		private App.Scene.BattleResult m_MainScene;
	}
}
