/*
 * Keeps two registries of Bim objects, one keyed by team and one by player unique id, filled
 * through AddTeamBim and AddPlayerBim. Lists are created on first add, and every LateUpdate prunes
 * entries whose objects have been destroyed. The getters return the live lists and dictionaries,
 * not copies, so callers see later changes. Lookups give null for negative or unknown keys.
 */
using System.Collections.Generic;
using UnityEngine;

namespace App
{
	//-----------------------------------------
	/// <summary>
	/// Bimマネージャー
	/// </summary>
	//-----------------------------------------
	public class BimManager : LocalSystem<BimManager>
	{
		// チーム別Bimリスト
		private Dictionary<int, List<Bim>> m_TeamBimDic = new Dictionary<int, List<Bim>>();
		// プレイヤー別Bimリスト
		private Dictionary<int, List<Bim>> m_PlayerBimDic = new Dictionary<int, List<Bim>>();

		// Team別Bim辞書を取得
		public Dictionary<int, List<Bim>> GetTeamBimDic() { return m_TeamBimDic; }
		// Player別Bim辞書を取得
		public Dictionary<int, List<Bim>> GetPlayerBimDic() { return m_PlayerBimDic; }

		//-----------------------------------------
		/// <summary>
		/// Team別Bimリストを取得
		/// </summary>
		//-----------------------------------------
		public List<Bim> GetTeamBimList( int team )
		{
			// Negative keys are rejected before the lookup. An unknown team gives null rather than
			// an empty list, so callers must check.
			if ( team < 0 ) return null;
			if ( !m_TeamBimDic.ContainsKey( team ) ) return null;
			return m_TeamBimDic[ team ];
		}

		//-----------------------------------------
		/// <summary>
		/// Player別Bimリストを取得
		/// </summary>
		//-----------------------------------------
		public List<Bim> GetPlayerBimList(int uniqueId )
		{
			if ( uniqueId < 0 ) return null;
			if ( !m_PlayerBimDic.ContainsKey( uniqueId ) ) return null;
			return m_PlayerBimDic[ uniqueId ];
		}

		//-----------------------------------------
		/// <summary>
		/// 最終更新
		/// </summary>
		//-----------------------------------------
		private void LateUpdate()
		{
			UpdateList();
		}

		//-----------------------------------------
		/// <summary>
		/// 更新
		/// </summary>
		//-----------------------------------------
		private void UpdateList()
		{
			foreach( KeyValuePair<int, List<Bim>> kp in m_TeamBimDic )
			{
				int i = 0;
				while( i < kp.Value.Count )
				{
					// Removing without advancing i keeps the next element from being skipped; for
					// example [a, null, null, b] becomes [a, b].
					if( kp.Value[i] == null ) kp.Value.RemoveAt( i );
					else ++i;
				}
			}
			foreach( KeyValuePair<int, List<Bim>> kp in m_PlayerBimDic )
			{
				int i = 0;
				while( i < kp.Value.Count )
				{
					if( kp.Value[i] == null ) kp.Value.RemoveAt( i );
					else ++i;
				}
			}
		}

		//-----------------------------------------
		/// <summary>
		/// チーム別Bimリストに追加
		/// </summary>
		//-----------------------------------------
		public void AddTeamBim( Bim bim, int team)
		{
			if ( !m_TeamBimDic.ContainsKey( team ) )
			{
				// A team appears in the dictionary only after its first Bim is added.
				m_TeamBimDic[team] = new List<Bim>(); 
			}
			m_TeamBimDic[team].Add( bim );
		}

		//-----------------------------------------
		/// <summary>
		/// プレイヤー別Bimリストに追加
		/// </summary>
		//-----------------------------------------
		public void AddPlayerBim(Bim bim,int uniqueId)
		{
			if ( !m_PlayerBimDic.ContainsKey( uniqueId ) )
			{
				m_PlayerBimDic[uniqueId] = new List<Bim>();
			}
			// Nothing checks for duplicates, so adding the same Bim twice lists it twice.
			m_PlayerBimDic[uniqueId].Add( bim );
		}

		//-----------------------------------------
		/// <summary>
		/// Bim破棄
		/// タイトルへ行く時に前のゲームのオブジェクトを破棄するのに利用
		/// </summary>
		//-----------------------------------------
		public void DestroyBim()
		{
			// Destroys the game object of each live Bim in the player lists only. The emptied
			// entries are left in place for LateUpdate to prune once Unity has completed the
			// destruction.
			foreach( KeyValuePair<int, List<Bim>> kp in m_PlayerBimDic )
			{
				for( int i = 0; i < kp.Value.Count; i++ )
				{
					if( kp.Value[i] != null )
					{
						Destroy( kp.Value[i].gameObject );
					}
				}
			}
		}
	}
}
