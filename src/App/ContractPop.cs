/*
 * Shows the result of a sponsor contract request. On success it opens a popup with the sponsor's
 * icon and name and plays a navigator voice chosen by rarity; on failure it shows a one-button
 * dialog instead. While the popup is open the main scene is non-interactable. Closing plays the
 * out animation and re-enables the main scene once the animator has left its "Out" state.
 * SetMainScene and SetHomeScene must be called before MenuIN, since both result paths use those
 * scenes.
 */
using UnityEngine;
using UnityEngine.UI;

using Zenlavan;

using App.Scene;
using App.WebAPI;

namespace App
{
	public class ContractPop : MonoBehaviour {

		private UIPartsRoot m_UIPartsRoot;              // UI管理用クラス
		private CampMain m_MainScene;
		private Home m_HomeScene;
		private Animator m_InOutAnimator;
		private IconSetter m_SponsorIcon;
		private MstSponsor m_MstSponsor;

		private bool m_IsInteractable;              // 選択処理有無フラグ
		public bool IsInteractable{  get{ return m_IsInteractable; } }

		private const string Path = "UI_Layout_POP_Contract/Window/";

		public void SetHomeScene(Home home){
			m_HomeScene = home;
		}
			
		public void SetMainScene(CampMain main){
			m_MainScene = main;
		}

		private void Awake()
		{
			m_UIPartsRoot = gameObject.AddComponent<UIPartsRoot>();

			m_InOutAnimator = m_UIPartsRoot.FindComponent<Animator>("UI_Layout_POP_Contract");

			{
				GameObject obj = m_UIPartsRoot.FindChildGameObject("UI_Layout_POP_Contract/Window/Button_N");
				if(obj != null)
				{
					UIUtil.AddEventHandler(obj, OnCloseButton);
				}
			}

			{
				GameObject obj = m_UIPartsRoot.FindChildGameObject("UI_Layout_POP_Contract/Window/Point/Contract/Button_Y_Child");
				if(obj != null)
				{
					// The confirm button closes the popup the same way the close button does.
					UIUtil.AddEventHandler(obj, OnCloseButton);
				}
			}

			//契約したスポンサーの表示
			{
				GameObject obj = m_UIPartsRoot.FindChildGameObject("UI_Layout_POP_Contract/Window/Point/Contract/Icon_Sponsor");
				if (null != obj) {
					m_SponsorIcon = obj.AddComponent<IconSetter> ();
				}
			}
			m_MstSponsor = MasterDataManager.Instance.GetAccessObject<MstSponsor> ();

			// The popup starts hidden until MenuIN activates it for a successful result.
			gameObject.SetActive (false);
		}

		private void MenuIN()
		{
			if(null == m_InOutAnimator) return;
			m_InOutAnimator.ResetTrigger("IN");
			m_InOutAnimator.SetTrigger("IN");
		}
			
		public void MenuIN(API_ContractSponsor.ResultData result)
		{
			// On failure the popup is never activated. The dialog's callback re-enables the main
			// scene. The failure voice plays even when the sponsor is unknown and no dialog
			// appears.
			if (result.result != API_ContractSponsor.Result.OK) {
				SponsorInfo info = m_MstSponsor.GetSponsorInfo (result.sponsorId);
				if (info != null) {
					string format = Utility.GetText ((int)eTextID.DailyDungeon, "ContractFailure");
					CmnDialogUtil.CreateOneButton (
						string.Format (format, info.sponsorName),
						0,
						"Close",
						(dlg,cbType,cbparam)=>{
							m_MainScene.SetInteractable(true);
							return null;
						}
					);
				}
				m_HomeScene.PlayNaviVoice ("NH_0022");
				return;
			}

			gameObject.SetActive(true);
			// The main scene's input is turned off while this popup's buttons are turned on, so
			// only the popup takes presses.
			m_MainScene.SetInteractable(false);
			SetInteractable(true);
			SetupInfo (result);
			MenuIN ();

			if (result.result == API_ContractSponsor.Result.OK) {
				SponsorInfo info = m_MstSponsor.GetSponsorInfo (result.sponsorId);
				if (info != null) {
					// Only rarities strictly above ePlatinum get NH_0021; ePlatinum itself and
					// lower rarities get NH_0020.
					if (info.rarity > (int)eQuestRarity.ePlatinum) {	//プラチナ以上のレアリティ
						m_HomeScene.PlayNaviVoice ("NH_0021");
					} else {	//ゴールド以下
						m_HomeScene.PlayNaviVoice("NH_0020");
					}
				}
			}
		}

		public void MenuOut(GameObject target, object menuParam){
			// With no animator this returns before disabling the buttons, so the popup stays open.
			if(null == m_InOutAnimator) return;
			m_InOutAnimator.ResetTrigger("Out");
			m_InOutAnimator.SetTrigger("Out");
			SetInteractable(false);
			CoroutineManager.BeginSerializer().Add(
				CoroutineManager.WaitForFrames(1)
			).Add(
				CoroutineManager.While(() => IsMenuOut() ? null : (object)true)
			).Add(
				CoroutineManager.Function(() =>
				{
					m_MainScene.SetInteractable(true);
					gameObject.SetActive(false);
					return null;
				})
			).AsStart("MenuOut");
		}

		public bool IsMenuOut()
		{
			// There is no null check here; MenuOut starts the polling chain only after confirming
			// the animator exists.
			if(m_InOutAnimator.GetCurrentAnimatorStateInfo(0).IsName("Out"))
			{
				return false;
			}
			return true;
		}

		private object OnCloseButton(GameObject target, object[] param)
		{
			SoundPlayer.CANCEL();
			MenuOut(null, null);
			return null;
		}

		/// <summary> 選択有無設定処理 </summary>
		public void SetInteractable(bool b)
		{
			if(null == m_UIPartsRoot) { return; }
			m_IsInteractable = b;
			m_UIPartsRoot.ApplyComponentAction<Button>( comp => (comp as Button).interactable = b );
		}

		private void SetupInfo(API_ContractSponsor.ResultData data){
			SponsorInfo info = m_MstSponsor.GetSponsorInfo (data.sponsorId);
			if (info != null) {
				Text txt = m_UIPartsRoot.FindComponent<Text> ("UI_Layout_POP_Contract/Window/Point/Contract/Text");
				// The icon and text are filled only for a successful result with a known sponsor,
				// and the icon object is reactivated if it was hidden.
				if (data.result == API_ContractSponsor.Result.OK) {
					if (null != m_SponsorIcon) {
						if (!m_SponsorIcon.gameObject.activeSelf) {
							m_SponsorIcon.gameObject.SetActive (true);
						}
						m_SponsorIcon.ReqIcon (info.iconName, TexUIDefine.SponsorIconPath);
					}
					if (null != txt) {
						txt.text = string.Format (Utility.GetText ((int)eTextID.DailyDungeon, "ContractSuccess"), info.sponsorName);
					}
				}
			}
		}
	}
}
