/*
 * Runs a modal age check. MenuIN locks the home and shop scenes, clears earlier answers and plays
 * the open animation. The buttons then move a second animator between the "Auth", "Confirm" and
 * "Consent" panels. Yes on the Confirm panel or on the Consent panel sets IsPaymentOK, while the
 * close button and the Consent panel's no leave it false. Every closing path goes through MenuOut,
 * which plays the out animation and runs Suppress, and only afterwards unlocks both scenes and
 * hides the object. Suppress sends API_SetAdultStatus only if the "Toggle_Display" check was on at
 * the Confirm yes, and IsAdultSaved turns true when that call completes.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenlavan;
using App.WebAPI;

namespace App
{
	//============================================================================
	/// <summary>
	/// 年齢確認ダイアログ
	/// </summary>
	/// <remarks>
	/// 年齢、法定代理人確認
	/// </remarks>
	//============================================================================
	public class AgeVerifyPop : MonoBehaviour
	{
		/// <summary>
		/// Shared prefix of the panel hierarchy: the Animator on this node switches the
		/// Auth/Confirm/Consent panels, and every panel button and the toggle are looked up beneath
		/// it.
		/// </summary>
		private const string		Path						= "UI_Layout_POP_AgeAuth/Window/Point/Set/";
		
		private UIPartsRoot			m_UIPartsRoot				= null;						// Viewの制御コンポーネント
		/// <summary>
		/// MenuIN and the last step of MenuOut use both scene references with no null check, so
		/// SetMainScene and SetHomeScene must both be called before the pop-up is opened.
		/// </summary>
		private App.Scene.ShopMain	m_MainScene					= null;						// ShopMainシーン
		private App.Scene.Home		m_HomeScene					= null;						//  ホームシーン
		private Animator			m_InOutAnimator				= null;						// 全体表示

		private Animator			m_DispAnimator				= null;						// 表示表示
		private Toggle				m_SuppressTgl				= null;						// 表示抑止チェック

		private bool				m_IsInteractable			= false;					// 操作可能
		
		/// <summary>
		/// Only the Confirm panel's yes sets this, and only with the toggle on. MenuIN resets it.
		/// It decides whether Suppress makes the server call.
		/// </summary>
		private bool				m_IsSuppressed				= false;					// 本日は表示しない
		private bool				m_IsPaymentOK				= false;					// 利用しますか？（保護者同意）

		// ShopMainシーン初期化処理
		public void SetMainScene(App.Scene.ShopMain main)
		{
			m_MainScene = main;
		}

		// ホームシーン初期化処理
		public void SetHomeScene(App.Scene.Home home)
		{
			m_HomeScene = home;
		}

		public bool IsInteractable {
			get {
				return m_IsInteractable;
			}
		}

		// 本日は表示しないか？
		public bool IsSuppressed {
			get {
				return m_IsSuppressed;
			}
		}

		// The server keeps the player as adult: SetAdultStatus succeeded while this pop-up was open (it lasts the shop's visit).
		public bool IsAdultSaved { get; private set; }

		// 課金ＯＫか？
		public bool IsPaymentOK {
			get {
				return m_IsPaymentOK;
			}
		}


		void Awake()
		{
			// Every other lookup in Awake goes through this component, so it has to be added
			// first.
			m_UIPartsRoot = gameObject.AddComponent<UIPartsRoot>();
			m_InOutAnimator = m_UIPartsRoot.FindComponent<Animator>("UI_Layout_POP_AgeAuth");
			m_DispAnimator = m_UIPartsRoot.FindComponent<Animator>(Path);
			// Button_N
			GameObject go = m_UIPartsRoot.FindChildGameObject("UI_Layout_POP_AgeAuth/Window/Button_N");
			// A handler is bound only if its child exists; a missing button is skipped without
			// error.
			if (null != go) {
				UIUtil.AddEventHandler(go, OnCloseButton, null, null);
			}
			// Button
			go = m_UIPartsRoot.FindChildGameObject(Path + "Window_Base/Button_Over");
			if (null != go) {
				UIUtil.AddEventHandler(go, OnOver20, null, null);
			}
			// Button
			go = m_UIPartsRoot.FindChildGameObject(Path + "Window_Base/Button_Under");
			if (null != go) {
				UIUtil.AddEventHandler(go, OnUnder20, null, null);
			}
			// Button_N
			go = m_UIPartsRoot.FindChildGameObject(Path + "Window_Confirm/Button_N_Child");
			if (null != go) {
				UIUtil.AddEventHandler(go, OnAgeConfirmNo, null, null);
			}
			// Button_Y
			go = m_UIPartsRoot.FindChildGameObject(Path + "Window_Confirm/Button_Y_Child");
			if (null != go) {
				UIUtil.AddEventHandler(go, OnAgeConfirmYes, null, null);
			}

			// Button_N
			go = m_UIPartsRoot.FindChildGameObject(Path + "Window_Consent/Button_N_Child");
			if (null != go) {
				UIUtil.AddEventHandler(go, OnParentNo, null, null);
			}
			// Button_Y
			go = m_UIPartsRoot.FindChildGameObject(Path + "Window_Consent/Button_Y_Child");
			if (null != go) {
				UIUtil.AddEventHandler(go, OnParentYes, null, null);
			}

			m_SuppressTgl = m_UIPartsRoot.FindComponent<Toggle>(Path + "Window_Base/Toggle_Display");

			// The pop-up starts hidden, and only MenuIN activates it.
			gameObject.SetActive(false);
		}

		// [×]ボタン押したとき
		private object OnCloseButton(GameObject target, object[] param)
		{
			SoundPlayer.CANCEL();

			MenuOut();

			return null;
		}

		// 20歳以上
		private object OnOver20(GameObject target, object[] param)
		{
			SoundPlayer.OK();

			m_DispAnimator.SetTrigger("Confirm");
			return null;
		}

		// 20歳未満
		private object OnUnder20(GameObject target, object[] param)
		{
			SoundPlayer.OK();

			m_DispAnimator.SetTrigger("Consent");
			return null;
		}

		// NOボタン押したとき
		private object OnAgeConfirmNo(GameObject target, object[] param)
		{
			SoundPlayer.CANCEL();

			// Goes back to the first panel instead of closing, so the player can pick the other
			// age answer.
			m_DispAnimator.SetTrigger("Auth");
			return null;
		}

		// YESボタン押したとき
		private object OnAgeConfirmYes(GameObject target, object[] param)
		{
			SoundPlayer.OK();

			if (null != m_SuppressTgl && m_SuppressTgl.isOn) {
				m_IsSuppressed = true;
			}

			m_IsPaymentOK = true;

			MenuOut();

			return null;
		}

		// NOボタン押したとき
		private object OnParentNo(GameObject target, object[] param)
		{
			// IsPaymentOK stays false here, because MenuIN cleared it and nothing on this path
			// sets it.
			SoundPlayer.OK();

			MenuOut();
			return null;
		}

		// YESボタン押したとき
		private object OnParentYes(GameObject target, object[] param)
		{
			SoundPlayer.OK();

			m_IsPaymentOK = true;

			MenuOut();
			return null;
		}

		// メニューイン
		public void MenuIN()
		{
			m_HomeScene.SetInteractable(false);
			m_MainScene.SetInteractable(false);

			SetInteractable(true);
			// Resetting the toggle and both flags means no answer carries over from a previous
			// opening.
			m_SuppressTgl.isOn = false;

			m_IsSuppressed = false;
			m_IsPaymentOK = false;

			gameObject.SetActive(true);

			// Without the in/out animator the object is still shown, but neither the open trigger
			// nor the "Auth" reset on the panel animator runs.
			if (null == m_InOutAnimator) {
				return;
			}

			// Resetting before setting drops a trigger still pending from an earlier call, so only
			// one "IN" is queued.
			m_InOutAnimator.ResetTrigger("IN");
			m_InOutAnimator.SetTrigger("IN");

			m_DispAnimator.SetTrigger("Auth");
		}

		// メニューアウト
		public void MenuOut()
		{
			m_InOutAnimator.ResetTrigger("Out");
			m_InOutAnimator.SetTrigger("Out");
			SetInteractable(false);

			// The two steps run in order. The scenes are unlocked and the object deactivated only
			// after Suppress has finished, including any server call it makes.
			CoroutineExtensions.AsStart(CoroutineManager.BeginSerializer()
										.Add(CoroutineManager.Coroutine( () =>
						{
							return Suppress();
						}, null))
										.Add(CoroutineManager.Function(() =>
						{
							m_HomeScene.SetInteractable(true);
							m_MainScene.SetInteractable(true);

							gameObject.SetActive(false);
							return null;
						})), "MenuOut");
		}

		// メニュー表示中？
		public bool IsMenuIn()
		{
			return gameObject.activeSelf;
		}

		// ボタンの操作受付状態の設定
		public void SetInteractable(bool b)
		{
			// Before Awake has run there is no parts root, and the call returns without updating
			// m_IsInteractable either.
			if (null == m_UIPartsRoot) return;

			m_IsInteractable = b;
			m_UIPartsRoot.ApplyComponentAction<Button>((comp) => 
				{
					(comp as Button).interactable = b;
				}, false, true);
		}

		// 表示抑止
		private System.Collections.IEnumerator Suppress()
		{
			if (!m_IsSuppressed) {
				AppDebug.Debug.Log("Suppress Non");
				yield break;
			}

			API_SetAdultStatus api			= new API_SetAdultStatus(
										ApiSetAdultStatusCBComplete,
										ApiSetAdultStatusCBError);
			// Each step of the request is passed on with its Current value, so this coroutine
			// lasts as long as the request does.
			EnhancedEnumerator	enumerator	= api.CallCoroutine(false);
			while(enumerator.MoveNext()){
				yield return enumerator.Current;
			}
		}

		private void ApiSetAdultStatusCBComplete(string result_info, int result_code, API_SetAdultStatus.ResultList result)
		{
			AppDebug.Debug.Log("Suppress Complete");
			IsAdultSaved = true;
		}

		private EnhancedEnumerator ApiSetAdultStatusCBError(string result_info, int result_code)
		{
			// Code 320000 gets a no-op enumerator; every other code returns null.
			switch(result_code)
			{
			// エラーコードと対応したエラーメッセージを設定
			case 320000:
				return EnhancedEnumerator.NOP();

			}

			return null;
		}
	}
}
