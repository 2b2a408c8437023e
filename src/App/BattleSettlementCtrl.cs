/*
 * Drives a settlement popup. Awake finds the animators, wires the settle, abandon and close
 * buttons, and caches the labels. A caller fills the labels with SetInfo, then runs
 * ShowSettlementWindow until either choice button sets the select-end flag; IsSettlement tells
 * which one was pressed. ShowResultWindow then plays the result animation and waits for the close
 * button, and CloseSettlementWindow plays the window's exit. Each button handler disables every
 * Button and Toggle, so a press registers once, and ShowResultWindow turns them back on.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using Zenlavan;
using System.Collections.Generic;
using UnityEngine.Events;

namespace App
{
	public class BattleSettlementCtrl : MonoBehaviour
	{
		/// <summary>使っているもの</summary>
		private UIPartsRoot m_UIPartsRoot;

		private Animator m_WindowAnm;
		private Animator m_ResultWindowAnm;
		private Text m_AbandonText;
		private Text m_SettlementText;
		private Text m_ResultBpText;
		private Text m_GetChipText;

		/// <summary>
		/// Becomes true at the end of Awake, after every lookup has run. Any part not found is left
		/// null.
		/// </summary>
		public bool IsInit { get; set; } // Init

		private bool m_IsSelectEnd = false; // 終了確認
		public bool IsSelectEnd
		{
			get { return m_IsSelectEnd; }
		}
		private bool m_IsSettlement = false; // 精算するかどうか
		public bool IsSettlement
		{
			get { return m_IsSettlement; }
		}

		private bool m_IsClose = false;

		void Awake()
		{
			IsInit = false;
			m_IsSelectEnd = false;
			m_IsSettlement = false;
			m_IsClose = false;

			this.m_UIPartsRoot = base.gameObject.AddComponent<UIPartsRoot>();

			{
				Animator anm = m_UIPartsRoot.FindComponent<Animator>("UI_Layout_POP_Security");
				if(null != anm)
				{
					m_WindowAnm = anm;
				}
			}
			{
				Animator anm = m_UIPartsRoot.FindComponent<Animator>("UI_Layout_POP_Security/Window/Point/Set");
				if(null != anm)
				{
					m_ResultWindowAnm = anm;
				}
			}

			{
				GameObject go = m_UIPartsRoot.FindChildGameObject("UI_Layout_POP_Security/Window/Point/Set/Window_Select/Button_N_Child");
				if (null != go)
				{
					UIUtil.AddEventHandler(go, OnSettlementButton);
				}
			}

			{
				GameObject go = m_UIPartsRoot.FindChildGameObject("UI_Layout_POP_Security/Window/Point/Set/Window_Select/Button_Y_Child");
				if (null != go)
				{
					UIUtil.AddEventHandler(go, OnAbandonButton);
				}
			}
			{
				GameObject go = m_UIPartsRoot.FindChildGameObject("UI_Layout_POP_Security/Window/Point/Set/Window_Over/Button_Y_Child");
				if (null != go)
				{
					UIUtil.AddEventHandler(go, OnCloseButton);
				}
			}

			{
				Text text = m_UIPartsRoot.FindComponent<Text>("UI_Layout_POP_Security/Window/Point/Set/Window_Select/Button_Y_Child/Fade/Text");
				if (null != text)
				{
					m_AbandonText = text;
				}
			}
			{
				Text text = m_UIPartsRoot.FindComponent<Text>("UI_Layout_POP_Security/Window/Point/Set/Window_Select/Button_N_Child/Fade/Text");
				if (null != text)
				{
					m_SettlementText = text;
				}
			}

			{
				Text text = m_UIPartsRoot.FindComponent<Text>("UI_Layout_POP_Security/Window/Point/Set/Window_Over/Text_BP");
				if (null != text)
				{
					m_ResultBpText = text;
				}
			}
			{
				Text text = m_UIPartsRoot.FindComponent<Text>("UI_Layout_POP_Security/Window/Point/Set/Window_Over/Text_Tip");
				if (null != text)
				{
					m_GetChipText = text;
				}
			}

			IsInit = true;
		}

		public void SetInfo(int bp, int chip)
		{
			// The abandon button (Button_Y_Child) shows bp and the settle button (Button_N_Child)
			// shows chip, each formatted into a localized text from table 1000.
			m_AbandonText.text = string.Format(Utility.GetText(1000, "BtlResult_1"), bp);
			m_SettlementText.text = string.Format(Utility.GetText(1000, "BtlResult_2"), chip);
		}

		public void SetResultInfo(int bp, int chip)
		{
			// A bp of zero shows a localized text instead of the number. A nonzero chip gets a
			// leading plus, so chip 5 becomes "+5" while 0 stays "0".
			if (bp == 0)
			{
				m_ResultBpText.text = Utility.GetText(1000, "BtlResult_3");
			}
			else
			{
				m_ResultBpText.text = bp.ToString();
			}

			string chipStr;
			if (chip != 0)
			{
				chipStr = "+" + chip.ToString();
			}
			else
			{
				chipStr = chip.ToString();

			}

			m_GetChipText.text = string.Format(Utility.GetText(1000, "BtlResult_4"), chipStr);
		}

		public EnhancedEnumerator ShowSettlementWindow()
		{
			return _ShowSettlementWindow().AsEnhanced();
		}
		
		/// <summary>
		/// Starts the IN animation, then yields once per frame until a choice button sets the
		/// select-end flag. Only Awake clears that flag, so a second run ends at once.
		/// </summary>
		private IEnumerator _ShowSettlementWindow()
		{			
			WindowAnim(true);

			while (true)
			{
				if (m_IsSelectEnd)
					break;

				yield return null;
			}
		}

		public EnhancedEnumerator CloseSettlementWindow()
		{
			return _CloseSettlementWindow().AsEnhanced();
		}
		
		private IEnumerator _CloseSettlementWindow()
		{
			WindowAnim(false);

			while (true)
			{
				// Checks the base layer once: if it is in the POP_Out state, one extra frame is
				// yielded and the loop ends. A final frame is always yielded after that.
				AnimatorStateInfo info = m_WindowAnm.GetCurrentAnimatorStateInfo(0);
				if (info.IsName("POP_Out"))
				{
					yield return null;
				}
				break;
			}

			yield return null;
		}
		
		public void WindowAnim(bool active)
		{
			// Both triggers are cleared first, so a trigger left set by an earlier call cannot
			// fire a second transition.
			m_WindowAnm.ResetTrigger("IN");
			m_WindowAnm.ResetTrigger("Out");

			if (active)
			{
				m_WindowAnm.SetTrigger("IN");
			}
			else
			{
				m_WindowAnm.SetTrigger("Out");
			}
		}

		public EnhancedEnumerator ShowResultWindow()
		{
			return _ShowResultWindow().AsEnhanced();
		}
		private IEnumerator _ShowResultWindow()
		{
			m_ResultWindowAnm.ResetTrigger("Over");
			m_ResultWindowAnm.SetTrigger("Over");

			// Re-enables the buttons that the choice handler disabled, so the Window_Over close
			// button can be pressed.
			SetInteractable(true);

			while (true)
			{
				if (m_IsClose)
					break;

				yield return null;
			}
		}
		
		private System.Object OnAbandonButton(GameObject target, object[] param)
		{
			SoundPlayer.OK();

			m_IsSelectEnd = true;
			SetInteractable(false);

			return null;
		}
		private System.Object OnSettlementButton(GameObject target, object[] param)
		{
			SoundPlayer.OK();

			// Settling sets both flags, while abandoning sets only select-end and leaves
			// IsSettlement false.
			m_IsSettlement = true;
			m_IsSelectEnd = true;
			SetInteractable(false);
			
			return null;
		}
		private System.Object OnCloseButton(GameObject target, object[] param)
		{
			SoundPlayer.OK();

			m_IsClose = true;
			SetInteractable(false);
			
			return null;
		}

		/// <summary>ボタンの可否処理</summary>
		public void SetInteractable(bool b) {
			if (null == m_UIPartsRoot) {
				return;
			}
			m_UIPartsRoot.ApplyComponentAction<Button>(
			(Behaviour comp) => {
				(comp as Button).interactable = b;
			},
			withCache : false,
			includeInactive : true);
			m_UIPartsRoot.ApplyComponentAction<Toggle>(
			(Behaviour comp) => {
				(comp as Toggle).interactable = b;
			},
			withCache : false,
			includeInactive : true);
		}
	}
}
