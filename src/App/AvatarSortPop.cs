/*
 * Lets the player pick one of ten sort orders for each major parts type in a popup, then sorts
 * costume or avatar lists by the stored order. Awake collects the popup's buttons and one toggle
 * per eSortType value. PopIn checks the stored order's toggle, shows the popup and keeps the
 * callbacks. The apply button copies the checked toggle back into m_SortType before PopOut plays
 * the out animation and runs those callbacks. m_SortType is the only state the Sort overloads
 * read, so an order takes effect only once SetSortType has created an entry for that parts type.
 */
using Zenlavan;
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;

namespace App
{
	public class AvatarSortPop : MonoBehaviour {

		/// <summary>
		/// Each member's numeric value is both the index of its toggle in m_ToggleList and the
		/// value SetSortType stores; Num equals the count, 10, and is not a sort order itself.
		/// </summary>
		public enum eSortType : int {
			Rare_Down,		//レアリティ降順
			Rare_Up,		//レアリティ昇順
			Level_Down,		//レベル降順
			Level_Up,		//レベル昇順
			CP_Down,		//CP降順
			CP_Up,			//CP昇順
			Get_Down,		//入手降順
			Get_Up,			//入手昇順
			Ticket_Down,	//チケット降順
			Ticket_Up,		//チケット昇順
			Num,
		}

		public enum eMajorPartsType : int {
			NONE = 0,
			TOP = 1,	// トップス
			BTM = 2,	// ボトムス
			ACC = 3,	// アクセサリ
		}

		private UIPartsRoot m_UIPartsRoot;						// UI管理用クラス
		private bool m_IsInteractable;							// 選択処理有無フラグ
		public bool IsInteractable { get {	return m_IsInteractable; }	}
		private Animator m_PopAnim;
		private System.Action m_OutAct;
		private System.Action m_ApplyAct;
		private List<Toggle> m_ToggleList = new List<Toggle>();
		/// <summary>
		/// Matches m_ToggleList by index; a false entry makes that toggle non-interactable the next
		/// time SetupToggle runs.
		/// </summary>
		private List<bool> m_UseToggle = new List<bool>();
		private eMajorPartsType m_CurrentMajorPartsType;	//現在の大部位タイプ
		/// <summary>
		/// Holds the chosen order for each parts type; a type with no entry is left unsorted by
		/// both Sort overloads, and GetSortType reports 0 for it.
		/// </summary>
		private Dictionary<eMajorPartsType, eSortType> m_SortType = new Dictionary<eMajorPartsType, eSortType>();

		private void Awake()
		{
			m_UIPartsRoot = gameObject.AddComponent<UIPartsRoot>();
			Animator anim = m_UIPartsRoot.FindComponent<Animator>("UI_Layout_POP_Sort");
			if(anim != null)
			{
				m_PopAnim = anim;
			}
			GameObject obj = m_UIPartsRoot.FindChildGameObject("UI_Layout_POP_Sort/Window/Point/Sort/Button_N");
			if (obj != null) {
				Button[] btn = obj.GetComponentsInChildren<Button> ();
				UIUtil.AddEventHandler (btn, OnCloseButton);
			}
			obj = m_UIPartsRoot.FindChildGameObject("UI_Layout_POP_Sort/Window/Point/Sort/Button_N_Child");
			if (obj != null) {
				Button[] btn = obj.GetComponentsInChildren<Button> ();
				UIUtil.AddEventHandler (btn, OnCloseButton);
			}
			obj = m_UIPartsRoot.FindChildGameObject("UI_Layout_POP_Sort/Window/Point/Sort/Button_Y_Child");
			if (obj != null) {
				Button[] btn = obj.GetComponentsInChildren<Button> ();
				UIUtil.AddEventHandler (btn, OnApplyButton);
			}
			m_ToggleList.Clear ();
			m_UseToggle.Clear();
			// Each toggle is looked up by its enum member's name, so CP_Down is found under
			// "Toggle/Sort_CP_Down"; a toggle that is not found is simply not added.
			for (int i = 0; i < (int)eSortType.Num; i++) {
				obj = m_UIPartsRoot.FindChildGameObject ("UI_Layout_POP_Sort/Window/Point/Sort/Toggle/Sort_" + ((eSortType)i).ToString ("G"));
				if (obj != null) {
					Toggle tgl = obj.GetComponent<Toggle> ();
					if (tgl != null) {
						m_ToggleList.Add (tgl);
						m_UseToggle.Add (true);
					}
				}
			}
		}

		/// <summary>選択有無設定処理</summary>
		public void SetInteractable(bool b)
		{
			if (null == m_UIPartsRoot) { return; }
			m_IsInteractable = b;
			// Applies to every Button under the UI root, including the close and apply buttons, so
			// a non-interactable popup ignores all presses.
			m_UIPartsRoot.ApplyComponentAction<Button>(comp => (comp as Button).interactable = b);
		}

		public object OnCloseButton(GameObject target, object[] cbParams)
		{
			SoundPlayer.CANCEL ();
			PopOut (false);
			return null;
		}
		public object OnApplyButton(GameObject target, object[] cbParams)
		{
			SoundPlayer.DECIDE ();
			// The selection is stored before PopOut, so the apply callback that PopOut runs at the
			// end already sees the new order.
			SortApply ();
			PopOut (true);
			return null;
		}

		private void InAnim(){
			if(m_PopAnim != null)
			{
				// Both triggers are reset before one is set, so a trigger left pending from an
				// earlier transition cannot also fire.
				m_PopAnim.ResetTrigger("Out");
				m_PopAnim.ResetTrigger("IN");
				m_PopAnim.SetTrigger("IN");
			}
		}

		private void OutAnim(){
			if(m_PopAnim != null){
				m_PopAnim.ResetTrigger("IN");
				m_PopAnim.ResetTrigger("Out");
				m_PopAnim.SetTrigger("Out");
			}
		}

		/// <summary>ソートタイプ設定</summary>
		public void SetSortType(eMajorPartsType type, int selectNo){
			// Adds or overwrites the entry. selectNo is cast without a check, so callers pass 0 to
			// 9; for example, SetSortType(TOP, 4) stores CP_Down.
			if (m_SortType.ContainsKey (type)) {
				m_SortType [type] = (eSortType)selectNo;
			} else {
				m_SortType.Add (type, (eSortType)selectNo);
			}
		}
		/// <summary>セットアップ（保持しているソートタイプを選択状態に）</summary>
		public void Setup(eMajorPartsType type){
			// Toggle interactability is refreshed even when the type has no stored order; in that
			// case the toggles keep their current isOn state.
			SetupToggle ();
			if (!m_SortType.ContainsKey (type)) {
				return;
			}
			for (int i = 0; i < m_ToggleList.Count; i++) {
				// Only the toggle whose index equals the stored order is switched on, and every
				// other toggle is switched off.
				m_ToggleList [i].isOn = i == (int)m_SortType [type]; 
			}
		}
		/// <summary>ポップアップ表示</summary>
		public void PopIn(int majorPartsType, System.Action inAct = null, System.Action outAct = null, System.Action applyAct = null){
			// The callbacks are stored before the in animation starts, so a later PopOut uses this
			// call's outAct and applyAct.
			Setup ((eMajorPartsType)majorPartsType);
			m_CurrentMajorPartsType = (eMajorPartsType)majorPartsType;
			gameObject.SetActive (true);
			if (inAct != null) {
				inAct ();
			}
			m_OutAct = outAct;
			m_ApplyAct = applyAct;
			InAnim ();
			SetInteractable (true);
		}
		/// <summary>ポップアップ非表示</summary>
		public void PopOut(bool isApply){
			// With no animator PopOut returns at once, so the popup stays active and neither
			// callback runs.
			if (m_PopAnim == null) {
				return;
			}
			OutAnim ();
			// Waits one frame after the Out trigger, then polls until IsMenuOut is true, and only
			// then runs the callbacks and hides the popup.
			CoroutineManager.BeginSerializer ().Add (
				CoroutineManager.WaitForFrames (1)
			).Add (
				CoroutineManager.While (() => IsMenuOut () ? null : (object)true)
			).Add (
				CoroutineManager.Function (() =>
				{
					if (m_OutAct != null) {
						m_OutAct ();
					}
					// outAct runs on every close, and applyAct only after the apply button; both
					// run before the object is deactivated.
					if (isApply && m_ApplyAct != null) {
						m_ApplyAct ();
					}
					SetInteractable (false);
					gameObject.SetActive (false);
					return null;
				})
			).AsStart ("PopOut");
		}

		private bool IsMenuOut(){
			if (m_PopAnim != null) {
				// Returns false only while the base layer's current state is named "Out".
				if (m_PopAnim.GetCurrentAnimatorStateInfo (0).IsName ("Out")) {
					return false;
				}
			}
			return true;
		}
		/// <summary>使用トグルセットアップ</summary>
		public void SetUseToggle(int type, bool b){
			// Indices at or past the number of toggles found in Awake are ignored.
			if (type >= m_UseToggle.Count) {
				return;
			}
			m_UseToggle [type] = b;
		}
		/// <summary>トグルセットアップ</summary>
		private void SetupToggle(){
			for (int i = 0; i < m_ToggleList.Count; i++) {
				if (i >= m_UseToggle.Count) {
					break;
				}
				m_ToggleList [i].interactable = m_UseToggle [i]; 
			}
		}
		/// <summary>ソートタイプ保持</summary>
		public void SortApply(){
			// A parts type with no entry from SetSortType does not get one here, so applying
			// changes nothing for it; if no toggle is on, the stored order is kept.
			if (!m_SortType.ContainsKey (m_CurrentMajorPartsType)) {
				return;
			}
			for (int i = 0; i < m_ToggleList.Count; i++) {
				// If several toggles are on, the highest index wins, because later matches
				// overwrite earlier ones.
				if (m_ToggleList[i].isOn) {
					m_SortType [m_CurrentMajorPartsType] = (eSortType)i;
				}
			}
		}

		//装備枠用

		/// <summary>doc.listソート</summary>
		public void Sort(List<CostumeData> list, int majorPartsType = 0){
			// majorPartsType is cast to eMajorPartsType, so the default 0 looks up the entry for
			// NONE.
			if (!m_SortType.ContainsKey ((eMajorPartsType)majorPartsType)) {
				return;
			}
			switch (m_SortType [(eMajorPartsType)majorPartsType]) {
			case eSortType.Rare_Down:	SortRarity (list, true);	break;
			case eSortType.Rare_Up:		SortRarity (list, false);	break;
			case eSortType.Level_Down:	SortLevel (list, true);		break;
			case eSortType.Level_Up:	SortLevel (list, false);	break;
			case eSortType.CP_Down:		SortCP (list, true);		break;
			case eSortType.CP_Up:		SortCP (list, false);		break;
			case eSortType.Get_Down:	SortGetNew (list, true);	break;
			case eSortType.Get_Up:		SortGetNew (list, false);	break;
			case eSortType.Ticket_Down:	SortTicket (list, true);	break;
			case eSortType.Ticket_Up:	SortTicket (list, false);	break;
			}
		}

		/// <summary>doc.listソート（レアリティ基準）</summary>
		public void SortRarity(List<CostumeData> list, bool isDown){
			if (list == null) {
				return;
			}
			list.Sort(delegate(CostumeData a, CostumeData b) {
				// When isDown is true the larger value comes first: rarity 5 against 3 gives 3 - 5
				// = -2, so the 5 sorts ahead.
				if (a.rariry != b.rariry) {
					if(isDown) {
						return b.rariry - a.rariry;
					}
					else {
						return a.rariry - b.rariry;
					}
				}
				// Ties fall to ascending masterId as String.Compare orders it, then to higher
				// level and higher exp, whatever isDown is.
				if (!a.masterId.Equals(b.masterId)) {
					return String.Compare(a.masterId, b.masterId);
				}
				if (a.level != b.level) { return b.level - a.level; }
				if (a.exp != b.exp) { return b.exp - a.exp; }
				return 0;
			});
		}
		/// <summary>doc.listソート（レベル基準）</summary>
		public void SortLevel(List<CostumeData> list, bool isDown){
			if (list == null) {
				return;
			}
			list.Sort(delegate(CostumeData a, CostumeData b) {
				// Level and then exp both follow isDown; rarity and masterId break the remaining
				// ties in a fixed direction.
				if (a.level != b.level) {
					if(isDown){
						return b.level - a.level;
					}
					else {
						return a.level - b.level;
					}
				}
				if (a.exp != b.exp) {
					if(isDown){
						return b.exp - a.exp;
					}
					else {
						return a.exp - b.exp;
					}
				}
				if (a.rariry != b.rariry) { return b.rariry - a.rariry; }
				if (!a.masterId.Equals(b.masterId)) {
					return String.Compare(a.masterId, b.masterId);
				}
				return 0;
			});
		}
		/// <summary>doc.listソート（CP基準）</summary>
		public void SortCP(List<CostumeData> list, bool isDown){
			if (list == null) {
				return;
			}
			list.Sort(delegate(CostumeData a, CostumeData b) {
				if (a.cp != b.cp) {
					if(isDown){
						return b.cp - a.cp;
					}
					else {
						return a.cp - b.cp;
					}
				}
				if (a.rariry != b.rariry) { return b.rariry - a.rariry; }
				if (!a.masterId.Equals(b.masterId)) {
					return String.Compare(a.masterId, b.masterId);
				}
				if (a.level != b.level) { return b.level - a.level; }
				if (a.exp != b.exp) { return b.exp - a.exp; }
				return 0;
			});
		}
		/// <summary>doc.listソート（入手基準）</summary>
		public void SortGetNew(List<CostumeData> list, bool isDown){
			if (list == null) {
				return;
			}
			list.Sort(delegate(CostumeData a, CostumeData b) {
				// Only costumeId is compared, with higher ids first when isDown is true; items
				// with equal ids may end up in any order, since List.Sort is not stable.
				if (a.costumeId != b.costumeId) {
					if(isDown){
						return b.costumeId - a.costumeId;
					}
					else {
						return a.costumeId - b.costumeId;
					}
				}
				return 0;
			});
		}
		/// <summary>doc.listソート（チケット基準）</summary>
		public void SortTicket(List<CostumeData> list, bool isDown){
			if (list == null) {
				return;
			}
			list.Sort(delegate(CostumeData a, CostumeData b) {
				// Compares the exchangeRt read through each item's m_MstAvatar, then falls back to
				// the same fixed tie-breakers as the CP order.
				if (a.m_MstAvatar.exchangeRt != b.m_MstAvatar.exchangeRt) {
					if(isDown){
						return b.m_MstAvatar.exchangeRt - a.m_MstAvatar.exchangeRt;
					}
					else {
						return a.m_MstAvatar.exchangeRt - b.m_MstAvatar.exchangeRt;
					}
				}
				if (a.rariry != b.rariry) { return b.rariry - a.rariry; }
				if (!a.masterId.Equals(b.masterId)) {
					return String.Compare(a.masterId, b.masterId);
				}
				if (a.level != b.level) { return b.level - a.level; }
				if (a.exp != b.exp) { return b.exp - a.exp; }
				return 0;
			});
		}

		//交換所用

		/// <summary>doc.listソート</summary>
		public void Sort(List<AvatarParam> list, int majorPartsType = 0){
			if (!m_SortType.ContainsKey ((eMajorPartsType)majorPartsType)) {
				return;
			}
			// Only the rarity, CP and ticket orders are handled for AvatarParam lists; with any
			// other stored order the list is left as it is.
			switch (m_SortType [(eMajorPartsType)majorPartsType]) {
			case eSortType.Rare_Down:	SortRarity (list, true);	break;
			case eSortType.Rare_Up:		SortRarity (list, false);	break;
			case eSortType.CP_Down:		SortCP (list, true);		break;
			case eSortType.CP_Up:		SortCP (list, false);		break;
			case eSortType.Ticket_Down:	SortTicket (list, true);	break;
			case eSortType.Ticket_Up:	SortTicket (list, false);	break;
			}
		}

		/// <summary>doc.listソート（レアリティ基準）</summary>
		public void SortRarity(List<AvatarParam> list, bool isDown){
			if (list == null) {
				return;
			}
			list.Sort(delegate(AvatarParam a, AvatarParam b) {
				if (a.rarity != b.rarity) {
					if(isDown) {
						return b.rarity - a.rarity;
					}
					else {
						return a.rarity - b.rarity;
					}
				}
				// Items of equal rarity are ordered by ascending index, as String.Compare orders
				// it.
				if (!a.index.Equals(b.index)) {
					return String.Compare(a.index, b.index);
				}
				return 0;
			});
		}
		/// <summary>doc.listソート（CP基準）</summary>
		public void SortCP(List<AvatarParam> list, bool isDown){
			if (list == null) {
				return;
			}
			list.Sort(delegate(AvatarParam a, AvatarParam b) {
				// CP for avatar parameters is read from cpDefault, and ties fall to higher rarity
				// and then to index.
				if (a.cpDefault != b.cpDefault) {
					if(isDown){
						return b.cpDefault - a.cpDefault;
					}
					else {
						return a.cpDefault - b.cpDefault;
					}
				}
				if (a.rarity != b.rarity) { return b.rarity - a.rarity; }
				if (!a.index.Equals(b.index)) {
					return String.Compare(a.index, b.index);
				}
				return 0;
			});
		}
		/// <summary>doc.listソート（チケット基準）</summary>
		public void SortTicket(List<AvatarParam> list, bool isDown){
			if (list == null) {
				return;
			}
			list.Sort(delegate(AvatarParam a, AvatarParam b) {
				if (a.exchangeRt != b.exchangeRt) {
					if(isDown){
						return b.exchangeRt - a.exchangeRt;
					}
					else {
						return a.exchangeRt - b.exchangeRt;
					}
				}
				if (a.rarity != b.rarity) { return b.rarity - a.rarity; }
				if (!a.index.Equals(b.index)) {
					return String.Compare(a.index, b.index);
				}
				return 0;
			});
		}

		/// <summary>現在保持しているソートタイプを取得</summary>
		public int GetSortType(eMajorPartsType type){
			// Returns 0, the value of Rare_Down, when the type has no stored order.
			int selectNo = 0;
			if (m_SortType.ContainsKey (type)) {
				selectNo = (int)m_SortType [type];
			}
			return selectNo;
		}
	}
}
