/*
 * Shows the popup that confirms starting sponsor sales: it displays the cost and contract time and
 * starts selling if the player can afford it. MenuIN activates the object, locks the main scene's
 * input, fills in values from the research result and plays the "IN" animation. The confirm button
 * goes through OnRightBtn to a handler that SetupInfo assigns only when money covers the cost.
 * MenuOut plays "Out", then a serialized coroutine waits for the animator before re-enabling the
 * main scene and deactivating the popup.
 */
using UnityEngine;
using Zenlavan;
using UnityEngine.UI;

namespace App
{
	/// <summary>
	/// キャンプポップアップ
	/// </summary>
	public class CampPop : MonoBehaviour
	{
		/// <summary>
		/// メインシーン設定
		/// </summary>
		public void SetMainScene(Scene.CampMain main)
		{
			m_MainScene = main;
		}

		/// <summary>
		/// 操作できるか？
		/// </summary>
		public bool IsInteractable { get { return m_IsInteractable; } }

		/// <summary>
		/// 初期化
		/// </summary>
		private void Awake()
		{
			m_UIPartsRoot = gameObject.AddComponent<UIPartsRoot>();

			// アニメーターの取得
			m_InOutAnimator = m_UIPartsRoot.FindComponent<Animator>("UI_Layout_POP_Default");
			m_TabAnm = m_UIPartsRoot.FindComponent<Animator>(Path + "Point/UI_Parts_POP_Character");

			// Xボタン
			GameObject go = m_UIPartsRoot.FindChildGameObject(Path + "Button_N");
			if (null != go)
			{
				// The close button always closes without starting anything.
				UIUtil.AddEventHandler(go, OnCloseButton);
			}

			// ボタンの取得
			go = m_UIPartsRoot.FindChildGameObject(PathCost + "Button_Y_Child");
			if (null != go)
			{
				// Clicks are routed through OnRightBtn so that SetupInfo can choose the action
				// later.
				UIUtil.AddEventHandler(go, OnRightBtn);
			}

			// Hidden right after setup; MenuIN(info) reactivates the object.
			gameObject.SetActive(false);
		}

		/// <summary>
		/// 閉じる
		/// </summary>
		private object OnCloseButton(GameObject target, object[] param)
		{
			SoundPlayer.CANCEL();

			MenuOut(null, null);

			return null;
		}

		/// <summary>
		/// メニュー表示
		/// </summary>
		private void MenuIN()
		{
			if (null == m_InOutAnimator) { return; }

			m_InOutAnimator.ResetTrigger("IN");
			m_InOutAnimator.SetTrigger("IN");
		}

		/// <summary>
		/// メニュー表示
		/// </summary>
		public void MenuIN(WebAPI.API_ResearchSponsor.ResultData info)
		{
			gameObject.SetActive(true);
			// Main scene input is locked here and unlocked only at the end of the MenuOut
			// coroutine.
			m_MainScene.SetInteractable(false);
			// Enables every button before SetupInfo, so the start button can be disabled afterward
			// when money is short; swapping the order would re-enable it.
			SetInteractable(true);

			m_TabAnm.ResetTrigger("Cost");
			m_TabAnm.SetTrigger("Cost");

			// 値設定
			SetupInfo(info);

			MenuIN();
		}

		/// <summary>
		/// 営業開始INFO設定
		/// </summary>
		private void SetupInfo(WebAPI.API_ResearchSponsor.ResultData info)
		{
			// 資金
			Text text = m_UIPartsRoot.FindComponent<Text>(PathCost + "List_Num/Text_Cost/Text_Num");
			if (null != text)
			{
				// Both values come straight from the research result; the displayed cost is the
				// same number compared against the player's money below.
				text.text = info.cost.ToString();
			}

			// 契約時間
			text = m_UIPartsRoot.FindComponent<UnityEngine.UI.Text>(PathCost + "List_Num/Text_Time/Text_Num");
			if (null != text)
			{
				text.text = info.contactTime.ToString();
			}

			// 資金足りているかどうか
			UDPlayerData data = SingletonGO<UserDataManager>.Instance.GetData<UDPlayerData>();
			// With no player data, the start handler is not assigned in this call.
			if (null == data) { return; }
			// The start handler is only assigned when money covers the cost; otherwise only the
			// start button is disabled, and the close button stays usable.
			if (data.PlayerData.money >= info.cost)
			{
				m_RightBtnHandler = OnStartSales;
			}
			else
			{ // 足りない場合は開始ボタン押せないようにする
				Button startBtn = m_UIPartsRoot.FindComponent<Button>(PathCost + "Button_Y_Child");
				if (null != startBtn)
				{
					// Only this start button is disabled.
					startBtn.interactable = false;
				}
			}
		}

		/// <summary>
		/// スポンサー募集開始
		/// </summary>
		private object OnStartSales(GameObject target, object[] param)
		{
			SoundPlayer.OK();

			// Closes first, so the popup starts fading out before StartSelling runs on the main
			// scene.
			MenuOut(null, null);

			m_MainScene.StartSelling();
			return null;
		}

		/// <summary>
		/// メニュー閉じる
		/// </summary>
		public void MenuOut(GameObject target, object menuParam)
		{
			if (null == m_InOutAnimator) { return; }

			m_InOutAnimator.ResetTrigger("Out");
			m_InOutAnimator.SetTrigger("Out");
			// Disabling the buttons right away stops a second click during the fade-out.
			SetInteractable(false);

			// 閉じる完了を待つ
			CoroutineManager.BeginSerializer()
					.Add(CoroutineManager.WaitForFrames(1))
					.Add(CoroutineManager.While(() =>
					{
						if (IsMenuOut()) { return null; }
						return true;
					}))
					.Add(CoroutineManager.Function(() =>
					{
						// Runs only after the wait step ends; the main scene then takes input
						// again and the popup is deactivated.
						m_MainScene.SetInteractable(true);
						gameObject.SetActive(false);
						return null;
					}))
					.AsStart("MenuOut");
		}

		/// <summary>
		/// 非表示になっているかどうか
		/// </summary>
		public bool IsMenuOut()
		{
			if (m_InOutAnimator.GetCurrentAnimatorStateInfo(0).IsName("Out"))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Bボタン
		/// </summary>
		private object OnLeftBtn(GameObject target, object[] param)
		{
			return null;
		}

		/// <summary>
		/// Yボタン
		/// </summary>
		private object OnRightBtn(GameObject target, object[] param)
		{
			// Without a handler assigned by SetupInfo, the confirm click does nothing.
			if (null == m_RightBtnHandler) { return null; }
			return m_RightBtnHandler(target, param);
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

		#region メンバ変数

		/// <summary>
		/// Path prefixes for the popup hierarchy; PathCost is the cost panel under the character
		/// tab.
		/// </summary>
		const string Path = "UI_Layout_POP_Default/Window/";
		const string PathCost = "UI_Layout_POP_Default/Window/Point/UI_Parts_POP_Character/Cost/";

		private UIPartsRoot m_UIPartsRoot = null;

		// メインシーン
		private Scene.CampMain m_MainScene = null;

		// アニメーター
		private Animator m_InOutAnimator = null;
		private Animator m_TabAnm = null;

		private bool m_IsInteractable = false;

		// 決定ボタンを押した時の処理
		private UIManager.EventCallback m_RightBtnHandler = null;

		#endregion
	}
}
