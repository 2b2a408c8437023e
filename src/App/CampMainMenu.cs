/*
 * Drives the camp home menu: it wires navigation and sponsor buttons, plays fade animations, and
 * each frame turns the sponsor data into the matching sales-panel state. Awake looks up the
 * animators and buttons. SetHomeScene then disables the navigation buttons the home scene rejects,
 * and SetSponsorData supplies the server record that Update reads. Each frame, UpdateStatus
 * computes the time left and whether selling has ended. UpdateSaleBtn fires an animator trigger
 * only when that pair changes, and UpdateUI rewrites the appeal value and the countdown text for
 * the current state.
 */
using Zenlavan;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace App
{
	/// <summary>
	/// キャンプメニュー
	/// </summary>
	public class CampMainMenu : MonoBehaviour
	{
		/// <summary>
		/// 操作できるか？
		/// </summary>
		public bool IsInteractable { get { return m_IsInteractable; } }

		/// <summary>
		/// メインシーン設定
		/// </summary>
		public void SetMainScene(Scene.CampMain main)
		{
			m_MainScene = main;
		}

		/// <summary>
		/// ホームシーン設定
		/// </summary>
		public void SetHomeScene(Scene.Home home)
		{
			// Must be called after Awake, since m_MenuButtons is filled there; each button's
			// GameObject name is the key passed to IsDisableMenu.
			m_HomeScene = home;

			// 行けないメニューはボタン非活性
			UIUtil.SetButtonDisable(m_MenuButtons, (obj) => m_HomeScene.IsDisableMenu(obj.name));
		}

		/// <summary>
		/// スポンサー情報の設定
		/// </summary>
		public void SetSponsorData(WebAPI.API_GetSponsorData.ResultData data)
		{
			// Holds the reference, so UpdateStatus later writes NONE back into this same record
			// when a contract runs out.
			m_SponsorData = data;

			// 初期化
			m_CurrentSales = WebAPI.eSalesStatus.NONE;
			m_IsEndSelling = false;
			// Stays zero until UpdateRemainTime computes a value; a record without endTime keeps
			// this zero, so SELLING counts as ended.
			m_RemainTime = System.TimeSpan.Zero;
		}

		/// <summary>
		/// 初期化
		/// </summary>
		void Awake()
		{
			m_UIPartsRoot = gameObject.AddComponent<UIPartsRoot>();

			// アニメーターの取得
			Animator anm = m_UIPartsRoot.FindComponent<Animator>("UI_Layout_Home_Camp");
			// A missing animator leaves the field null; MenuIN, MenuOut and IsMenuOut dereference
			// m_MenuAnm without a check.
			if (null != anm)
			{
				m_MenuAnm = anm;
			}

			anm = m_UIPartsRoot.FindComponent<Animator>("UI_Layout_Home_Camp/Window/Sales");
			if (null != anm)
			{
				m_SalesAnm = anm;
			}

			anm = m_UIPartsRoot.FindComponent<Animator>("UI_Layout_AvatarStatus_Child");
			if (null != anm)
			{
				m_StatusINOut = anm;
			}

			anm = m_UIPartsRoot.FindComponent<Animator>("UI_Layout_AvatarStatus_Child/UI_Parts_Camp_Status");
			if (null != anm)
			{
				m_Status = anm;

				// Resetting before setting clears any trigger still pending, so only one "Appeal"
				// transition is queued. The same pair is used for every trigger in this class.
				m_Status.ResetTrigger("Appeal");
				m_Status.SetTrigger("Appeal");
			}

			// ボタンの取得
			GameObject go = m_UIPartsRoot.FindChildGameObject("UI_Layout_Home_Camp/Window/Button_Sponsor");
			if (null != go)
			{
				Button[] buttons = go.GetComponentsInChildren<Button>();
				// Only the three navigation groups go into m_MenuButtons, so SetHomeScene's
				// disabling never touches the sales and contract buttons.
				m_MenuButtons.AddRange(buttons);
				UIUtil.AddEventHandler(buttons, OnChangeMenu);
			}

			go = m_UIPartsRoot.FindChildGameObject("UI_Layout_Home_Camp/Window/Button_NavMaking");
			if (null != go)
			{
				Button[] buttons = go.GetComponentsInChildren<Button>();
				m_MenuButtons.AddRange(buttons);
				UIUtil.AddEventHandler(buttons, OnChangeMenu);
			}

			go = m_UIPartsRoot.FindChildGameObject("UI_Layout_Home_Camp/Window/Button_NavAvatar");
			if (null != go)
			{
				Button[] buttons = go.GetComponentsInChildren<Button>();
				m_MenuButtons.AddRange(buttons);
				UIUtil.AddEventHandler(buttons, OnChangeMenu);
			}

			// スポンサー募集ボタン
			go = m_UIPartsRoot.FindChildGameObject("UI_Layout_Home_Camp/Window/Sales/Sales/Button_Sales");
			if (null != go)
			{
				Button[] buttons = go.GetComponentsInChildren<Button>();
				UIUtil.AddEventHandler(buttons, OnSales);
			}

			go = m_UIPartsRoot.FindChildGameObject("UI_Layout_Home_Camp/Window/Sales/Contract/Button_Contract");
			if (null != go)
			{
				Button[] buttons = go.GetComponentsInChildren<Button>();
				UIUtil.AddEventHandler(buttons, OnContract);
			}

			// スポンサーアイコン
			go = m_UIPartsRoot.FindChildGameObject("UI_Layout_Home_Camp/Window/Sales/Contract_ing/Button_Contract2/Fade/Icon");
			if (null != go)
			{
				// The icon component is created at runtime; UpdateSaleBtn skips the icon request
				// if this node was not found.
				m_SponsorIcon = go.AddComponent<IconSetter>();
			}

			// マスターデータ
			m_MstSponsor = Zenlavan.Singleton<MasterDataManager>.Instance.GetAccessObject<MstSponsor>();
		}

		void Update()
		{
			// Runs every frame, but does nothing until both the status animator and sponsor data
			// exist.
			UpdateStatus();
		}

		/// <summary>
		/// 操作できるかどうか
		/// </summary>
		public void SetInteractable(bool b)
		{
			// Called before Awake, this returns without recording the flag.
			if (null == m_UIPartsRoot) { return; }

			m_IsInteractable = b;
			// Sets interactable on every Button found through the parts root, including the sales
			// buttons; SetHomeScene's per-menu disabling is not reapplied here.
			m_UIPartsRoot.ApplyComponentAction<Button>(
				(comp) => { (comp as Button).interactable = b; },
				false, true);
		}

		/// <summary>
		/// メニュー表示
		/// </summary>
		public void MenuIN()
		{
			// Buttons are re-enabled even when the menu is already shown; m_IsMenuIn only guards
			// against replaying the fade.
			SetInteractable(true);
			if (m_IsMenuIn) { return; }

			m_MenuAnm.ResetTrigger("Fade_IN");
			m_MenuAnm.SetTrigger("Fade_IN");

			m_StatusINOut.ResetTrigger("Fade_IN");
			m_StatusINOut.SetTrigger("Fade_IN");

			m_IsMenuIn = true;
		}

		/// <summary>
		/// メニュー非表示
		/// </summary>
		public void MenuOut()
		{
			SetInteractable(false);
			if (!m_IsMenuIn) { return; }

			m_MenuAnm.ResetTrigger("Fade_Out");
			m_MenuAnm.SetTrigger("Fade_Out");

			m_StatusINOut.ResetTrigger("Fade_Out");
			m_StatusINOut.SetTrigger("Fade_Out");

			m_IsMenuIn = false;
		}

		/// <summary>
		/// 非表示になっているかどうか
		/// </summary>
		public bool IsMenuOut()
		{
			// Returns false while layer 0 of the menu animator is in the "Out" state, and true in
			// any other state.
			if (m_MenuAnm.GetCurrentAnimatorStateInfo(0).IsName("Out"))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// メニュー切り替え
		/// </summary>
		private object OnChangeMenu(GameObject target, object[] cbParams)
		{
			if (null == m_HomeScene) { return null; }

			SoundPlayer.OK();

			// メニュー切り替え
			m_HomeScene.ChangeMenu(target.name, null, target);

			return null;
		}

		/// <summary>
		/// 営業開始POP
		/// </summary>
		private object OnSales(GameObject target, object[] cbParams)
		{
			SoundPlayer.OK();

			m_MainScene.OpenSellingPop();

			return null;
		}

		/// <summary>
		/// 契約へ
		/// </summary>
		private object OnContract(GameObject target, object[] cbParams)
		{
			SoundPlayer.OK();
			m_MainScene.StartContract();

			return null;
		}

		/// <summary>
		/// ステータスUPDATE
		/// </summary>
		private void UpdateStatus()
		{
			if (null == m_Status) { return; }
			if (m_SponsorData == null) { return; }

			UpdateRemainTime();
			bool isEndSelling = false;

			// 残り時間とステータスから営業STOP or 契約可能？
			if (m_RemainTime <= System.TimeSpan.Zero)
			{
				switch (m_SponsorData.EStatus)
				{
					case WebAPI.eSalesStatus.SELLING:
					{
						isEndSelling = true;
					}
					break;

					case WebAPI.eSalesStatus.CONTRACTED:
					{ // 契約終了
						m_SponsorData.EStatus = WebAPI.eSalesStatus.NONE;
					}
					break;
				}
			}

			// Passed the possibly updated status, so an expired contract shows the "Sales" state
			// in the same frame.
			UpdateSaleBtn(m_SponsorData.EStatus, isEndSelling);

			// 残り時間更新
			UpdateUI();
		}

		/// <summary>
		/// 営業ボタン更新
		/// </summary>
		private void UpdateSaleBtn(WebAPI.eSalesStatus status, bool isEndSelling)
		{
			// Animator triggers fire only on a change of status or end flag, not every frame. For
			// example, SELLING stays "Sales_ing" until the time reaches zero, then "Contract"
			// fires once.
			if (m_CurrentSales == status && m_IsEndSelling == isEndSelling) { return; }
			m_CurrentSales = status;
			m_IsEndSelling = isEndSelling;

			switch (m_CurrentSales)
			{
				case WebAPI.eSalesStatus.NONE:
				case WebAPI.eSalesStatus.NOT_SALES:
				{
					m_SalesAnm.ResetTrigger("Sales");
					m_SalesAnm.SetTrigger("Sales");
				}
				break;

				case WebAPI.eSalesStatus.SELLING:
				{
					if (m_IsEndSelling)
					{ // 営業終わってる
						m_SalesAnm.ResetTrigger("Contract");
						m_SalesAnm.SetTrigger("Contract");
					}
					else
					{ // 営業中
						m_SalesAnm.ResetTrigger("Sales_ing");
						m_SalesAnm.SetTrigger("Sales_ing");
					}
				}
				break;

				case WebAPI.eSalesStatus.CONTRACTED:
				{ // 契約中
					m_SalesAnm.ResetTrigger("Contract_ing");
					m_SalesAnm.SetTrigger("Contract_ing");

					// スポンサー画像
					SponsorInfo info = m_MstSponsor.GetSponsorInfo(m_SponsorData.sponsorId);
					if (null != info && null != m_SponsorIcon)
					{
						// The icon is requested only when the contracted state is entered, not
						// each frame.
						m_SponsorIcon.ReqIcon(info.iconName, TexUIDefine.SponsorIconPath);
					}
				}
				break;
			}
		}

		/// <summary>
		/// 残り時間更新
		/// </summary>
		private void UpdateRemainTime()
		{
			if (null == m_SponsorData)
			{
				m_RemainTime = System.TimeSpan.Zero;
				return;
			}

			if (null == m_SponsorData.endTime) { return; }

			// サーバー時刻との差
			System.DateTime endTime = m_SponsorData.DEndTime;
			// The remaining time is the server end time minus the adjusted current UTC time; it
			// goes negative once the end has passed.
			m_RemainTime = endTime - Zenlavan.WebAPI.DateTimePHP.AdjustUtcNow;
		}

		/// <summary>
		/// UI更新
		/// </summary>
		private void UpdateUI()
		{
			// 魅力度反映
			Text text = m_UIPartsRoot.FindComponent<UnityEngine.UI.Text>("UI_Layout_AvatarStatus_Child/UI_Parts_Camp_Status/Appeal/Text_Num");
			if (null != text)
			{
				text.text = m_SponsorData.nowHstle.ToString();
			}

			// Uses the state UpdateSaleBtn has just cached. A countdown is shown only while
			// selling is still running or a contract is active, both from the same m_RemainTime.
			switch (m_CurrentSales)
			{
				case WebAPI.eSalesStatus.SELLING:
				{
					if (!m_IsEndSelling)
					{ // 営業中の場合
						text = m_UIPartsRoot.FindComponent<UnityEngine.UI.Text>("UI_Layout_Home_Camp/Window/Sales/Sales_ing/Button_Sales2/Fade/Text_TimeNum");
						if (null != text)
						{
							text.text = Utility.GetTimeStr(m_RemainTime);
						}
					}
				}
				break;

				case WebAPI.eSalesStatus.CONTRACTED:
				{ // 契約中の場合は残り契約時間反映
					text = m_UIPartsRoot.FindComponent<UnityEngine.UI.Text>("UI_Layout_Home_Camp/Window/Sales/Contract_ing/Button_Contract2/Fade/Text_TimeNum");
					if (null != text)
					{
						text.text = Utility.GetTimeStr(m_RemainTime);
					}
				}
				break;
			}
		}

		#region メンバ変数

		private UIPartsRoot m_UIPartsRoot = null;

		/// <summary>
		/// Navigation buttons collected in Awake for SetHomeScene's disable check.
		/// </summary>
		private List<Behaviour> m_MenuButtons = new List<Behaviour>();
		private bool m_IsInteractable = false;

		// シーンクラス
		private Scene.CampMain m_MainScene = null;
		private Scene.Home m_HomeScene = null;

		// アニメーター
		private Animator m_MenuAnm = null;
		private Animator m_SalesAnm = null;

		private Animator m_StatusINOut = null;
		private Animator m_Status = null;
		/// <summary>
		/// Tracks the last requested fade so repeated MenuIN or MenuOut calls do not re-trigger it.
		/// </summary>
		private bool m_IsMenuIn = false;

		// 営業中の状態
		private WebAPI.eSalesStatus m_CurrentSales = WebAPI.eSalesStatus.NONE;
		private bool m_IsEndSelling = false;

		// 残り時間
		private System.TimeSpan m_RemainTime;

		// マスターデータ
		private MstSponsor m_MstSponsor = null;

		// アイコン
		private IconSetter m_SponsorIcon = null;

		// スポンサーデータ
		private WebAPI.API_GetSponsorData.ResultData m_SponsorData = null;

		#endregion
	}
}
