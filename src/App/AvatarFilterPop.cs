/*
 * Lets the player filter avatar items with three toggle groups, rarity, parts and gender, which
 * Awake finds by numbered paths. Saved toggle states are kept per major parts type in three
 * dictionaries. SetToggleState loads them from a flat bool list, and GetFilterState flattens them
 * back in the same rarity, parts, gender order. SetupFilter copies a type's saved states onto the
 * toggles and calls FilterApply. FilterApply rebuilds FilterDic with one key per interactable
 * toggle that is on, and the IsValid methods test items against those keys. Applying saves the
 * toggles into the current type's state before closing; closing alone leaves the saved state
 * untouched.
 */
using UnityEngine;
using UIUtil = App.UIUtil;
using UnityEngine.UI;
using System.Collections.Generic;
using Zenlavan;

namespace App
{
	public class AvatarFilterPop : MonoBehaviour
	{
		#region member variable
		private Zenlavan.UIPartsRoot m_UIPartsRoot = null;
		private bool m_IsInteractable = false;
		private Animator m_PopAnim = null;
		private System.Action m_OutAct = null;
		private System.Action m_ApplyAct = null;
		/// <summary>
		/// Set by PopIn; it tells UpdateToggleState which type's saved lists to overwrite.
		/// </summary>
		private eMajorPartsType m_CurrentMajorPartsType = eMajorPartsType.NONE;
		private List<Toggle> m_RarityToggle = new List<Toggle>();
		private List<Toggle> m_PartsToggle = new List<Toggle>();
		private List<Toggle> m_GenderToggle = new List<Toggle>();
		/// <summary>
		/// Per major type, one bool per toggle slot. SetToggleState builds each list at the full
		/// group count, even if fewer toggles were found.
		/// </summary>
		private Dictionary<eMajorPartsType, List<bool>> m_RarityToggleState = new Dictionary<eMajorPartsType, List<bool>>();
		private Dictionary<eMajorPartsType, List<bool>> m_PartsToggleState = new Dictionary<eMajorPartsType, List<bool>>();
		private Dictionary<eMajorPartsType, List<bool>> m_GenderToggleState = new Dictionary<eMajorPartsType, List<bool>>();
		/// <summary>
		/// Only the keys matter; every value is null. A key is a filter type name plus a zero-based
		/// toggle index, such as "PARTS1".
		/// </summary>
		private Dictionary<string, object> m_FilterDic = new Dictionary<string, object>();
		/// <summary>
		/// These counts set how many numbered toggles Awake looks up. A missing toggle is skipped,
		/// so each later toggle moves down one index in its list and in the filter keys.
		/// </summary>
		private readonly int RARE_TOGGLE_NUM = 5;
		private readonly int PARTS_TOGGLE_NUM = 10;
		private readonly int GENDER_TOGGLE_NUM = 3;
		#endregion

		public enum eMajorPartsType
		{
			NONE, // 全体
			TOP, // 上半身アイテム
			BTM, // 下半身アイテム
			ACC, // 装飾品
		}
		/// <summary>
		/// Member names are used via ToString("G") as the key prefixes in FilterDic, so renaming
		/// one changes the keys.
		/// </summary>
		public enum eFilterType
		{
			RARITY,
			PARTS,
			GENDER,
		}
		/// <summary>
		/// IsValidParts compares a member's integer value directly with a parts toggle index, so
		/// TOP is toggle 0, BTM toggle 1, and so on.
		/// </summary>
		public enum ePartsType
		{
			TOP,
			BTM,
			HAIR,
			HEAD,
			NECK,
			ARM,
			WAIST,
			BACK,
			FLAG,
			OTHER,
		}

		#region property method
		public bool IsInteractable { get { return m_IsInteractable; } }
		public Dictionary<string, object> FilterDic { get { return m_FilterDic; } }
		#endregion

		#region private method
		private void Awake()
		{
			m_UIPartsRoot = gameObject.AddComponent<Zenlavan.UIPartsRoot>();
			Animator anim = m_UIPartsRoot.FindComponent<Animator>("UI_Layout_POP_Filter");
			if (anim != null)
			{
				m_PopAnim = anim;
			}
			GameObject closeButton = m_UIPartsRoot.FindChildGameObject("UI_Layout_POP_Filter/Window/Point/Filter/Button_N");
			if (closeButton != null)
			{
				// The handler is registered on every Button under the found object, not only the
				// object itself.
				Button[] buttons = closeButton.GetComponentsInChildren<Button>();
				UIUtil.AddEventHandler(buttons, OnCloseButton);
			}
			GameObject closeButton_N_child = m_UIPartsRoot.FindChildGameObject("UI_Layout_POP_Filter/Window/Point/Filter/Button_N_Child");
			if (closeButton_N_child != null)
			{
				Button[] buttons = closeButton_N_child.GetComponentsInChildren<Button>();
				UIUtil.AddEventHandler(buttons, OnCloseButton);
			}
			GameObject applyButton = m_UIPartsRoot.FindChildGameObject("UI_Layout_POP_Filter/Window/Point/Filter/Button_Y_Child");
			if (applyButton != null)
			{
				Button[] buttons = applyButton.GetComponentsInChildren<Button>();
				UIUtil.AddEventHandler(buttons, OnApplyButton);
			}
			GameObject allReleaseButton = m_UIPartsRoot.FindChildGameObject("UI_Layout_POP_Filter/Window/Point/Filter/Button_Select_Not");
			if (allReleaseButton != null)
			{
				Button[] buttons = allReleaseButton.GetComponentsInChildren<Button>();
				UIUtil.AddEventHandler(buttons, OnAllReleaseButton);
			}
			GameObject allSelectButton = m_UIPartsRoot.FindChildGameObject("UI_Layout_POP_Filter/Window/Point/Filter/Button_Select_All");
			if (allSelectButton != null)
			{
				Button[] buttons = allSelectButton.GetComponentsInChildren<Button>();
				UIUtil.AddEventHandler(buttons, OnAllSelectButton);
			}
			m_RarityToggle.Clear();
			for (int i = 0; i < RARE_TOGGLE_NUM; i++)
			{
				// Builds two-digit names from i + 1. For example, i = 0 gives "Filter_Rare_01".
				GameObject toggle = m_UIPartsRoot.FindChildGameObject("UI_Layout_POP_Filter/Window/Point/Filter/Rarity/" + "Filter_Rare_" + string.Format("{0:D2}", i + 1));
				if (toggle != null)
				{
					Toggle t = toggle.GetComponent<Toggle>();
					if (t != null)
					{
						m_RarityToggle.Add(t);
					}
				}
			}
			m_PartsToggle.Clear();
			for (int i = 0; i < PARTS_TOGGLE_NUM; i++)
			{
				GameObject toggle = m_UIPartsRoot.FindChildGameObject("UI_Layout_POP_Filter/Window/Point/Filter/Parts/" + "Filter_Parts_" + string.Format("{0:D2}", i + 1));
				if (toggle != null)
				{
					Toggle t = toggle.GetComponent<Toggle>();
					if (t != null)
					{
						m_PartsToggle.Add(t);
					}
				}
			}
			m_GenderToggle.Clear();
			for (int i = 0; i < GENDER_TOGGLE_NUM; i++)
			{
				GameObject toggle = m_UIPartsRoot.FindChildGameObject("UI_Layout_POP_Filter/Window/Point/Filter/Sex/" + "Filter_Sex_" + string.Format("{0:D2}", i + 1));
				if (toggle != null)
				{
					Toggle t = toggle.GetComponent<Toggle>();
					if (t != null)
					{
						m_GenderToggle.Add(t);
					}
				}
			}
		}

		public void SetInteractable(bool b)
		{
			if (null == m_UIPartsRoot)
			{
				return;
			}

			m_IsInteractable = b;

			// Only Button components change here; the filter toggles keep their own interactable
			// flags set by Setup.
			m_UIPartsRoot.ApplyComponentAction<Button>((comp) => { (comp as Button).interactable = b; });

		}

		public object OnCloseButton(GameObject target, object[] cbParams)
		{
			SoundPlayer.CANCEL();
			PopOut(false);
			return null;
		}

		public object OnApplyButton(GameObject target, object[] cbParams)
		{
			SoundPlayer.DECIDE();
			FilterApply();
			// FilterApply first rebuilds FilterDic from the toggles. UpdateToggleState then saves
			// the same toggles, and PopOut(true) runs the apply callback after the animation.
			UpdateToggleState();
			PopOut(true);
			return null;
		}
		public object OnAllReleaseButton(GameObject target, object[] cbParams)
		{
			SoundPlayer.OK();
			AllToggleChange(false);
			return null;
		}
		public object OnAllSelectButton(GameObject target, object[] cbParams)
		{
			SoundPlayer.OK();
			AllToggleChange(true);
			return null;
		}

		// アニメーションのセットアップ
		private void InAnim()
		{
			if (m_PopAnim != null)
			{
				m_PopAnim.ResetTrigger("Out");
				m_PopAnim.ResetTrigger("IN");
				m_PopAnim.SetTrigger("IN");
			}
		}
		private void OutAnim()
		{
			if (m_PopAnim != null)
			{
				m_PopAnim.ResetTrigger("IN");
				m_PopAnim.ResetTrigger("Out");
				m_PopAnim.SetTrigger("Out");
			}
		}
		/// <summary>
		/// Entries are consumed in order: the first 5 go to rarity, the next 10 to parts and the
		/// next 3 to gender. Missing entries default to true and extra ones are ignored. For
		/// example, 7 entries fill all rarity, parts 0 and 1, and leave the other parts and all
		/// gender true.
		/// </summary>
		public void SetToggleState(eMajorPartsType type, List<bool> state)
		{
			if (m_RarityToggleState.ContainsKey(type))
			{
				m_RarityToggleState[type].Clear();
			}
			else
			{
				m_RarityToggleState.Add(type, new List<bool>());
			}
			if (m_PartsToggleState.ContainsKey(type))
			{
				m_PartsToggleState[type].Clear();
			}
			else
			{
				m_PartsToggleState.Add(type, new List<bool>());
			}
			if (m_GenderToggleState.ContainsKey(type))
			{
				m_GenderToggleState[type].Clear();
			}
			else
			{
				m_GenderToggleState.Add(type, new List<bool>());
			}
			int cnt = 0;
			for (int i = 0; i < RARE_TOGGLE_NUM; i++)
			{
				if (cnt < state.Count)
				{
					m_RarityToggleState[type].Add(state[cnt]);
					cnt++;
				}
				else
				{
					m_RarityToggleState[type].Add(true);
				}
			}
			for (int i = 0; i < PARTS_TOGGLE_NUM; i++)
			{
				if (cnt < state.Count)
				{
					m_PartsToggleState[type].Add(state[cnt]);
					cnt++;
				}
				else
				{
					m_PartsToggleState[type].Add(true);
				}
			}
			for (int i = 0; i < GENDER_TOGGLE_NUM; i++)
			{
				if (cnt < state.Count)
				{
					m_GenderToggleState[type].Add(state[cnt]);
					cnt++;
				}
				else
				{
					m_GenderToggleState[type].Add(true);
				}
			}
		}
		/// <summary>
		/// The int is cast to eMajorPartsType. A value outside NONE to ACC matches no case, and
		/// nothing changes.
		/// </summary>
		public void Setup(int type)
		{
			switch ((eMajorPartsType)type)
			{
				case eMajorPartsType.NONE:
					{
						SetupNormal();
						break;
					}
				case eMajorPartsType.TOP:
					{
						SetupTop();
						break;
					}
				case eMajorPartsType.BTM:
					{
						SetupBtm();
						break;
					}
				case eMajorPartsType.ACC:
					{
						SetupAcc();
						break;
					}
			}
		}
		private void SetupNormal()
		{
			for (int i = 0; i < m_PartsToggle.Count; i++)
			{
				m_PartsToggle[i].interactable = true;
			}
			SetupFilter(eMajorPartsType.NONE);
		}
		/// <summary>
		/// Only parts toggle 0 (TOP) stays usable. The others are disabled, and their saved TOP
		/// state is forced false, so SetupFilter switches them off.
		/// </summary>
		private void SetupTop()
		{
			for (int i = 0; i < m_PartsToggle.Count; i++)
			{
				if (i == 0)
				{
					m_PartsToggle[i].interactable = true;
				}
				else
				{
					m_PartsToggle[i].interactable = false;
					if (m_PartsToggleState.ContainsKey(eMajorPartsType.TOP) && i < m_PartsToggleState[eMajorPartsType.TOP].Count)
					{
						m_PartsToggleState[eMajorPartsType.TOP][i] = false;
					}
				}
			}
			SetupFilter(eMajorPartsType.TOP);
		}
		/// <summary>
		/// Same as SetupTop, but only toggle 1 (BTM) stays usable.
		/// </summary>
		private void SetupBtm()
		{
			for (int i = 0; i < m_PartsToggle.Count; i++)
			{
				if (i == 1)
				{
					m_PartsToggle[i].interactable = true;
				}
				else
				{
					m_PartsToggle[i].interactable = false;
					if (m_PartsToggleState.ContainsKey(eMajorPartsType.BTM) && i < m_PartsToggleState[eMajorPartsType.BTM].Count)
					{
						m_PartsToggleState[eMajorPartsType.BTM][i] = false;
					}
				}
			}
			SetupFilter(eMajorPartsType.BTM);
		}
		private void SetupAcc()
		{
			for (int i = 0; i < m_PartsToggle.Count; i++)
			{
				m_PartsToggle[i].interactable = true;
			}
			SetupFilter(eMajorPartsType.ACC);
		}
		/// <summary>
		/// Returns without touching the toggles or FilterDic if any of the three state maps lacks
		/// the type. The previous filter then stays in effect.
		/// </summary>
		private void SetupFilter(eMajorPartsType type)
		{
			if (m_RarityToggleState.ContainsKey(type) == false)
			{
				return;
			}
			if (m_PartsToggleState.ContainsKey(type) == false)
			{
				return;
			}
			if (m_GenderToggleState.ContainsKey(type) == false)
			{
				return;
			}
			for (int i = 0; i < m_RarityToggle.Count; i++)
			{
				if (i >= m_RarityToggleState[type].Count)
				{
					break;
				}
				m_RarityToggle[i].isOn = m_RarityToggleState[type][i];
			}
			for (int i = 0; i < m_PartsToggle.Count; i++)
			{
				if (i >= m_PartsToggleState[type].Count)
				{
					break;
				}
				m_PartsToggle[i].isOn = m_PartsToggleState[type][i];
			}
			for (int i = 0; i < m_GenderToggle.Count; i++)
			{
				if (i >= m_GenderToggleState[type].Count)
				{
					break;
				}
				m_GenderToggle[i].isOn = m_GenderToggleState[type][i];
			}
			FilterApply();
		}

		public void PopIn(int majorPartsType, System.Action inAct = null, System.Action outAct = null, System.Action applyAct = null)
		{
			// PopIn does not call Setup, so toggle interactable flags stay as the last Setup call
			// left them.
			SetupFilter((eMajorPartsType)majorPartsType);
			m_CurrentMajorPartsType = (eMajorPartsType)majorPartsType;
			gameObject.SetActive(true);
			if (inAct != null)
			{
				inAct();
			}
			m_OutAct = outAct;
			m_ApplyAct = applyAct;
			InAnim();
			SetInteractable(true);
		}

		public void PopOut(bool isApply)
		{
			if (m_PopAnim == null)
			{
				return;
			}
			OutAnim();
			var builder = Zenlavan.CoroutineManager.BeginSerializer()
				// 開始を 1 フレーム遅らせる
				.Add(Zenlavan.CoroutineManager.WaitForFrames(1))
				// アウトアニメが終わってから（アウト状態になるのを 1 フレーム待ってから）
				.Add(Zenlavan.CoroutineManager.While(() =>
					{
						// アウトアニメが終わったかどうか
						if (IsMenuOut())
						{
							return null;
						}
						return true;
					})
				)
				.Add(Zenlavan.CoroutineManager.Function(() =>
					{
						// The out callback runs on both close and apply; the apply callback runs
						// only when isApply is true.
						if (m_OutAct != null)
						{
							m_OutAct();
						}
						if (isApply && m_ApplyAct != null)
						{
							m_ApplyAct();
						}
						SetInteractable(false);
						gameObject.SetActive(false);
						return null;
					})
				);
			builder.AsStart("PopOut");
		}

		private bool IsMenuOut()
		{
			if (m_PopAnim != null)
			{
				var state = m_PopAnim.GetCurrentAnimatorStateInfo(0);
				if (state.IsName("Out"))
				{
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Only interactable toggles change, so parts disabled for TOP or BTM stay off. FilterDic
		/// is not rebuilt until FilterApply runs.
		/// </summary>
		public void AllToggleChange(bool isSelect)
		{
			for (int i = 0; i < m_RarityToggle.Count; i++)
			{
				if (m_RarityToggle[i].interactable)
				{
					m_RarityToggle[i].isOn = isSelect;
				}
			}
			for (int i = 0; i < m_PartsToggle.Count; i++)
			{
				if (m_PartsToggle[i].interactable)
				{
					m_PartsToggle[i].isOn = isSelect;
				}
			}
			for (int i = 0; i < m_GenderToggle.Count; i++)
			{
				if (m_GenderToggle[i].interactable)
				{
					m_GenderToggle[i].isOn = isSelect;
				}
			}
		}
		/// <summary>
		/// For example, if rarity toggles 0 and 2 and usable parts toggle 0 are on, the keys are
		/// "RARITY0", "RARITY2" and "PARTS0". A disabled toggle never adds a key, even if it is on.
		/// </summary>
		public void FilterApply()
		{
			m_FilterDic.Clear();
			for (int i = 0; i < m_RarityToggle.Count; i++)
			{
				if (m_RarityToggle[i].interactable && m_RarityToggle[i].isOn)
				{
					m_FilterDic.Add(eFilterType.RARITY.ToString("G") + i, null);
				}
			}
			for (int i = 0; i < m_PartsToggle.Count; i++)
			{
				if (m_PartsToggle[i].interactable && m_PartsToggle[i].isOn)
				{
					m_FilterDic.Add(eFilterType.PARTS.ToString("G") + i, null);
				}
			}
			for (int i = 0; i < m_GenderToggle.Count; i++)
			{
				if (m_GenderToggle[i].interactable && m_GenderToggle[i].isOn)
				{
					m_FilterDic.Add(eFilterType.GENDER.ToString("G") + i, null);
				}
			}
		}
		/// <summary>
		/// Copies each toggle's isOn into the saved list for the current type. If that type was
		/// never given a state through SetToggleState, nothing is saved.
		/// </summary>
		private void UpdateToggleState()
		{
			if (m_RarityToggleState.ContainsKey(m_CurrentMajorPartsType) == false)
			{
				return;
			}
			if (m_PartsToggleState.ContainsKey(m_CurrentMajorPartsType) == false)
			{
				return;
			}
			if (m_GenderToggleState.ContainsKey(m_CurrentMajorPartsType) == false)
			{
				return;
			}
			for (int i = 0; i < m_RarityToggle.Count; i++)
			{
				if (i >= m_RarityToggleState[m_CurrentMajorPartsType].Count)
				{
					break;
				}
				m_RarityToggleState[m_CurrentMajorPartsType][i] = m_RarityToggle[i].isOn;
			}
			for (int i = 0; i < m_PartsToggle.Count; i++)
			{
				if (i >= m_PartsToggleState[m_CurrentMajorPartsType].Count)
				{
					break;
				}
				m_PartsToggleState[m_CurrentMajorPartsType][i] = m_PartsToggle[i].isOn;
			}
			for (int i = 0; i < m_GenderToggle.Count; i++)
			{
				if (i >= m_GenderToggleState[m_CurrentMajorPartsType].Count)
				{
					break;
				}
				m_GenderToggleState[m_CurrentMajorPartsType][i] = m_GenderToggle[i].isOn;
			}
		}
		/// <summary>
		/// Rarity is one-based, while toggle indexes are zero-based. For example, rarity 3 checks
		/// "RARITY2".
		/// </summary>
		public bool IsValidRarity(int rarity)
		{
			string key = eFilterType.RARITY.ToString("G") + (rarity - 1).ToString();
			if (m_FilterDic.ContainsKey(key))
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// The look slot is mapped to a parts index first. For example, slot 4 maps to ARM (5) and
		/// checks "PARTS5".
		/// </summary>
		public bool IsValidParts(int lookPartsNo)
		{
			int partsNo = GetPartsNoFromLookPartsNo(lookPartsNo);
			string key = eFilterType.PARTS.ToString("G") + partsNo.ToString();
			if (m_FilterDic.ContainsKey(key))
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// The gender's integer value is used directly as the gender toggle index.
		/// </summary>
		public bool IsValidGender(ChrDefine.eGender gender)
		{
			int genderNo = (int)gender;
			string key = eFilterType.GENDER.ToString("G") + genderNo.ToString();
			if (m_FilterDic.ContainsKey(key))
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// Slots 4 and 5 share ARM, and slots 6 and 7 share WAIST. Any other value outside 0 to 10
		/// falls to OTHER (9).
		/// </summary>
		public int GetPartsNoFromLookPartsNo(int lookPartsNo)
		{
			switch (lookPartsNo)
			{
				case 0:
					return (int)ePartsType.HAIR;
				case 1:
					return (int)ePartsType.HEAD;
				case 2:
					return (int)ePartsType.NECK;
				case 3:
					return (int)ePartsType.TOP;
				case 4:
				case 5:
					return (int)ePartsType.ARM;
				case 6:
				case 7:
					return (int)ePartsType.WAIST;
				case 8:
					return (int)ePartsType.BTM;
				case 9:
					return (int)ePartsType.BACK;
				case 10:
					return (int)ePartsType.FLAG;
				default:
					return (int)ePartsType.OTHER;
			}
		}
		/// <summary>
		/// Flattens the saved states in rarity, parts, gender order, matching what SetToggleState
		/// consumes, so the result can be passed back to it. It is empty for a type that was never
		/// set.
		/// </summary>
		public List<bool> GetFilterState(eMajorPartsType type)
		{
			List<bool> state = new List<bool>();

			if (m_RarityToggleState.ContainsKey(type))
			{
				for (int i = 0; i < m_RarityToggleState[type].Count; i++)
				{
					state.Add(m_RarityToggleState[type][i]);
				}
			}

			if (m_PartsToggleState.ContainsKey(type))
			{
				for (int i = 0; i < m_PartsToggleState[type].Count; i++)
				{
					state.Add(m_PartsToggleState[type][i]);
				}
			}
			
			if (m_GenderToggleState.ContainsKey(type))
			{
				for (int i = 0; i < m_GenderToggleState[type].Count; i++)
				{
					state.Add(m_GenderToggleState[type][i]);
				}
			}


			return state;
		}

		#endregion
	}
}
