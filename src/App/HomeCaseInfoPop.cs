/*
 * Shows a case's details in a popup window and handles its three buttons. MenuIN stores the case
 * controller, locks the home scene and plays the "IN" trigger, and Update then rebuilds the texts
 * and buttons every frame through UpdateCaseInfo. The start button runs the release API under a
 * loading screen. The force-open button first checks the player's gems. MenuOut clears the
 * controller and stops the refresh, then waits until the animator leaves its "Out" state before it
 * unlocks the home scene and hides the popup.
 */
using Zenlavan;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using App.WebAPI;

using DateTime = System.DateTime;

namespace App
{
	public class HomeCaseInfoPop : MonoBehaviour
	{
		private const string Path = "UI_Layout_POP_Case/Window/";
		/// <summary>
		/// UnitH and UnitF are rich-text markup handed to Utility.GetTimeStr with both the
		/// remaining time and the full open time.
		/// </summary>
		private const string UnitH = "<color=#CCFFDF><size=30>";
		private const string UnitF = " </size></color>";

		private UIPartsRoot  m_UIPartsRoot = null;

		private App.Scene.Home m_HomeScene;
		private Animator m_InOutAnimator = null;
		private bool m_IsInteractable = false;

		/// <summary>
		/// Set by SetupCaseInfo and cleared by MenuOut; UpdateCaseInfo, the force-open check and
		/// ReleaseCase all read it.
		/// </summary>
		private HomeCaseCtrl m_CaseCtrl;

		private GameObject m_OpenStartBtnGo = null;
		private GameObject m_ForceOpenBtnGo = null;

		/// <summary>
		/// True only from a MenuIN that found the in/out animator until the next MenuOut; Update
		/// refreshes the window only while it is set.
		/// </summary>
		private bool m_IsMenuIn = false;

		private Animator m_DispAnimator = null;

		/// <summary>
		/// ホームシーンの設定
		/// </summary>
		public void SetHomeScene(App.Scene.Home home)
		{
			m_HomeScene = home;
		}

		/// <summary>
		/// インタラクティブかどうか
		/// </summary>
		public bool IsInteractable { get { return m_IsInteractable; } }

		/// <summary>
		/// 初期化
		/// </summary>
		void Awake()
		{
			m_UIPartsRoot = gameObject.AddComponent<UIPartsRoot>();

			m_InOutAnimator = m_UIPartsRoot.FindComponent<Animator>("UI_Layout_POP_Case");

			// The window animator gets the use5Star bool in UpdateCaseInfo.
			Animator animator = m_UIPartsRoot.FindComponent<Animator>("UI_Layout_POP_Case/Window");
			if (null != animator){
				m_DispAnimator = animator;
			}


			GameObject go = m_UIPartsRoot.FindChildGameObject(Path + "Button_N");
			if (null != go) {
				UIUtil.AddEventHandler(go, OnCloseButton);
			}

			go = m_UIPartsRoot.FindChildGameObject(Path + "Button_Y");
			if(null != go)
			{
				m_OpenStartBtnGo = go;
				UIUtil.AddEventHandler(go, OnOpenStartButton);
			}

			go = m_UIPartsRoot.FindChildGameObject(Path + "Button_Release");
			if(null != go)
			{
				m_ForceOpenBtnGo = go;
				UIUtil.AddEventHandler(go, OnForceOpenButton);
			}
			
			// The popup stays hidden until MenuIN activates it.
			gameObject.SetActive(false);
		}

		/// <summary>
		/// アップデート
		/// </summary>
		void Update()
		{
			// Refreshing every frame keeps the remaining-time countdown and the button choice
			// current while the popup is open.
			if (m_IsMenuIn)
				UpdateCaseInfo();
		}
		
		/// <summary>
		/// 閉じるボタンイベント
		/// </summary>
		private object OnCloseButton(GameObject target, object[] param) 
		{
			SoundPlayer.CANCEL();
			MenuOut(null, null);
			
			
			return null;	
		}

		private object OnOpenStartButton(GameObject target, object[] param) 
		{
			SoundPlayer.OK();
			
			// The loading screen is ended in the second step, which runs only after ReleaseCase
			// ends, so the screen covers the whole API call before the popup closes.
			Scene.NowLoading.Instance.StartLoadingS();

			var serializer = CoroutineManager.BeginSerializer()
				.Add(ReleaseCase())		// リリース
				.Add(CoroutineManager.Function(()=>{		// 解放
					Scene.NowLoading.Instance.EndLoading();
					this.MenuOut(null, null);
					return null;
				}));
			serializer.AsStart("ReleaseCase");
			return null;	
		}

		private object OnForceOpenButton(GameObject target, object[] param) 
		{
			SoundPlayer.OK();

			// The player's gem count is compared with the controller's unlock price; if the player
			// data is null, the check is skipped and the case is force-opened.
			UDPlayerData playerData = SingletonGO<UserDataManager>.Instance.GetData<UDPlayerData>();
			// ゲーム内通貨 所持数取得
			if (playerData != null && playerData.PlayerData.totalPaidPoint < m_CaseCtrl.GetUnlockGemNum())
			{
				// 所持しているクリスタルが足りず、ケースを解放できない
				CmnDialogUtil.CreateTwoButtonWithTextId(1000, "GemShort", 0, "Close", 1000, "GotoShop", delegate(Zenlavan.DialogBase dlg, Zenlavan.DialogBase.CallbackType cbType, object[] cbprm)
				                                        {
					//ダイアログを閉じる
					if (cbprm != null && (int)cbprm[0] == 1) {
						//	ショップボタン
						m_HomeScene.ChangeMenu( "Shop", ShopMenu.Menu.BBALL, null );
						this.MenuOut(null, null);
					}
					SoundPlayer.OK();
					return null;
				}
				);
			} else {
				m_CaseCtrl.ForceOpenButton();
				this.MenuOut(null, null);
			}

			return null;	
		}

		/// <summary>
		/// 登場
		/// </summary>
		public void MenuIN( HomeCaseCtrl ctrl )
		{
			//表示
			gameObject.SetActive(true);

			// The home scene stays locked until the end of the MenuOut sequence.
			m_HomeScene.SetInteractable(false);
			this.SetInteractable(true);

			this.SetupCaseInfo( ctrl );

			// Without the in/out animator the popup is shown and filled once, but m_IsMenuIn stays
			// false, so it is never refreshed.
			if (null == m_InOutAnimator)
				return;

			m_InOutAnimator.ResetTrigger("IN");
			m_InOutAnimator.SetTrigger("IN");
			m_IsMenuIn = true;
		}
		
		/// <summary>
		/// 除外
		/// </summary>
		public void MenuOut(GameObject target, object menuParam)
		{
			if (null == m_InOutAnimator)
				return;

			m_InOutAnimator.ResetTrigger("Out");
			m_InOutAnimator.SetTrigger("Out");
			SetInteractable(false);
			// Clearing the controller and the flag here stops Update's refresh before the closing
			// animation runs.
			m_CaseCtrl = null;
			m_IsMenuIn = false;

			var serializer = CoroutineManager.BeginSerializer()
				.Add(CoroutineManager.WaitForFrames(1))
				.Add(CoroutineManager.While(()=>{
					// The loop step returns true while the animator is still in "Out" and null
					// once IsMenuOut reports that it has left.
					if (this.IsMenuOut()) {
						return null;
					}
					return true;
				}))
				.Add(CoroutineManager.Function(()=>{
					//ゲームボタンを押せるようにする
					m_HomeScene.SetInteractable( true );
					gameObject.SetActive(false);
					return null;
				}));
			serializer.AsStart("MenuOut");
		}

		/// <summary>
		/// MenuOut完了チェック
		/// </summary>
		public bool IsMenuOut() 
		{
			// This returns true whenever the current base-layer state is not named "Out", so it
			// also returns true before the Out trigger has taken effect.
			if (m_InOutAnimator.GetCurrentAnimatorStateInfo(0).IsName("Out"))
				return false;
			return true;
		}

		/// <summary>
		/// 操作可能かどうかを設定
		/// </summary>
		public void SetInteractable(bool b)
		{
			if (null == m_UIPartsRoot)
				return;

			m_IsInteractable = b;

			m_UIPartsRoot.ApplyComponentAction<Button>( (comp)=>{ (comp as Button).interactable = b; }, false );
		}
		private void SetupCaseInfo( HomeCaseCtrl ctrl )
		{
			m_CaseCtrl = ctrl;
			UpdateCaseInfo();
		}

		private void UpdateCaseInfo()
		{
			// Any missing controller, case data or master record closes the popup.
			if (null == m_CaseCtrl)
			{
				this.MenuOut(null, null);
				return;
			}

			API_GetCaseData.ResultData    caseData = m_CaseCtrl.GetData();
			if (caseData == null)
			{
				this.MenuOut(null, null);
				return;
			}

			MstCase mstCase = MasterDataManager.Instance.GetAccessObject<MstCase>();
			CaseInfo caseInfo = mstCase.GetCaseInfo(caseData.masterId);
			if (caseInfo == null)
			{
				this.MenuOut(null, null);
				return;
			}

			GameObject go = m_UIPartsRoot.FindChildGameObject(Path + "Box/Icon_Box");
			if(null != go)
			{
				UISpriteList sl  = go.GetComponent<UISpriteList>();
				Image image = go.GetComponent<Image>();
				// The icon comes from the UISpriteList on the same object, looked up by the
				// master's iconName.
				image.sprite = sl.Get(caseInfo.iconName);
			}
		
			Text text = m_UIPartsRoot.FindComponent<Text>(Path + "Box/Text_Stage_Num");
			if(null != text)
			{
				text.text = caseInfo.stage.ToString();
			}

			text = m_UIPartsRoot.FindComponent<Text>(Path + "Box/Text_Genre");
			if(null != text)
			{
				text.text = caseInfo.caseName;
			}

			text = m_UIPartsRoot.FindComponent<Text>(Path + "Unit_All/Unit/Text_Unit_Num");
			if(null != text)
			{
				text.text = caseInfo.getNum.ToString();
			}

			text = m_UIPartsRoot.FindComponent<Text>(Path + "Unit_All/R_Unit/Text_R_Unit_Num");
			if(null != text)
			{
				text.text = caseInfo.r34Get.ToString();
			}

			// use5Star switches the window layout; the SR count text is written only when r5Get is
			// above zero.
			if( caseInfo.r5Get > 0)
			{
				m_DispAnimator.SetBool("use5Star", true);

				text = m_UIPartsRoot.FindComponent<Text>(Path + "Unit_All/SR_Unit/Text_SR_Unit_Num");
				if(null != text)
				{
					text.text = caseInfo.r5Get.ToString();
				}
			}else
			{
				m_DispAnimator.SetBool("use5Star", false);
			}
			
			text = m_UIPartsRoot.FindComponent<Text>(Path + "Cost/Text_Num");
			if(null != text)
			{
				// This shows the money range, e.g. minGetMoney 100 and maxGetMoney 300 give
				// "100～300".
				text.text = string.Format("{0}～{1}", caseInfo.minGetMoney, caseInfo.maxGetMoney);
			}

			Text remain = m_UIPartsRoot.FindComponent<Text>(Path + "Time/Text_Time_Num");

			var state = m_CaseCtrl.GetCurrentState();
			// A released or open case, or any other case already unlocking in the home scene,
			// shows the force-open button with the live remaining time and its gem price. The
			// SetActive calls run only when the state actually changes, because this runs every
			// frame.
			if ( (state == CaseState.Release) || (state == CaseState.Open) || (m_HomeScene.HasUnlockingCase()))
			{
				if (m_OpenStartBtnGo.activeSelf)
					m_OpenStartBtnGo.SetActive(false);
				if (!m_ForceOpenBtnGo.activeSelf)
					m_ForceOpenBtnGo.SetActive(true);
				
				if (null != remain)
				{
					// 時間
					remain.text = Utility.GetTimeStr( m_CaseCtrl.GetRemainTime(), true, UnitH, UnitF );
				}

				// クリスタル
				text = m_UIPartsRoot.FindComponent<Text>(Path + "Button_Release/Fade/Release/Text_Icon_Num");
				if(null != text)
				{
					text.text = m_CaseCtrl.GetUnlockGemNum().ToString();
				}
			} else if ( state == CaseState.Lock )
			{
				if (!m_OpenStartBtnGo.activeSelf)
					m_OpenStartBtnGo.SetActive(true);
				if (m_ForceOpenBtnGo.activeSelf)
					m_ForceOpenBtnGo.SetActive(false);

				if (null != remain)
				{
					// openTerm is in seconds, e.g. 3600 becomes a one-hour TimeSpan.
					TimeSpan leftTime = TimeSpan.FromSeconds(caseInfo.openTerm);	// 開閉時間
					remain.text = Utility.GetTimeStr(leftTime, false, UnitH, UnitF);
				}
			}
		}
		
		// ケースリリースAPI送信
		public IEnumerator ReleaseCase()
		{
			// ReleaseCase ends without calling the API if the popup has been closed or the case
			// data is gone.
			if (null == m_CaseCtrl)
				yield break;
			App.WebAPI.API_GetCaseData.ResultData    data = m_CaseCtrl.GetData();
			if (data == null)
				yield break;
			
			API_ReleaseCase api = new API_ReleaseCase(data.caseId, ApiReleaseCaseCBComplete, ApiReleaseCaseCBError);
			EnhancedEnumerator coroutineWk = api.CallCoroutine();
            // Each step of the API coroutine is passed through, so the serializer waiting on
            // ReleaseCase does not move on until the request and its callback have finished.
            while (coroutineWk.MoveNext())
            {
                yield return coroutineWk.Current;
            }
            
			yield break;
		}

		private void ApiReleaseCaseCBComplete(string result_info, int result_code, API_ReleaseCase.ResultList result)
		{
			// On success the home scene rebuilds its cases.
			m_HomeScene.ResetCase();
		}

		private EnhancedEnumerator ApiReleaseCaseCBError(string result_info, int result_code)
		{
			// Only the listed result codes get a dialog, returned as a coroutine. Any other code
			// returns null.
			switch (result_code)
			{
			case 200018:   // ケースの数が一杯
				return CmnDialogUtil.CreateOneButtonWithTextIdCoroutine(1000, "ReleaseOtherCase",
				                              6, "Network_Close",
				                              delegate(Zenlavan.DialogBase dlg, Zenlavan.DialogBase.CallbackType cbType, object[] cbprm)
				{
					SoundPlayer.OK();
					return null;
				}
				);
			case 200003:   // 解放条件に達していません
			case 200030:   // ケースのオープンに失敗しました
				return CmnDialogUtil.CreateOneButtonWithTextIdCoroutine(1000, "FailedReleaseCase",
				                              6, "Network_Close",
				                              delegate(Zenlavan.DialogBase dlg, Zenlavan.DialogBase.CallbackType cbType, object[] cbprm)
				{
					SoundPlayer.OK();
					return null;
				}
				);
			}

			return null;
		}
	}
}
