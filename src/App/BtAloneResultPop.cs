/*
 * Controls a popup with two result layouts that share one close handler. Awake wires both close
 * buttons and hides the object, and MenuIN shows it and plays the IN trigger. MenuOut plays Out,
 * waits until the animator leaves the POP_Out state, calls the callback stored by SetupList and
 * deactivates the object. m_IsMenuIn keeps IN and Out paired, while m_IsInteractable mirrors the
 * last state given to the buttons.
 */
using Zenlavan;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace App
{
	public class BtAloneResultPop : MonoBehaviour
	{
		private const string Path1 = "UI_Layout_TrainingResult1/";
		private const string Path2 = "UI_Layout_TrainingResult2/";

		public bool IsInteractable { get { return m_IsInteractable; } }

		#region UIParts

		private UIPartsRoot m_UIPartsRoot;	
		private bool m_IsInteractable = false;

		#endregion

		private void Awake()
		{
			m_UIPartsRoot = this.gameObject.AddComponent<UIPartsRoot>();

			// The true argument includes inactive children, so the animator is still found when
			// the object is inactive.
			Animator wk = m_UIPartsRoot.GetComponentInChildren<Animator>(true);
			if(null != wk) m_Animator = wk;

			GameObject wkGo = m_UIPartsRoot.FindChildGameObject(Path1 + "Window/Button_N");
			if(null != wkGo) UIUtil.AddEventHandler(wkGo, OnCloseButton, null);
			wkGo = m_UIPartsRoot.FindChildGameObject(Path2 + "Window/Button_N");
			if (null != wkGo) UIUtil.AddEventHandler(wkGo, OnCloseButton, null);

			// Deactivating here keeps the popup hidden until MenuIN activates it.
			this.gameObject.SetActive(false);
		}

		#region public

		/// <summary>
		/// インタラクティブ.
		/// </summary>
		public void SetInteractable(bool b)
		{
			if (null == m_UIPartsRoot) { return; }

			m_IsInteractable = b;

			m_UIPartsRoot.ApplyComponentAction<Button>((comp) =>
			{
				(comp as Button).interactable = b;
			}, false, true);
		}

		/// <summary>
		/// 即時InAnimをする
		/// </summary>
		public void MenuIN()
		{
			// Activation and enabling the buttons happen on every call; only the IN trigger is
			// skipped when the popup is already in.
			this.gameObject.SetActive(true);
			SetInteractable(true);
			if (m_IsMenuIn) { return; }

			m_Animator.ResetTrigger("IN");
			m_Animator.SetTrigger("IN");
			m_IsMenuIn = true;
		}

		/// <summary>
		/// 即時OutAnimをする
		/// </summary>
		public void MenuOut()
		{
			if (!m_IsMenuIn) { return; }

			m_Animator.ResetTrigger("Out");
			m_Animator.SetTrigger("Out");
			SetInteractable(false);
			m_IsMenuIn = false;
			// Out終了後にObjectを消す
			CoroutineManager.BeginSerializer()
				.Add(CoroutineManager.WaitForFrames(1), null)
				.Add(CoroutineManager.While(() => { if (IsMenuOut()) { return null; } return true; }, null), null)
				.Add(CoroutineManager.Function(() =>
				{
					// This runs after a one-frame wait that lets the animator enter POP_Out,
					// followed by a loop whose condition returns true while that state plays; a
					// throwing callback is logged, so the object is still deactivated.
					try
					{
						if (null != m_CBEnd) { m_CBEnd(); }
					}
					catch (Exception ex)
					{
						AppDebug.Debug.LogWarning(ex);
					}

					this.gameObject.SetActive(false);
					return null;
				}), null).AsStart("MenuOut");
		}

		/// <summary>
		/// アウトアニメが再生されていない場合はtrue
		/// </summary>
		/// <returns></returns>
		public bool IsMenuOut()
		{
			// Only layer 0 is checked, and the result is false only while that layer's current
			// state is POP_Out, so it is also true before Out has started.
			if (m_Animator.GetCurrentAnimatorStateInfo(0).IsName("POP_Out")) { return false; }
			return true;
		}

		#endregion

		#region Callback
		private System.Object OnCloseButton(GameObject target, object[] param)
		{		
			SoundPlayer.CANCEL();
			MenuOut();
			return null;
		}

		#endregion

		Animator m_Animator;
		bool m_IsMenuIn = false;

		#region ボタンコントロール

		public void SetupList(Character mainChr, Action cbEnd)
		{	
			// Only the end callback is kept; MenuOut invokes it after the out animation, whichever
			// close button started it.
			m_CBEnd = cbEnd;
		}		

		MstAward m_MstAward;
		GameObject m_TextRootGo;

		/// <summary>
		/// 終了時のコールバック
		/// </summary>
		private System.Action m_CBEnd;
		#endregion
	}
}
