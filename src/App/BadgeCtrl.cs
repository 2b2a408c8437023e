/*
 * Shows a count badge that polls a caller-supplied count getter every frame, writes the count into
 * the Window/Text label, and fades the badge in or out through the child Animator. Two flags gate
 * the fade. The menu flag is set by MenuIN and MenuOut. The private flag keeps the same trigger
 * from firing twice. OnEnable resets both flags.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Zenlavan;
using UnityEngine.Events;

namespace App
{
	public class BadgeCtrl : MonoBehaviour
	{
		/// <summary>使っているもの</summary>
		private UIPartsRoot m_UIPartsRoot;
		private bool m_IsMenuIn = true;
		private Animator m_Animator;
		
		private bool m_IsPrivateIn = false;
		private Text m_CountText;

		/// <summary>使っているもの</summary>
		private Func<int> m_CountGetter = null;

		public void SetCountGetter(Func<int> getter)
		{
			m_CountGetter = getter;
		}

		void Awake()
		{
			this.m_UIPartsRoot = base.gameObject.AddComponent<UIPartsRoot>();
			
			{
				Animator anm = transform.GetComponentInChildren<Animator>(true);
				if(null != anm)
				{
					this.m_Animator = anm;
				}
			}
			{
				Text text = m_UIPartsRoot.FindComponent<Text>("Window/Text");
				if(null != text)
				{
					m_CountText = text;
				}
			}
		}
		
		private void Update()
		{
			UpdateCount();
		}

		public void OnEnable()
		{
			m_IsMenuIn = true;
			m_IsPrivateIn = false;
		}

		public void MenuIN()
		{
			if (m_IsMenuIn)
			{
				return;
			}
			m_IsMenuIn = true;
		}
		public void MenuOut()
		{
			if (!m_IsMenuIn)
			{
				return;
			}
			m_IsMenuIn = false;
		}
		
		/// <summary>
		/// While the menu is out, this does nothing, so the badge keeps its current fade state.
		/// </summary>
		private void PrivateMenuIN()
		{
			if (!m_IsMenuIn)
			{
				return;
			}
			if (m_IsPrivateIn)
			{
				return;
			}
			m_Animator.ResetTrigger("Fade_IN");
			m_Animator.SetTrigger("Fade_IN");
			m_IsPrivateIn = true;
		}
		private void PrivateMenuOut()
		{
			if (!m_IsMenuIn)
			{
				return;
			}
			if (!m_IsPrivateIn)
			{
				return;
			}
			m_Animator.ResetTrigger("Fade_Out");
			m_Animator.SetTrigger("Fade_Out");
			m_IsPrivateIn = false;
		}

		private void UpdateCount()
		{
			if (null == m_CountGetter)
			{
				PrivateMenuOut();
				return;
			}
			if (null == m_CountText)
			{
				PrivateMenuOut();
				return;
			}
			int count = m_CountGetter();
			// A count of zero hides the badge and a negative count shows "!". A count above 99 is
			// clamped with a plus, so 150 shows "99+" and 99 shows "99".
			if (0 == count)
			{
				PrivateMenuOut();
				return;
			}
			if (count < 0)
			{
				m_CountText.text = "!";
			}
			else
			{
				bool overText = (99 < count);
				count = Math.Min(count, 99);
				m_CountText.text = count.ToString() + ((overText) ? "+" : string.Empty);
			}

			PrivateMenuIN();
		}
	}
}
