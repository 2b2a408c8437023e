/*
 * Controls the character home menu: it wires the skill-setting, character and present buttons to
 * menu switching and gates avatar creation on ticket count. Awake collects the buttons, reads the
 * player's avatar ticket count once and shows it. SetHomeScene then disables the buttons whose
 * names the home scene rejects. MenuIN and MenuOut toggle all buttons and play the fade only when
 * visibility actually changes.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenlavan;
using UnityEngine.UI;

namespace App
{
	/// <summary>
	/// キャラクターメニュー
	/// </summary>
	public class CharacterMainMenu : MonoBehaviour, IEventPointerClick
	{
		/// <summary>
		/// 操作できるか？
		/// </summary>
		public bool IsInteractable { get { return m_IsInteractable; } }

		/// <summary>
		/// メインシーン設定
		/// </summary>
		public void SetMainScene(Scene.CharacterMain main)
		{
		}

		/// <summary>
		/// ホームシーン設定
		/// </summary>
		public void SetHomeScene(Scene.Home home)
		{
			m_HomeScene = home;

			// 行けないメニューはボタン非活性
			UIUtil.SetButtonDisable(m_BehaviourList, (obj) => m_HomeScene.IsDisableMenu(obj.name));
		}

		/// <summary>
		/// 初期化
		/// </summary>
		void Awake()
		{
			m_UIPartsRoot = gameObject.AddComponent<UIPartsRoot>();

			// アニメーターの取得
			Animator anm = m_UIPartsRoot.FindComponent<Animator>("UI_Layout_Home_Character");
			if (null != anm)
			{
				m_MenuAnm = anm;
			}

			// ボタンの取得
			GameObject go = m_UIPartsRoot.FindChildGameObject("UI_Layout_Home_Character/Window/Button_SkillSetting");
			if (null != go)
			{
				Button[] buttons = go.GetComponentsInChildren<Button>();
				UIUtil.AddEventHandler(buttons, OnChangeMenu);
				m_BehaviourList.AddRange(buttons);
			}
			go = m_UIPartsRoot.FindChildGameObject("UI_Layout_Home_Character/Window/Character_All");
			if (null != go)
			{
				// Passing true also collects buttons on inactive children, so hidden character
				// entries are wired and can be disabled too.
				Button[] buttons = go.GetComponentsInChildren<Button>(true);
				UIUtil.AddEventHandler(buttons, OnChangeMenu);
				m_BehaviourList.AddRange(buttons);
			}
			go = m_UIPartsRoot.FindChildGameObject("UI_Layout_Home_Character/Button_Present");
			if (null != go)
			{
				Button[] buttons = go.GetComponentsInChildren<Button>();
				UIUtil.AddEventHandler(buttons, OnChangeMenu);
				m_BehaviourList.AddRange(buttons);
			}


			//アバター作成チケットを所持しているか保存
			m_AvatarTicketNum = 0;
			{
				UDPlayerData udPlayer = SingletonGO<UserDataManager>.Instance.GetData<UDPlayerData>();
				if ( udPlayer != null)
				{
					// The count is read only here and clamped to zero, so later ticket changes are
					// not reflected until Awake runs again.
					m_AvatarTicketNum = udPlayer.PlayerData.avatarTicket;
					if (m_AvatarTicketNum < 0)
						m_AvatarTicketNum = 0;
				}
			}

			//チケット所持数表示更新
			Text ticketNum = m_UIPartsRoot.FindComponent<Text>("UI_Layout_Home_Character/Window/Character_All/Button_Making/Fade/Ticket/Text_Amount");
			if(ticketNum != null)
				ticketNum.text = m_AvatarTicketNum.ToString();

			//makingボタン保持
		    m_MakingButton = m_UIPartsRoot.FindComponent<Button>("UI_Layout_Home_Character/Window/Character_All/Button_Making");
		}

		/// <summary>
		/// 操作できるかどうか
		/// </summary>
		public void SetInteractable(bool b)
		{
			if (null == m_UIPartsRoot) { return; }

			m_IsInteractable = b;
			m_UIPartsRoot.ApplyComponentAction<Button>(
				(comp) => { (comp as Button).interactable = b; },
				false, true);
		}

		/// <summary>
		/// メニュー表示
		/// </summary>
		public void MenuIN()
		{
			SetInteractable(true);

			//チケットがなければ、makingを有効にしない
			m_MakingButton.interactable = (m_AvatarTicketNum > 0);

			// Buttons are refreshed on every call, but the fade plays only when the menu was
			// hidden.
			if (m_IsMenuIn) { return; }

			m_MenuAnm.ResetTrigger("Fade_IN");
			m_MenuAnm.SetTrigger("Fade_IN");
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
			m_IsMenuIn = false;
		}

		/// <summary>
		/// 非表示になっているかどうか
		/// </summary>
		public bool IsMenuOut()
		{
			// Returns false while layer 0 is in the "Out" state, and true otherwise.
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

		#region IEventPointerClickの実装

		public void OnPointerClickHandler(GameObject go)
		{
		}

		#endregion

		#region メンバ変数

		private UIPartsRoot m_UIPartsRoot = null;

		/// <summary>
		/// All buttons wired to OnChangeMenu, which SetHomeScene filters by name.
		/// </summary>
		private List<Behaviour> m_BehaviourList = new List<Behaviour>();
		private bool m_IsInteractable = false;

		// シーンクラス
		private Scene.Home m_HomeScene = null;

		// アニメーター
		private Animator m_MenuAnm = null;

		private bool m_IsMenuIn = false;

		//アバター作成チケットを所持しているか
		private int m_AvatarTicketNum = 0;

		//作成ボタン
		private Button m_MakingButton = null;

		#endregion
	}
}
