/*
 * Keeps a registry of post effect components, at most one per exact runtime type, plus per-type
 * support flags that can be set before or after a component is registered. AddData registers and
 * enables or disables a component, and forces it into the not-supported state if its type was
 * marked unsupported. SetSupported records the flag and passes it on to an already registered
 * component. Update drops entries that have become null, and ClearAll empties both collections.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Zenlavan;

namespace App
{
	/// <summary>
	/// PostEffectに登録されている参照のnullチェック
	/// </summary>
	public class PostEffectManager : SingletonGO<PostEffectManager>
	{
		///==========================================================================
		/// <summary>
		/// 現在の参照リスト
		/// </summary>
		private List<PostEffects> m_PostEffects = new List<PostEffects>();
		/// <summary>
		/// Support flags keyed by type; a type with no entry counts as supported.
		/// </summary>
		private Dictionary<Type, Info> m_InfoDic = new Dictionary<Type, Info>();

		///==========================================================================
		/// <summary>
		/// 更新
		/// </summary>
		private void Update()
		{
			int i = 0;
			// The index advances only when nothing was removed, so the element shifted into slot i
			// is checked next; e.g. [A, null, null, B] ends as [A, B].
			while ( i<m_PostEffects.Count )
			{
				PostEffects data = m_PostEffects[i];
				if ( null == data )
				{
					m_PostEffects.RemoveAt(i);
				}
				else
				{
					i++;
				}
			}
		}

		///==========================================================================
		/// <summary>
		/// 全破棄
		/// </summary>
		public void ClearAll()
		{
			m_PostEffects.Clear();
			m_InfoDic.Clear();
		}

		///==========================================================================
		/// <summary>
		/// 情報の所持
		/// </summary>
		/// <returns><c>true</c>, if contain was detareged, <c>false</c> otherwise.</returns>
		/// <param name="type">Type.</param>
		public bool Contain( System.Type type )
		{
			PostEffects data = GetData(type);
			return null != data;
		}

		/// <summary>
		/// 取得-----------------------------------
		/// <summary>
		/// <returns>The data.</returns>
		/// <param name="type">Type.</param>
		public PostEffects GetData(System.Type type)
		{
			for ( int i=0; i<m_PostEffects.Count; i++ )
			{
				PostEffects data = m_PostEffects[i];
				if ( null == data )
				{
					continue;
				}
				
				// Exact type match: asking for a base type does not return a subclass instance,
				// and the first match wins.
				if ( data.GetType() == type )
				{
					return data;
				}
			}
			return null;
		}

		/// <summary>
		/// データ取得
		/// </summary>
		/// <returns>The data.</returns>
		public TEft GetData<TEft>() where TEft : PostEffects
		{
			Type t = typeof(TEft);
			return GetData(t) as TEft;
		}

		///==========================================================================
		/// <summary>
		/// データ追加
		/// </summary>
		/// <param name="type">Type.</param>
		/// <param name="postEffect">Post effect.</param>
		/// <param name="isAwake">If set to <c>true</c> is awake.</param>
		public void AddData( System.Type type, PostEffects postEffect, bool isAwake = true )
		{
			// A second registration for the same type is ignored with a warning, leaving the first
			// component and its enabled state unchanged.
			if ( Contain(type) )
			{
				AppDebug.DebugLog.PrintWarning(string.Empty, "Already registered : {0}", type);
				return;
			}

			m_PostEffects.Add( postEffect );
			postEffect.enabled = isAwake;

			if ( false == IsSupported(type) )
			{
				postEffect.SetForceNotSupported(true);
			}
		}


		///==========================================================================
		/// <summary>
		/// サポート状態
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		public bool IsSupported( System.Type type )
		{
			if ( false == m_InfoDic.ContainsKey(type) )
			{
				return true;
			}
			return m_InfoDic[type].m_IsSupported;
		}
		public void SetSupported( System.Type type, bool isSupported )
		{
			if ( false == m_InfoDic.ContainsKey(type) )
			{
				// Storing the flag here lets it take effect when AddData registers the component
				// later.
				m_InfoDic[type] = new Info();
			}
			m_InfoDic[type].m_IsSupported = isSupported;

			// Passing true calls SetForceNotSupported(false) on the registered component.
			PostEffects postEffects = GetData(type);
			if ( null != postEffects )
			{
				postEffects.SetForceNotSupported( false == isSupported );
			}
		}


		public class Info
		{
			public bool m_IsSupported = true;
		}
	}
}
