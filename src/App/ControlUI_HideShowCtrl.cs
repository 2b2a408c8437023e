/*
 * Shows and hides the mobile control UI through CanvasGroups and the skill button Animator. Awake
 * starts two endless coroutines and caches panel objects by hierarchy path. OptionCheck keeps the
 * swipe camera in step with the config every 0.3 s. UpdateCheck sets the skill buttons' showType
 * from the main character's action state every 0.1 s. The four Show/Hide methods set m_ShowType
 * along with alpha and interactable on the group lists. Update turns the back button into a retire
 * call when no panel is open.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Zenlavan;

namespace App
{	public class ControlUI_HideShowCtrl : MonoBehaviour {

		//スマホの操作UIを隠します
		public List<CanvasGroup> m_AllUI;

		public List<CanvasGroup> m_BattleStartUI;		//戦闘開始前

		public List<CanvasGroup> m_DeadUI;				//死亡時

		public GameObject m_SwipeCamera;


		//特定のUIが開くと隠す
		private GameObject m_BimSelectObj;
		private GameObject m_BimStrengthenObj;
		private GameObject m_BimStrengthenTimer;
		private GameObject m_OpenCaseObj;
		private GameObject m_AllMapObj;
		private GameObject m_HomeButtonObj;
		private GameObject m_OPSettingObj;


		public CanvasGroup m_SkillButtons;
		/// <summary>
		/// -1 means hidden, 0 means all shown, 1 means battle start and 2 means dead; UpdateCheck
		/// restores the skill buttons only when the value is 0.
		/// </summary>
		private int m_ShowType = -1;
		private CharacterCore m_mainChr;

		void Awake () {

			StartCoroutine("OptionCheck");
			StartCoroutine("UpdateCheck");

			// These paths are relative to this object, while the home button and settings are
			// found under the parent's FrontCanvas.
			m_BimSelectObj = transform.Find("Type05/RightButtons/BimSelect_window/Select").gameObject;
			m_BimStrengthenObj = transform.Find("BimCustomizeSelect/Animation").gameObject;
			m_BimStrengthenTimer = transform.Find("StrengthenTimer").gameObject;
			m_OpenCaseObj = transform.Find("ReliefGoods_Root/Recovery").gameObject;
			m_AllMapObj = transform.Find("AllMapImage").gameObject;
			m_HomeButtonObj =  transform.parent.gameObject.transform.Find(
				"FrontCanvas/HomeButtonParent/HomeButton").gameObject;
			m_OPSettingObj = transform.parent.gameObject.transform.Find("FrontCanvas/Setting/SettingRoot").gameObject;

		}

		void GetMainChr() 
		{
			if (LocalSystem<CharacterManager>.Instance == null) {
				return;
			}
			GameObject tmp = LocalSystem<CharacterManager>.Instance.MainCharacter;
			if (tmp != null) {
				m_mainChr = tmp.GetComponent<CharacterCore>();
			}
		}

		IEnumerator OptionCheck()
		{
			while (true) {
				yield return new WaitForSeconds (0.3f);
				if (null != SingletonGO<ConfigManager>.Instance) {
					if (SingletonGO<ConfigManager>.Instance.IsSwipeCam ()) {
						// Calls SetActive only when the state differs from the config, not on
						// every poll.
						if (false == m_SwipeCamera.activeSelf) {
							m_SwipeCamera.SetActive (true);
						}
					} else {
						if (m_SwipeCamera.activeSelf) {
							m_SwipeCamera.SetActive (false);
						}
					}
				}
			}
		}
		/// <summary>
		/// Uiのアップデート
		/// </summary>
		IEnumerator UpdateCheck () 
		{
			while (true) {
				yield return new WaitForSeconds (0.1f);

				// メインキャラ情報を取得
				if (m_mainChr == null) {
					// コルーチン中なので次に持ち越し
					GetMainChr ();
					// continue waits another 0.1 s before trying again.
					continue;
				}

				if (m_mainChr.ActionState == CharacterCore.eActionState.STANDARD) {
					// 戦闘開始中でスキル表示が消えていたら復活
					if (m_ShowType == 0 && !m_SkillButtons.interactable) {
						m_SkillButtons.GetComponent<Animator> ().SetInteger ("showType", 1);
					}
				} else {
					// まだスキル表示が復活してなかったら消しておく
					if (m_SkillButtons.interactable) {
						// Outside STANDARD, buttons that are still interactable are sent showType
						// 0.
						m_SkillButtons.GetComponent<Animator> ().SetInteger ("showType", 0);
					}
				}
			}
		}
	
		//Viewを見せたり・隠す処理 コンテクストメニューを見えるように
		[ContextMenu("showAll")]
		public void ShowUIAll()
		{
			m_ShowType = 0;
			for ( int i = 0; i < m_AllUI.Count; i++ ){
				m_AllUI[i].alpha = 1;
				m_AllUI[i].interactable = true;
			}
			// 「ボタン類ｺﾝﾎﾟｰﾈﾝﾄ(ｽﾗｲﾄﾞ)」は別でやる
			m_SkillButtons.GetComponent<Animator>().SetInteger("showType", 2);
		}
		
		[ContextMenu("hideAll")]
		public void HideUIAll()
		{
			m_ShowType = -1;
			for (int i = 0; i < m_AllUI.Count; i++){
				m_AllUI[i].alpha = 0;
				m_AllUI[i].interactable = false;
			}
			// 「ボタン類ｺﾝﾎﾟｰﾈﾝﾄ(ｽﾗｲﾄﾞ)」は別でやる
			m_SkillButtons.GetComponent<Animator>().SetInteger("showType", -1);
			
		}
		
		[ContextMenu("showStart")]
		public void ShowStartUI()
		{
			m_ShowType = 1;
			int i = 0;
			// Everything is hidden first and the battle start groups are shown after, so a group
			// in both lists ends up visible.
			for (i = 0; i < m_AllUI.Count; i++){
				m_AllUI[i].alpha = 0;
				m_AllUI[i].interactable = false;
			}
			// 「ボタン類ｺﾝﾎﾟｰﾈﾝﾄ(ｽﾗｲﾄﾞ)」は別でやる
			m_SkillButtons.GetComponent<Animator>().SetInteger("showType", -1);
			
			for (i = 0; i < m_BattleStartUI.Count; i++){
				m_BattleStartUI[i].alpha = 1;
				m_BattleStartUI[i].interactable = true;
			}
		}

		[ContextMenu("showDead")]
		public void ShowDeadUI()
		{
			m_ShowType = 2;
			int i = 0;
			for (i = 0; i < m_AllUI.Count; i++){
				m_AllUI[i].alpha = 0;
				m_AllUI[i].interactable = false;
			}
			// 「ボタン類ｺﾝﾎﾟｰﾈﾝﾄ(ｽﾗｲﾄﾞ)」は別でやる
			m_SkillButtons.GetComponent<Animator>().SetInteger("showType", -1);
			// The dead groups are shown after the general hide, as in ShowStartUI.
			for (i = 0; i < m_DeadUI.Count; i++){
				m_DeadUI[i].alpha = 1;
				m_DeadUI[i].interactable = true;
			}
		}

		//※スマホ版では、Escキーを実装していません。
		void Update () {
			//表示しているViewを隠す
			if (null == m_HomeButtonObj) {
				return;
			}
			// The back button is handled only while the home button is active.
			if (m_HomeButtonObj.activeSelf == false) {
				return;
			}
			if (UIUtil.CheckBackButton ()) {

				if (null == m_BimSelectObj ||
				    null == m_BimStrengthenObj ||
				    	null == m_OpenCaseObj ||
				    null == m_AllMapObj ||
				    null == m_BimStrengthenTimer ||
				    null == m_OPSettingObj ) {
					return;
				}

				//BIM装備中画面が開いている
				//!か募集中画面が開いている
				//!意外の場合Screenを隠します

				if (m_BimSelectObj.activeSelf == false &&
					m_BimStrengthenObj.activeSelf == false &&
					m_OpenCaseObj.activeSelf == false 
					&& m_AllMapObj.activeSelf == false &&
				    m_BimStrengthenTimer.activeSelf == false &&
				    m_OPSettingObj.activeSelf == false) {

					if (null != m_OPSettingObj) {
						m_OPSettingObj.GetComponent<OptionSetting> ().OnRetire ();
					}
				}
			}
		}

	}
}
