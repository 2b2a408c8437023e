/*
 * Keeps a registry of scene gimmicks, filled through AddGimmick and emptied by ClearAll or on
 * destroy. Each gimmick is stored three ways: by its unique id, grouped by its runtime type, and
 * in one flat list. The type lists and the flat list hold the same GimmickInfo objects. Lookups by
 * id hide inactive gimmicks, and JudgeGimmick asks the active ones in turn whether a character
 * should switch animation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace App
{
	/// <summary>
	/// ギミック管理[App]
	/// </summary>
	public class GimmickManager : LocalSystem<GimmickManager> 
	{
		/// <summary>
		/// ギミック一覧取得
		/// </summary>
		/// <returns></returns>
		public Dictionary<int, GimmickBase> GetGimmickList()
		{
			return m_GimmickList;
		}

		/// <summary>
		/// ギミック種別一覧取得
		/// </summary>
		/// <returns></returns>
		public Dictionary<Type, List<GimmickInfo>> GetGimmickKindList()
		{
			return m_GimmickKindList;
		}

		/// <summary>
		/// 全ギミック一覧取得
		/// </summary>
		/// <returns></returns>
		public List<GimmickInfo> GetAllGimmickList()
		{
			return m_AllGimmickList;
		}

		// 破棄されたときの処理
		protected override void OnDestroy()
		{
			ClearAll();
			base.OnDestroy();
		}

		/// <summary>
		/// 指定IDのギミックを取得する
		/// </summary>
		public GimmickBase GetGimmick( int id )
		{
			// Unknown ids are logged as errors and give null. A registered but inactive gimmick
			// also gives null, without a log, so callers can't tell the two cases apart from the
			// result.
			if (!m_GimmickList.ContainsKey(id))
			{
				//指定するギミックIDを間違えた場合はログを出力する。
				AppDebug.Debug.LogError("GetGimmick : not found !," + id );
				return null;
			}

			if (!m_GimmickList[id].IsActive)
			{
				return null;
			}
			
			return m_GimmickList[id];
		}

		/// <summary>
		/// ギミック情報一覧を取得
		/// 渡された型のギミックを返す。
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		public List<GimmickInfo> GetGimmickInfo( Type type )
		{
			// Returns the live list kept for that exact runtime type, so changes made by the
			// caller show up here. A base or derived type that was never registered itself gives
			// null.
			if( !m_GimmickKindList.ContainsKey( type ) )
			{
				//指定するギミック型を間違えた場合はnullを返却
				return null;
			}
			return m_GimmickKindList[type];
		}

		
		/// <summary>
		/// 引数で与えられたキャラクターに対し、全ギミックの挙動判定を実行する
		/// </summary>
		/// <param name="chr"></param>
		/// <returns></returns>
		public AnimBase.eANIMNO JudgeGimmick( CharacterCore chr )
		{
			// The first active gimmick whose judgeGimmick returns something other than NONE wins:
			// its id is stored on the character and the rest are not asked. When several match,
			// the winner follows the dictionary's enumeration order.
			foreach( KeyValuePair<int, GimmickBase> g in m_GimmickList )
			{
				if(null == g.Value )
				{
					continue;
				}
				
				if ( !g.Value.IsActive)
				{
					continue;
				}

				AnimBase.eANIMNO no = g.Value.judgeGimmick(chr);
				if(no != AnimBase.eANIMNO.NONE)
				{
					//アニメを切り替える判定が正だった場合は保持しておく。
					chr.SetCurrentGimmick(g.Value.UniqueId);
					return no;
				}
			}
			return AnimBase.eANIMNO.NONE;
		}

		// 全破棄
		public void ClearAll()
		{
			m_GimmickList.Clear();
			m_GimmickKindList.Clear();

			m_AllGimmickList.Clear();
		}

        /// <summary>
        /// ギミック追加
        /// </summary>
        public void AddGimmick( GimmickBase gimmick, int uniqueId)
		{
			int id = uniqueId;
			// Duplicate ids are refused with a logged error and nothing is added to any table, so
			// the first registration for an id stays.
			if (m_GimmickList.ContainsKey(id))
			{
				AppDebug.Debug.LogError("AddGimmick : contains key error !,{0},{1}", gimmick.name, id);
				return;
			}
			m_GimmickList[id] = gimmick;

			var type = gimmick.GetType();
			if( !m_GimmickKindList.ContainsKey( type ) )
			{
				m_GimmickKindList[type] = new List<GimmickInfo>();
			}

			//Posオブジェクトの取得
			//中にオブジェクトをいくつも入れているギミックは、直下以外にPosオブジェクトを置いてしまうと取得できない
			Transform tgtPos = null;
			Transform tgtUIPos = null;

			// Only direct children are scanned. A name containing "UIPos" is checked first because
			// it also contains "Pos". If several children match, the last one in sibling order is
			// kept; with none, the field stays null.
			var children = gimmick.transform.childCount;
			for( int i = 0; i < children; ++i )
			{
				Transform child = gimmick.transform.GetChild(i);

				if( child.name.Contains( "UIPos" ) )
				{
					tgtUIPos = child;
				}
				else if( child.name.Contains( "Pos" ) )
				{
					tgtPos = child;
				}
			}

			GimmickInfo tmp = new GimmickInfo()
			{
				m_Gimmick = gimmick,
				m_PosTrans = tgtPos,
				m_UIPosTrans = tgtUIPos
			};
			m_GimmickKindList[type].Add( tmp );

			m_AllGimmickList.Add( tmp );
		}

		// クラス定義 ======================
		public class GimmickInfo
		{
			/// <summary>
			/// ギミック
			/// </summary>
			public GimmickBase m_Gimmick;
			/// <summary>
			/// ギミック座標用Transform
			/// </summary>
			public Transform m_PosTrans;
			/// <summary>
			/// ギミックの座標を上書きするTransform
			/// </summary>
			public Transform m_UIPosTrans;
		}

		// テーブル類 ======================
		// ギミック群
		private Dictionary<int, GimmickBase> m_GimmickList = new Dictionary<int, GimmickBase>();

		// 種別ギミック群
		private Dictionary<Type, List<GimmickInfo>> m_GimmickKindList = new Dictionary<Type, List<GimmickInfo>>();

		// 全ギミック群
		private List<GimmickInfo> m_AllGimmickList = new List<GimmickInfo>();
    }
}
