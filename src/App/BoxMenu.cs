/*
 * Runs the box screen: a menu layer and a tab panel holding a scrolling list of present entries, a
 * count label and a receive-all button. The caller sets the home and main scenes and the item
 * prefab, then calls CreateListView before SetupBoxList or ResetupBoxList. Those slide the tab
 * out, and the SetupListView coroutine blocks input, clears the list, runs API_GetPresentList to
 * refill m_BoxData, adds one row per entry, updates the count and re-enables input before sliding
 * the tab back in. Row callbacks fill title, date and deadline and send a clicked entry to
 * BoxMain.OpenInfo. Receive-all claims every listed index in one API_GetPresent request.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using App.WebAPI;
using Zenlavan;
using App.Scene;
using System.Collections;

namespace App
{
	/// <summary>
	/// ボックスのメニュー
	/// </summary>
	public class BoxMenu : MonoBehaviour
	{
		/// <summary>
		/// Chooses the trigger pair that TabIN and TabOut fire: FADE uses Fade_IN/Fade_Out, UP uses
		/// UP_IN/UP_Out, DOWN uses Down_IN/Down_Out.
		/// </summary>
		public enum TabAnm
		{
			FADE,
			UP,
			DOWN,
		}
		/// <summary>
		/// コンポーネントをひっくり返すためのUIパーツ
		/// </summary>
		private UIPartsRoot m_UIPartsRoot;
		public bool IsInteractable
		{
			get { return m_IsInteractable; }
		}
		/// <summary>
		/// 現在のインタラクト状態
		/// </summary>
		private bool m_IsInteractable;

		/// <summary>
		/// Used by the claim callbacks to reload the list and by row clicks to open the info popup.
		/// </summary>
		private App.Scene.BoxMain m_MainScene;
		public void SetMainScene(App.Scene.BoxMain main)
		{
			m_MainScene = main;
		}
		/// <summary>
		/// ホームシーン
		/// </summary>
		private App.Scene.Home m_HomeScene;
		/// <summary>
		/// SetupListView calls SetInteractable on this scene, so it must be set before any list
		/// setup.
		/// </summary>
		public void SetHomeScene(App.Scene.Home home)
		{
			m_HomeScene = home;
		}

		/// <summary>
		/// リストビューに格納するリストアイテム
		/// </summary>
		private GameObject m_ListItemPref;
		/// <summary>
		/// CreateListView does nothing until this prefab is set.
		/// </summary>
		public void SetListItemPref(GameObject pref)
		{
			m_ListItemPref = pref;
		}

		/// <summary>
		/// Track whether the menu and tab are shown, so that repeated in or out calls do not fire
		/// the same trigger twice; each flips only when its trigger fires.
		/// </summary>
		private bool m_IsMenuIn;
		private bool m_IsTabIn;
		/// <summary>
		/// The menu animator sits on UI_Layout_Box and the tab animator on UI_Layout_Box/Tab_Anim.
		/// </summary>
		private Animator m_MenuAnm;
		private Animator m_TabAnm;

		private ListView m_ListView;

		private Text m_ListNumText;

		// Use this for initialization
		void Awake() {
			//パーツ系初期化
			m_UIPartsRoot = this.gameObject.AddComponent<UIPartsRoot>();
			// Fields are assigned only when a lookup succeeds, otherwise they stay null.
			Animator anm = null;

			// Fade Animator
			anm = m_UIPartsRoot.FindComponent<Animator>("UI_Layout_Box");
			if (null != anm) {
				m_MenuAnm = anm;
			}
			
			anm = m_UIPartsRoot.FindComponent<Animator>("UI_Layout_Box/Tab_Anim");
			if (null != anm) {
				m_TabAnm = anm;
			}

			Text win = null;
			win = m_UIPartsRoot.FindComponent<Text>("UI_Layout_Box/Tab_Anim/Text_Num");
			if (null != win) {
				m_ListNumText = win;
			}

			// ReceiveAll Button
			GameObject btn = m_UIPartsRoot.FindChildGameObject("UI_Layout_Box/Tab_Anim/Button_ReceiveAll");
			if (null != btn) {
				UIUtil.AddEventHandler(btn, OnReceiveAllButton);
			}
		}

		/// <summary>
		/// Covers both Buttons and Toggles under the parts root; does nothing before Awake.
		/// </summary>
		public void SetInteractable(bool b)
		{
			if (null == m_UIPartsRoot) {
				return;
			}
			m_IsInteractable = b;
			//全てのボタンに対して行う
			m_UIPartsRoot.ApplyComponentAction<Button>((x) =>
				{
					(x as Button).interactable = b;
				});
			m_UIPartsRoot.ApplyComponentAction<Toggle>((x) =>
				{
					(x as Toggle).interactable = b;
				});
		}

		public void MenuIN()
		{
			// Input is re-enabled even when the menu is already in; only the fade trigger is
			// skipped.
			SetInteractable(true);

			if (m_IsMenuIn) {
				return;
			}

			// Effect
			m_MenuAnm.ResetTrigger("Fade_IN");
			m_MenuAnm.SetTrigger("Fade_IN");
			m_IsMenuIn = true;
		}

		public void MenuOut()
		{
			// Input is disabled even when the menu is already out.
			SetInteractable(false);
			if (!m_IsMenuIn){
				return;
			}
			m_MenuAnm.ResetTrigger("Fade_Out");
			m_MenuAnm.SetTrigger("Fade_Out");
			m_IsMenuIn = false;
		}
	
		public void TabIN(TabAnm anm)
		{
			// Without a tab animator it returns before changing input.
			if (null == m_TabAnm) {
				return;
			}
			SetInteractable(true);

			if (m_IsTabIn) {
				return;
			}
			// All three IN triggers are cleared, so only the one chosen below stays pending.
			m_TabAnm.ResetTrigger("Fade_IN");
			m_TabAnm.ResetTrigger("UP_IN");
			m_TabAnm.ResetTrigger("Down_IN");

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
			}

			m_IsTabIn = true;
		}
		public void TabOut(TabAnm anm)
		{
			if (null == m_TabAnm) {
				return;
			}
			// TabOut also disables input, and it stays off until SetupListView or TabIN enables it
			// again.
			SetInteractable(false);

			if (!m_IsTabIn) {
				return;
			}

			m_TabAnm.ResetTrigger("Fade_Out");
			m_TabAnm.ResetTrigger("UP_Out");
			m_TabAnm.ResetTrigger("Down_Out");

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
			}


			m_IsTabIn = false;
		}
		/// <summary>
		/// リストビュー作成
		/// </summary>
		public void CreateListView()
		{
			// The list view is built once; later calls return at once.
			if (null != m_ListView) {
				return;
			}
			if (null == m_ListItemPref) {
				return;
			}
			GameObject listObj = m_UIPartsRoot.FindChildGameObject("UI_Layout_Box/Tab_Anim/ScrollView_All/ScrollView");
			if (null == listObj) {
				return;
			}

			RectTransform listRT = listObj.transform as RectTransform;
			// The initialize callback binds each row object once; the data-changed callback
			// refills a row whenever its data is assigned.
			m_ListView = LVUtil.InitListView<ListView>(ListView.Direction.Vertical, listRT, "BoxListView", m_ListItemPref);
			m_ListView.SetInitializeItemCallback(initializeItemCallback);
			m_ListView.SetItemDataChangedCallback(itemDataChangedCallback);
		}
		/// <summary>
		/// リストビュー用の情報準備
		/// </summary>
		private List<App.WebAPI.API_GetPresentList.ResultData> m_BoxData = new List<App.WebAPI.API_GetPresentList.ResultData>();
		/// <summary>
		/// Fills m_BoxData, which holds the entries of the last list response, and slides the tab
		/// out UP first, then back in DOWN once the reload ends; ResetupBoxList does exactly the
		/// same.
		/// </summary>
		public void SetupBoxList()
		{
			TabOut(TabAnm.UP);
			System.Action cb = () =>
			{
				TabIN(TabAnm.DOWN);
			};
			StartCoroutine(SetupListView(cb));
		}
		public void ResetupBoxList()
		{
			TabOut(TabAnm.UP);
			System.Action cb = () =>
			{
				TabIN(TabAnm.DOWN);
			};
			StartCoroutine(SetupListView(cb));
		}
		/// <summary>
		/// Requires CreateListView first; without a list view it ends at once and cbEnd is not
		/// called.
		/// </summary>
		private IEnumerator SetupListView(System.Action cbEnd)
		{
			if (null == m_ListView) {
				yield break;
			}

			LocalSystem<NowLoading>.Instance.StartLoadingS();
			m_HomeScene.SetInteractable(false);
			SetInteractable(false);
			//いったん削除
			m_ListView.RemoveItemDataAll();
			m_ListView.RemoveItemAll();
			//アイテム取得
			API_GetPresentList api
				= new API_GetPresentList(
					ApiPresentListCBComplete,
					ApiPresentListCBError);
			// The API coroutine is stepped by hand, one frame per step, so its callbacks have
			// filled m_BoxData before the loop below reads it.
			var enumerator = api.CallCoroutine(false);
			while (enumerator.MoveNext()) {
				yield return null;
			}

			for (int i = 0; i < m_BoxData.Count; i++) {
				App.WebAPI.API_GetPresentList.ResultData data = m_BoxData[i];
				// Each row key joins "item" and the index, e.g. index 42 gives "item42".
				m_ListView.AddItemData<ListItemData>("item" + data.index, data);
			}
			m_ListNumText.text = m_BoxData.Count.ToString();

			m_ListView.RepositionItem();
			m_ListView.ScrollPosition = new Vector2(0.0f, 1.0f);

			// Input and overlay are restored before cbEnd, so the tab's TabIN sees input enabled.
			SetInteractable(true);
			m_HomeScene.SetInteractable(true);
			LocalSystem<NowLoading>.Instance.EndLoading();
			if (null != cbEnd) {
				cbEnd();
			}
		}
		private void ApiPresentListCBComplete(string result_info, int result_code, API_GetPresentList.ResultList result)
		{
			// Clearing first means every response replaces the list rather than appending.
			m_BoxData.Clear();
			// A null data list leaves m_BoxData empty, so the count shows 0.
			if (null == result.dataList) {
				AppDebug.Debug.LogWarning("PresentList is Empty");
				return;
			}
			for (int i = 0; i < result.dataList.Length; i++) {
				API_GetPresentList.ResultData data = result.dataList[i];
				m_BoxData.Add(data);
			}
		}
		private EnhancedEnumerator ApiPresentListCBError(string result_info, int result_code)
		{
			// An error empties the data too; returning null shows no dialog.
			m_BoxData.Clear();
			return null;
		}

		private System.Object OnReceiveAllButton(GameObject target, object[] param)
		{
			SoundPlayer.OK();
			// With no entries no request is sent, though the OK sound still plays.
			if (m_BoxData.Count == 0) {
				return null;
			}
			List<int> list = new List<int>();
			// Every loaded index is collected, e.g. entries with indices 3, 7 and 9 send [3, 7,
			// 9].
			for (int i = 0; i < m_BoxData.Count; i++) {
				list.Add(m_BoxData[i].index);
			}
			LocalSystem<NowLoading>.Instance.StartLoadingS();
			API_GetPresent api
				= new API_GetPresent(
					list.ToArray(),
					ApiGetPresentCBComplete,
					ApiGetPresentCBError
					);
			api.Call(false);
			return null;
		}
		private void ApiGetPresentCBComplete(string result_info, int result_code, API_GetPresent.ResultList result)
		{
			LocalSystem<NowLoading>.Instance.EndLoading();
			m_MainScene.ResetBoxList();
			// User is flagged unconditionally; each present type then makes one more
			// SetNeedUpdateF call with its own bits.
			SingletonGO<UserDataManager>.Instance.SetNeedUpdateF(UserDataManager.NeedsBit.User);
			if (null != result) {
				var type_list = result.presentTypeList;
				if (null != type_list) {
					for (int i = 0; i < type_list.Length; i++) {
						switch (type_list[i]) {
						case "user":
							SingletonGO<UserDataManager>.Instance.SetNeedUpdateF(UserDataManager.NeedsBit.User);
							break;
						case "inventory":
							SingletonGO<UserDataManager>.Instance.SetNeedUpdateF(UserDataManager.NeedsBit.Id);
							break;
						case "costume":
							SingletonGO<UserDataManager>.Instance.SetNeedUpdateF(UserDataManager.NeedsBit.Costume | UserDataManager.NeedsBit.Item);
							break;
						case "case":
							SingletonGO<UserDataManager>.Instance.SetNeedUpdateF(UserDataManager.NeedsBit.Case);
							break;
						case "item":
							SingletonGO<UserDataManager>.Instance.SetNeedUpdateF(UserDataManager.NeedsBit.Mtrl | UserDataManager.NeedsBit.Gem);
							break;
						default:
							// Unknown types are logged and the remaining entries are still
							// handled.
							AppDebug.Debug.LogError("Unknown Present Type : {0}", type_list[i]);
							break;
						}
					}
				}
			}
		}
		private EnhancedEnumerator ApiGetPresentCBError(string result_info, int result_code)
		{
			LocalSystem<NowLoading>.Instance.EndLoading();
			m_MainScene.ResetBoxList();
			// The listed codes get a one-button dialog with one of two text ids; other codes
			// return null with no dialog.
			switch (result_code) {
			case 141000:
			case 141001:
			case 141002:
			case 141003:
			case 141007:
			case 142000:
			case 142001:
			case 142002:
				return CmnDialogUtil.CreateOneButtonWithTextIdCoroutine(1700, "GetErr_00", 0, "Close",
					(DialogBase dlg, DialogBase.CallbackType cbType, object[] cbprm)
					=>
					{
						SoundPlayer.OK();
						return null;
					});
			case 141004:
			case 141005:
			case 141006:
				return CmnDialogUtil.CreateOneButtonWithTextIdCoroutine(1700, "GetErr_01", 0, "Close",
					(DialogBase dlg, DialogBase.CallbackType cbType, object[] cbprm)
					=>
					{
						SoundPlayer.OK();
						return null;
					});
			default:
				break;
			}
			return null;
		}

		private System.Object initializeItemCallback(GameObject target, object[] cbParams)
		{
			// cbParams[0] holds the row item; rows without an "All/Button" child get no handler.
			ListItem item = cbParams[0] as ListItem;
			if (null == item) {
				return null;
			}
			Transform btnTrans = item.transform.Find("All/Button");
			Button btn = null;
			if (null != btnTrans) {
				btn = btnTrans.GetComponent<Button>();
			}
			if (null == btn) {
				return null;
			}

			// The item itself is passed, not its data, so the click handler reads whatever entry
			// is bound to the row at click time.
			UIUtil.AddEventHandler(btn.gameObject, OpenButtonClickCallback, new object[]{ item });
			return null;
		}

		private System.Object itemDataChangedCallback(GameObject target, object[] cbParams)
		{
			// cbParams[0] is the row and cbParams[1] its data, whose ItemData holds the present
			// entry.
			ListItem item = cbParams[0] as ListItem;
			ListItemData data = cbParams[1] as ListItemData;
			if (null == item || null == data) {
				return null;
			}
			App.WebAPI.API_GetPresentList.ResultData rdata = data.ItemData as App.WebAPI.API_GetPresentList.ResultData;
			ListViewUtility.LVUtil_setListItemLabel(item, "Text_Title", rdata.title);
			ListViewUtility.LVUtil_setListItemLabel(item, "Text_Day", rdata.viewDate);
			Transform backTran = item.transform.Find("All/BG_Deadline");
			Transform textTran = item.transform.Find("All/Text_Deadline");

			var time = rdata.DReceiveLimitDate;
			// Remaining time is the receive limit minus the adjusted current UTC time.
			var span = time - Zenlavan.WebAPI.DateTimePHP.AdjustUtcNow;
			// Zero or negative time hides the deadline background and text.
			if (System.TimeSpan.Compare(span, System.TimeSpan.Zero) <= 0) {
				backTran.gameObject.SetActive(false);
				textTran.gameObject.SetActive(false);
			} else {
				backTran.gameObject.SetActive(true);
				textTran.gameObject.SetActive(true);

				// Days round down with a floor of one, e.g. 5 hours left shows 1 and 3 days 2
				// hours shows 3.
				int date = Mathf.Max(span.Days, 1);
				ListViewUtility.LVUtil_setListItemLabel(item, "Text_Deadline", string.Format(Utility.GetText((int)Utility.TextType.COMMON, "Box_DeadLine"), date.ToString()));
			}


			return null;
		}

		private System.Object OpenButtonClickCallback(GameObject taget, object[] cbParams)
		{
			SoundPlayer.OK();
			// Clicks are ignored while the list view has input disabled; the sound still plays.
			if (m_ListView.InputDisabled) {
				return null;
			}
			ListItem item = cbParams[0] as ListItem;
			if (null == item) {
				return null;
			}
			
			Zenlavan.ListItemData listItemData = item.ItemData as ListItemData;
			App.WebAPI.API_GetPresentList.ResultData menuData = listItemData.ItemData as App.WebAPI.API_GetPresentList.ResultData;

			if (null == menuData) {
				return null;
			}
			// The main scene opens the info popup with this entry.
			m_MainScene.OpenInfo(menuData);
			
			return null;
		}
	}
}
