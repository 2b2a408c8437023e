/*
 * Shows one present entry from the list API (title, comment and an optional link) in a popup and
 * lets the player claim it or open its link. MenuIN activates the object and fills the texts from
 * the entry, which stays in m_Data until MenuOut clears it. The claim button sends API_GetPresent
 * for the entry's index, shows the loading overlay and closes the popup without waiting. Both API
 * callbacks end the overlay and call BoxMain.ResetBoxList, so SetMainScene must be called before
 * any claim completes. The completion callback also flags user data for refresh by present type,
 * and the error callback may return a dialog coroutine.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using App.WebAPI;
using Zenlavan;
using App.Scene;
using AppDebug;


namespace App
{
	/// <summary>
	/// ボックスのメニュー
	/// </summary>
	public class BoxInfoPop : MonoBehaviour
	{
		/// <summary>
		/// Prefix for every window child lookup below; full paths are built by concatenation, e.g.
		/// Path + "Button_N".
		/// </summary>
		const string Path = "UI_Layout_POP_Box/Window/";

		/// <summary>
		/// コンポーネントをひっくり返すためのUIパーツ
		/// </summary>
		private UIPartsRoot m_UIPartsRoot;
		/// <summary>
		/// Reports the last value passed to SetInteractable; it is not read back from the buttons.
		/// </summary>
		public bool IsInteractable
		{
			get { return m_IsInteractable; }
		}
		/// <summary>
		/// 現在のインタラクト状態
		/// </summary>
		private bool m_IsInteractable;

		/// <summary>
		/// ホームシーン
		/// </summary>
		public void SetHomeScene(App.Scene.Home home)
		{
		}

		/// <summary>
		/// Read by both claim callbacks to reload the box list after a response.
		/// </summary>
		private App.Scene.BoxMain m_MainScene;
		public void SetMainScene(App.Scene.BoxMain main)
		{
			m_MainScene = main;
		}
		/// <summary>
		/// Driven by the "IN" and "Out" triggers; when it is not found, MenuIN only activates the
		/// object and MenuOut returns at once.
		/// </summary>
		private Animator m_InOutAnimator;
		// Use this for initialization
		void Awake() {
			//パーツ系初期化
			m_UIPartsRoot = this.gameObject.AddComponent<UIPartsRoot>();

			// In/Out Animator
			m_InOutAnimator = m_UIPartsRoot.FindComponent<Animator>("UI_Layout_POP_Box");

			// Each handler is attached only if its object exists at that path; missing objects are
			// skipped without error.
			GameObject win = null;
			// Close Button
			win = m_UIPartsRoot.FindChildGameObject(Path + "Button_N");
			if (null != win) {
				UIUtil.AddEventHandler(win, OnCloseButton);
			}

			//受け取るボタン
			win = m_UIPartsRoot.FindChildGameObject(Path + "Button_Y");
			if (null != win) {
				//イベント登録
				UIUtil.AddEventHandler(win, OnRecieveButton);
			}

			//リンク表示
			win = m_UIPartsRoot.FindChildGameObject(Path + "ScrollView_All/ScrollView/Viewport/Content/Item_Bottom/All/Button_INF");
			if (null != win) {
				//イベント登録
				UIUtil.AddEventHandler(win, OnGotoWeb);
			}

			// The popup starts hidden; MenuIN is what shows it.
			gameObject.SetActive(false);
		}

		private System.Object OnGotoWeb(GameObject target, object[] cbParams)
		{
			SoundPlayer.OK();
			// Whitespace around the url is trimmed before opening it; SetupInfo shows this button
			// only when the url is non-empty.
			Application.OpenURL(m_Data.url.Trim());
			return null;
		}
		/// <summary>
		/// 閉じるボタンが押された時
		/// </summary>
		/// <param name="target"></param>
		/// <param name="param"></param>
		/// <returns></returns>
		private System.Object OnCloseButton(GameObject target, object[] param)
		{
			MenuOut(null, null);
			SoundPlayer.CANCEL();
			return null;
		}

		/// <summary>
		/// プレゼント受け取るボタンが押された時
		/// </summary>
		/// <param name="target"></param>
		/// <param name="param"></param>
		/// <returns></returns>
		private System.Object OnRecieveButton(GameObject target, object[] param)
		{
			SoundPlayer.OK();
			// Guards against a press after MenuOut has cleared m_Data.
			if (null == m_Data) {
				AppDebug.Debug.LogError("m_Data is null");
				return null;
			}
			// Either ApiRecieveCBComplete or ApiRecieveCBError ends this overlay.
			LocalSystem<NowLoading>.Instance.StartLoadingS();
			API_GetPresent api
				= new API_GetPresent(
					m_Data.index,
					ApiRecieveCBComplete,
					ApiRecieveCBError);
			api.Call(false);
			// The index is already passed into the request, so closing here (which clears m_Data)
			// does not affect the claim.
			MenuOut(null, null);
			return null;
		}
		private void ApiRecieveCBComplete(string result_info, int result_code, API_GetPresent.ResultList result)
		{
			LocalSystem<NowLoading>.Instance.EndLoading();
			m_MainScene.ResetBoxList();
			// User is flagged even when the result or its type list is null; each listed type then
			// makes one more SetNeedUpdateF call, e.g. ["costume", "item"] adds Costume|Item and
			// then Mtrl|Gem.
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
							// An unknown type is only logged; the loop goes on with the remaining
							// entries.
							AppDebug.Debug.LogError("Unknown Present Type : {0}", type_list[i]);
							break;
						}
					}
				}
			}
		}
		/// <summary>
		/// For the listed result codes this returns a one-button dialog coroutine with the matching
		/// text id; any other code returns null and no dialog is shown.
		/// </summary>
		private EnhancedEnumerator ApiRecieveCBError(string result_info, int result_code)
		{
			LocalSystem<NowLoading>.Instance.EndLoading();
			m_MainScene.ResetBoxList();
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
		public void MenuIN(App.WebAPI.API_GetPresentList.ResultData data)
		{
			// The object is activated before SetupInfo, because SetupInfo calls MenuOut on null
			// data, which starts a coroutine.
			gameObject.SetActive(true);
			SetupInfo(data);

			if (null == m_InOutAnimator) {
				return;
			}
			// Clears a pending "IN" before setting it, so only one remains queued.
			m_InOutAnimator.ResetTrigger("IN");
			m_InOutAnimator.SetTrigger("IN");
		}
		public void MenuOut(GameObject target, object menuParam)
		{
			if (null == m_InOutAnimator) {
				return;
			}
			m_InOutAnimator.ResetTrigger("Out");
			m_InOutAnimator.SetTrigger("Out");
			// Clearing the entry makes a later claim press log an error instead of resending the
			// old index.
			m_Data = null;
			StartCoroutine(CloseCoroutine());
		}
		/// <summary>
		/// Checks the state of layer 0 once; if "Out" is current it waits one frame, then runs
		/// cbEnd and hides the object.
		/// </summary>
		private IEnumerator CloseCoroutine(System.Action cbEnd = null)
		{
			for (; ; ) {
				var info = m_InOutAnimator.GetCurrentAnimatorStateInfo(0);
				if (info.IsName("Out")) {
					yield return null;
				}
				break;
			}
			if (null != cbEnd) {
				cbEnd();
			}
			gameObject.SetActive(false);
			yield break;
		}
		public void SetInteractable(bool b)
		{
			// Before Awake has run there is no parts root, so the call changes nothing, not even
			// IsInteractable.
			if (null == m_UIPartsRoot) {
				return;
			}
			m_IsInteractable = b;
			//全てのボタンに対して行う
			m_UIPartsRoot.ApplyComponentAction<Button>((x) =>
				{
					(x as Button).interactable = b;
				});
		}
		/// <summary>
		/// 受け取った情報を更新。
		/// </summary>
		private void SetupInfo(App.WebAPI.API_GetPresentList.ResultData data)
		{
			// A null entry closes the popup instead of showing stale texts.
			if (null == data) {
				MenuOut(null, null);
				return;
			}
			m_Data = data;
			Text win = m_UIPartsRoot.FindComponent<Text>(Path + "Text_Title");
			if (null != win) {
				win.text = m_Data.title;
			}

			win = m_UIPartsRoot.FindComponent<Text>(Path + "ScrollView_All/ScrollView/Viewport/Content/Item_Text/Text_INF");
			if (null != win) {
				win.text = m_Data.comment;
			}
			GameObject btn = m_UIPartsRoot.FindChildGameObject(Path + "ScrollView_All/ScrollView/Viewport/Content/Item_Bottom/All/Button_INF");
			if (null != btn) {
				// Shows the link button only when the entry has a url, which keeps OnGotoWeb from
				// opening an empty address.
				if (string.IsNullOrEmpty(m_Data.url)) {
					btn.SetActive(false);
				} else {
					btn.SetActive(true);
				}
			}
		}

		/// <summary>
		/// Entry currently on screen; set in SetupInfo, cleared in MenuOut and read by both
		/// buttons.
		/// </summary>
		private App.WebAPI.API_GetPresentList.ResultData m_Data;
	}
}
