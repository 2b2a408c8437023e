/*
 * Drives the home screen's case panel. It holds one case record from the server, uses master data
 * to work out how long until the case can be opened and how many gems skip the wait, and shows the
 * Lock, Release or Open layout. SetupCaseData, which OnEnable reruns, stores the record and seeds
 * the state. Each Update then recomputes the timer and refreshes the labels, and UpdateCaseInfo
 * moves between Release and Open as the timer crosses zero. ChangeState fires each state's
 * animator trigger once per change. Opening an Open case, or ForceOpenButton, runs a serial chain:
 * the open request, the reward demo, then a reset of the case and input.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

using LitJson;
using AppDebug;

using Zenlavan;
using App.Scene;

namespace App
{
	public class HomeCaseCtrl : MonoBehaviour
	{
		// 即開封にかかるジェム減るまでの時間
		private const int					UNLOCK_GEM_MINUTS = 10;

		/// <summary>
		/// Tag pair passed to Utility.GetTimeStr; they are Unity rich-text size tags.
		/// </summary>
		private const string				UnitH = "<size=16>";
		private const string				UnitF = " </size>";

		private UIPartsRoot					m_UIPartsRoot	= null;

		private bool						m_IsInteractable = false;
		public bool IsInteractable{ get{ return m_IsInteractable; } }

		// 親のHome
		private App.Scene.Home				m_HomeScene	= null;
	
		private Animator					m_Animator	= null;

		private App.WebAPI.API_GetCaseData.ResultData	m_Data			= null;
		public App.WebAPI.API_GetCaseData.ResultData GetData(){ return m_Data; }
		/// <summary>
		/// Time left until the case can be opened; UpdateRemainTime recomputes it every frame, and
		/// it is zero or negative once it has run out.
		/// </summary>
		private TimeSpan						m_RemainTime	= TimeSpan.Zero;
		public TimeSpan GetRemainTime(){ return m_RemainTime; }
		/// <summary>
		/// Gems needed to open at once; 0 when there is no case or the timer has run out.
		/// </summary>
		private int							m_UnlockGemNum	= 0;
		public int GetUnlockGemNum(){ return m_UnlockGemNum; }
		/// <summary>
		/// m_CurrentState is the logical state and m_CurrentSetTrigger is the last state whose
		/// trigger was fired; ChangeState compares the two.
		/// </summary>
		private CaseState					m_CurrentState	= CaseState.Not;
		public CaseState GetCurrentState(){ return m_CurrentState; }
		private CaseState					m_CurrentSetTrigger	= CaseState.Not;

		/// <summary>
		/// Reset to null at the start of OpenCase and set only by the success callback, so it stays
		/// null after a failed request.
		/// </summary>
		private WebAPI.API_OpenCase.ResultList m_OpenCaseResult	= null;
		/// <summary>
		/// Owner of the case model; EnableCaseModel shows or hides it, and SetupCaseData sets its
		/// case type.
		/// </summary>
		private OpenCaseRootCtrl			m_OpenCaseRootCtrl		= null;
		public void SetOpenCaseRootCtrl( OpenCaseRootCtrl ctrl ){ m_OpenCaseRootCtrl = ctrl; }
		
		//------------------------------------------------------------------------------------------------------------------------------------------------------
		/// <summary>
		/// 呼ばれてきたHomeを設定する
		/// </summary>
		public void SetHomeScene( App.Scene.Home home )
		{
			m_HomeScene = home;
		}

		/// <summary>
		/// 初期化
		/// </summary>
		private void Awake()
		{
			// ルートのパーツを設定
			m_UIPartsRoot = this.gameObject.AddComponent<UIPartsRoot>();
			
			// Animatorの設定はプレハブ化によるChildの変更で2重リンクしてしまった
			Animator anim = m_UIPartsRoot.FindComponent<Animator>("Fade/Case_Status");
			if( null != anim ){
				m_Animator = anim;
			}
		}
	
		/// <summary>
		/// 更新
		/// </summary>
		private void Update()
		{
			// The timer is recomputed before the UI, so the Release and Open checks in
			// UpdateCaseInfo see the current remaining time.
			this.UpdateRemainTime();
			this.UpdateCaseInfo();
		}
		
		//------------------------------------------------------------------------------------------------------------------------------------------------------
		/// <summary>
		/// 入力のON/OFF
		/// </summary>
		public void SetInteractable(bool b)
		{
			if( null == m_UIPartsRoot ) return;
			m_IsInteractable = b;
			m_UIPartsRoot.ApplyComponentAction<Button>( comp =>	(comp as Button).interactable = b, false, true );
		}

		//------------------------------------------------------------------------------------------------------------------------------------------------------
		public void ChangeState()
		{
			// Without an animator from Awake, no trigger fires and m_CurrentSetTrigger stays Not.
			if( null == m_Animator ){
				return;
			}

			if( m_CurrentSetTrigger == m_CurrentState ){
				return;
			}
			// The trigger name is the enum member's name, such as Lock or Open, so the animator
			// needs triggers with those names.
			m_Animator.ResetTrigger(m_CurrentState.ToString());
			m_Animator.SetTrigger(m_CurrentState.ToString());

			m_CurrentSetTrigger = m_CurrentState;
		}
		
		/// <summary>
		/// ケースの情報をセットする
		/// </summary>
		private void UpdateCaseInfo()
		{
			if( m_Data == null ){
				m_CurrentState = CaseState.Not;
				this.EnableCaseModel(false);
				this.ChangeState();
				return;
			}

			MstCase masterCase = MasterDataManager.Instance.GetAccessObject<MstCase>();
			var caseInfo = masterCase.GetCaseInfo(m_Data.masterId);
			if( caseInfo == null ){
				m_CurrentState = CaseState.Not;
				this.EnableCaseModel(false);
				this.ChangeState();
				return;
			}
			
			// True when this state's trigger has already fired; the Lock and Open branches use it
			// to skip rebuilding their fixed labels every frame.
			bool isSameState = (m_CurrentSetTrigger == m_CurrentState);
			
			switch( m_CurrentState )
			{
			default:
			case CaseState.Not:
				this.EnableCaseModel(false);
				break;

			case CaseState.Lock:
				// Lock shows the full open term from master data, not a countdown, so its labels
				// are set once per state change.
				if( isSameState ){ break; }
				// ステージ番号
				var stageText = m_UIPartsRoot.FindComponent<Text>("Fade/Case_Status/Lock/Text_Stage");
				if( null != stageText ){
					stageText.text = string.Format("STAGE {0}", caseInfo.stage.ToString());
				}
				// 即開封ジェム数
				var timeText = m_UIPartsRoot.FindComponent<Text>("Fade/Case_Status/Lock/Text_Time");
				if( null != timeText ){
					TimeSpan remainTime = TimeSpan.FromSeconds(caseInfo.openTerm);
					timeText.text = Utility.GetTimeStr(remainTime, false, UnitH, UnitF, false);
				}
				// 外観
				var iconbox = m_UIPartsRoot.FindChildGameObject("Fade/Case_Status/Lock/Icon_Box");
				if( null != iconbox ){
					UISpriteList spList = iconbox.GetComponent<UISpriteList>();
					Image		 spImage= iconbox.GetComponent<Image>();
					// アイコンのセット
					spImage.sprite = spList.Get(caseInfo.iconName);
				}
				
				this.EnableCaseModel(true);
				break;
				
			// Release refreshes every frame because the countdown and gem count change. When the
			// timer reaches zero, the state becomes Open and the method returns without a trigger;
			// the next Update draws the Open layout and fires it.
			case CaseState.Release:
				// 開封状態に変更
				if( TimeSpan.Compare(m_RemainTime, TimeSpan.Zero) <= 0 ){
					m_CurrentState = CaseState.Open;
					return;
				}
				// 開封にかかるジェム数
				var numText = m_UIPartsRoot.FindComponent<Text>("Fade/Case_Status/Release/Text_Icon_Num");
				if( null != numText ){
					numText.text = m_UnlockGemNum.ToString();
				}
				// 残り時間
				timeText = m_UIPartsRoot.FindComponent<Text>("Fade/Case_Status/Release/Text_Time");
				if( null != timeText ){
					timeText.text = Utility.GetTimeStr(m_RemainTime, true, UnitH, UnitF, false);
				}
				// 外観
				var releaseBox = m_UIPartsRoot.FindChildGameObject("Fade/Case_Status/Release/Icon_Box");
				if( null != releaseBox ){
					UISpriteList spList = releaseBox.GetComponent<UISpriteList>();
					Image		 spImage= releaseBox.GetComponent<Image>();
					// アイコンのセット
					spImage.sprite = spList.Get(caseInfo.iconName);
				}
				
				this.EnableCaseModel(true);
				break;
				
			case CaseState.Open:
				// まだ、開封ロック中
				if( TimeSpan.Compare(m_RemainTime, TimeSpan.Zero) > 0 ){
					m_CurrentState = CaseState.Release;
					return;
				}
				if( isSameState ){ break; }
				// ステージ番号
				stageText = m_UIPartsRoot.FindComponent<Text>("Fade/Case_Status/Open/Text_Stage");
				if( null != stageText ){
					stageText.text = string.Format("STAGE {0}", caseInfo.stage.ToString());
				}
				// 外観
				var openBox = m_UIPartsRoot.FindChildGameObject("Fade/Case_Status/Open/Icon_Box");
				if( null != openBox ){
					UISpriteList spList = openBox.GetComponent<UISpriteList>();
					Image		 spImage= openBox.GetComponent<Image>();
					// アイコンのセット
					spImage.sprite = spList.Get(caseInfo.iconName);
				}
				
				this.EnableCaseModel(true);
				break;
			}
		
			// Reached by every path except the two timer switch-overs, which return early.
			this.ChangeState();
		}

		public void OnEnable()
		{
			if( m_Data == null ){
				return;
			}
			
			// Forgetting the last trigger makes ChangeState fire again after reactivation and lets
			// the Lock and Open branches rebuild their labels.
			m_CurrentSetTrigger = CaseState.Not;
			SetupCaseData(m_Data);
		}
		
		/// <summary>
		/// ケースの情報を設定する
		/// </summary>
		public void SetupCaseData( App.WebAPI.API_GetCaseData.ResultData data )
		{
			m_Data = data;
			m_CurrentState = CaseState.Not;
			
			if( m_Data != null ){
				// The server status seeds the state; UpdateCaseInfo can then move it between
				// Release and Open by the timer.
				m_CurrentState = m_Data.EStatus;
				
				// ケースのガワ決定
				if( null != m_OpenCaseRootCtrl ){
					MstCase masterCase = MasterDataManager.Instance.GetAccessObject<MstCase>();
					var caseInfo = masterCase.GetCaseInfo(m_Data.masterId);
					if( caseInfo != null ){
						// modelDisp from master data is cast directly to the case model type.
						m_OpenCaseRootCtrl.SetCaseType( (OpenCaseCtrl.CaseType)caseInfo.modelDisp );
					}
				}
			}

			// Both updates run at once, so the panel is correct before the next Update.
			this.UpdateRemainTime();
			this.UpdateCaseInfo();
		}

		/// <summary>
		/// いろんな残り時間を更新する
		/// </summary>
		public void UpdateRemainTime()
		{
			// With no record, or no master entry for it, the timer and gem count are zeroed.
			if( m_Data == null ){
				m_RemainTime	= TimeSpan.Zero;
				m_UnlockGemNum	= 0;
				return;
			}
			
			MstCase masterCase = MasterDataManager.Instance.GetAccessObject<MstCase>();
			var caseInfo = masterCase.GetCaseInfo(m_Data.masterId);
			if( caseInfo == null ){
				m_RemainTime	= TimeSpan.Zero;
				m_UnlockGemNum	= 0;
				return;
			}
			// 開封までの残り時間
			if( m_CurrentState != CaseState.Release && m_Data.EStatus == CaseState.Lock ){
				m_RemainTime	= TimeSpan.FromSeconds(caseInfo.openTerm);
				m_UnlockGemNum	= this.CalcUnlockGemNum(m_RemainTime);
			} else {
				// まだ、開封しているか？
				if( m_Data.openTime == null ){
					return;
				}
				// The deadline is openTime plus openTerm seconds. For example, openTerm 3600 and
				// an open 1500 s before AdjustUtcNow leave 2100 s, which is 35 minutes and costs 4
				// gems.
				DateTime remainTime = m_Data.DOpenTime;
				remainTime = remainTime.AddSeconds(caseInfo.openTerm);
				m_RemainTime = remainTime - Zenlavan.WebAPI.DateTimePHP.AdjustUtcNow;
				if( TimeSpan.Compare(m_RemainTime, TimeSpan.Zero) <= 0 ){
					m_UnlockGemNum = 0;
				} else {
					m_UnlockGemNum = this.CalcUnlockGemNum(m_RemainTime);
				}
			}
		}
		
		/// <summary>
		/// 開封に必要なジェム数を決める
		/// </summary>
		public int CalcUnlockGemNum( TimeSpan remainTime )
		{
			// Minutes are divided by 10, the fraction is truncated, then 1 is added. So 25 minutes
			// gives 2 + 1 = 3, anything under 10 gives 1, and exactly 10 gives 2.
			int ret = (int)(remainTime.TotalMinutes / (double)UNLOCK_GEM_MINUTS);
			return ret + 1;
		}

		/// <summary>
		/// ケースが選択されたとき
		/// </summary>
		public object OnCaseSelect( GameObject target, object[] cbParams ) 
		{
			// A null target returns before the sound; every other path ends with the OK sound.
			if( null == target ){
				return null;
			}
			
			AppDebug.Debug.Log("Select Case : {0}", target.name);
			
			switch( m_CurrentState )
			{
			case CaseState.Not:
				AppDebug.Debug.Log("Not Has Item");
				break;
				
			// Locked and counting-down cases open the info popup, passing this controller.
			case CaseState.Lock:
			case CaseState.Release:
				m_HomeScene.OpenCaseInfoPop(this);
				break;
				
			case CaseState.Open:
				AppDebug.Debug.Log("Open Case!!");
				this.SetInteractable(false);
				LocalSystem<NowLoading>.Instance.StartLoadingS();
				CoroutineExtensions.AsStart ( 
					CoroutineManager.BeginSerializer()
					.Add( OpenCase(false) ,null)
					.Add( CoroutineManager.Coroutine ( () => 
						{
							// A failed request leaves the result null, so the demo is skipped, but
							// the last step still resets the case and restores input.
							if( m_OpenCaseResult == null ){
								return null;
							}
							MstCase masterCase = MasterDataManager.Instance.GetAccessObject<MstCase>();
							var caseInfo = masterCase.GetCaseInfo(m_Data.masterId);
							if( caseInfo == null ){
								return null;
							}
							// For money and gems, the demo gets the amount before the reward
							// (present minus gained) and the gained amount; presentGem 120 with
							// getGem 20 passes 100 and 20.
							return m_HomeScene.OpenDemo( 
								m_OpenCaseResult.dataList.presentMoney - m_OpenCaseResult.dataList.getMoney,
								m_OpenCaseResult.dataList.getMoney,
								m_OpenCaseResult.dataList.presentGem - m_OpenCaseResult.dataList.getGem,
								m_OpenCaseResult.dataList.getGem,
								caseInfo.modelDisp,
								m_OpenCaseResult.dataList.units,
								m_OpenCaseRootCtrl);
						} ), null)
					.Add( CoroutineManager.Function ( () => 
						{ 
							m_HomeScene.ResetCase();
							this.SetInteractable(true);
							LocalSystem<NowLoading>.Instance.EndLoading();
							return null;
						}),null),
					"OpenCase" );
				break;
			}
			
			SoundPlayer.OK();
			return null; 
		}
	
		/// <summary>
		/// Runs the same chain as selecting an Open case, but with isPayed true, no state check and
		/// no sound.
		/// </summary>
		public void ForceOpenButton()
		{
			this.SetInteractable(false);
			LocalSystem<NowLoading>.Instance.StartLoadingS();
			CoroutineExtensions.AsStart ( 
				CoroutineManager.BeginSerializer()
				.Add( OpenCase(true) ,null)
				.Add( CoroutineManager.Coroutine ( () => 
					{
						if( m_OpenCaseResult == null ){
							return null;
						}
						MstCase masterCase = MasterDataManager.Instance.GetAccessObject<MstCase>();
						var caseInfo = masterCase.GetCaseInfo(m_Data.masterId);
						if( caseInfo == null ){
							return null;
						}
						return m_HomeScene.OpenDemo( 
							m_OpenCaseResult.dataList.presentMoney - m_OpenCaseResult.dataList.getMoney,
							m_OpenCaseResult.dataList.getMoney,
							m_OpenCaseResult.dataList.presentGem - m_OpenCaseResult.dataList.getGem,
							m_OpenCaseResult.dataList.getGem,
							caseInfo.modelDisp,
							m_OpenCaseResult.dataList.units,
							m_OpenCaseRootCtrl);
					} ), null)
				.Add( CoroutineManager.Function ( () => 
					{ 
						m_HomeScene.ResetCase();
						this.SetInteractable(true);
							LocalSystem<NowLoading>.Instance.EndLoading();
						return null;
					}),null),
				"OpenCase" );
		
		}

		/// <summary>
		/// ケースを開ける
		/// </summary>
		public System.Collections.IEnumerator OpenCase(bool isPayed = false)
		{
			m_OpenCaseResult = null;
			if( m_Data == null ) yield break;
			// isPayed is sent as 1 or 0.
			var api = new WebAPI.API_OpenCase( m_Data.caseId, isPayed?1:0,
				ApiOpenCaseCBComplete, ApiOpenCaseCBError );
			
			// The API coroutine is pumped here, so OpenCase ends only when the request does.
			var coroutineWk = api.CallCoroutine(false);
			while( coroutineWk.MoveNext() ) yield return coroutineWk.Current;
			yield break;
		}
		
		/// <summary>
		/// 開けた時
		/// </summary>
		private void ApiOpenCaseCBComplete(string result_info, int result_code, WebAPI.API_OpenCase.ResultList result)
		{
			// Stores the result for the demo step of the chain.
			m_OpenCaseResult = result;
			UserDataManager.Instance.SetNeedUpdateF( 1 );
		}

		/// <summary>
		/// 開けるのに失敗した時
		/// </summary>
		private EnhancedEnumerator ApiOpenCaseCBError(string result_info, int result_code)
		{
			// Each listed code returns a dialog coroutine whose texts are chosen by ID; other
			// codes return null.
			switch(result_code)
			{
			case 200031:
				return CmnDialogUtil.CreateTwoButtonWithTextIdCoroutine(1000, "GemShort", 0, "Close", 1000, "GotoShop", (dlg, cbType, cbprm) =>
				{
					// Only the Yes result switches Home to the shop menu; the sound plays for
					// either button.
					if( cbprm != null && (int)cbprm[0] == (int)DialogResult.Yes ){
						// Storeシーンへ
						m_HomeScene.ChangeMenu("Shop", ShopMenu.Menu.BBALL , null);
					}
					
					SoundPlayer.OK();
					return null;
				});
			case 200030:
			case 200009:
			case 200014:
				return CmnDialogUtil.CreateOneButtonWithTextIdCoroutine(1000, "FailedOpenCase", 0, "Close", (dlg, cbType, cbprm) =>
				{
					SoundPlayer.OK();
					return null;
				});
			case 200032:
				return CmnDialogUtil.CreateOneButtonWithTextIdCoroutine(1000, "OpenCaseInvalidTimer", 0, "Close", (dlg, cbType, cbprm) =>
				{
					SoundPlayer.OK();
					return null;
				});
			default:
				return null;
			}
		}

		
		/// <summary>
		/// ケースモデルをON/OFF切り替え
		/// </summary>
		private void EnableCaseModel(bool b)
		{
			// With no model controller nothing happens; activeSelf is checked so SetActive runs
			// only on a real change.
			if( null == m_OpenCaseRootCtrl ) return;
			
			if( b ){
				if( ! m_OpenCaseRootCtrl.gameObject.activeSelf ){
					m_OpenCaseRootCtrl.gameObject.SetActive(true);
				}
			} else {
				if( m_OpenCaseRootCtrl.gameObject.activeSelf ){
					m_OpenCaseRootCtrl.gameObject.SetActive(false);
				}
			}
		}
	}
}
