/*
 * Tracks an id and an active flag for each sync-managed gimmick and keeps those flags and the
 * gimmicks consistent across Photon clients. Start snapshots the gimmicks GimmickManager already
 * holds, so it must run after they are registered, and then takes the PhotonView. A disable
 * request is sent by the view's owner as an RPC to all clients. Each client's GimmickSyncSetActive
 * then updates its list entry and switches the gimmick.
 */
using UnityEngine;
using System.Collections.Generic;

namespace App
{
	/// <summary>
	/// ギミックの同期処理管理
	/// </summary>
	public class GimmickSyncManager : LocalSystem<GimmickSyncManager>
	{
		PhotonView m_PV;

		/// <summary>
		/// 同期させるギミック一覧
		/// </summary>
		[SerializeField, ReadOnlyAttribute]
		private List<GimmickInfo> m_GmkInfoList = new List<GimmickInfo>();

		void Start()
		{
			CreateSyncList();

			m_PV = PhotonView.Get( this );
		}
			
		/// <summary>
		/// 同期させる用のギミックリスト生成
		/// </summary>
		private void CreateSyncList()
		{
			m_GmkInfoList.Clear();

			//ギミック一覧を見て、同期管理する必要があるギミックのみをピックアップして記録する
			Dictionary<int, GimmickBase> gimmickList = LocalSystem<GimmickManager>.Instance.GetGimmickList();
			foreach( KeyValuePair< int, GimmickBase> g in gimmickList )
			{
				// Gimmicks whose RequireSyncManage returns false are never listed, so SetActive
				// and SyncGimmickFromList ignore them.
				if( !g.Value.RequireSyncManage() )
				{
					//同期対象でなければ処理しない
					continue;
				}

				GimmickInfo info = new GimmickInfo();
				info.m_UniqueId = g.Value.UniqueId;
				info.m_IsActive = g.Value.IsActive;
				m_GmkInfoList.Add( info );
			}
		}

		/// <summary>
		/// リストからギミックのアクティブ状態を再構築する
		/// Unityは、ゲームオブジェクトからコンポーネントのポインタを弄れて、コンポーネントの変数は弄れない(Inactiveになる)ので
		/// ギミックコンポーネントにポインタを空で設定しておいて、SetActive(false)で、コンポーネントのポインタを記録
		/// 記録したポインタをKeepし、そこから変数をセットすることによって疑似的なギミックの停止を再現するが
		/// Active情報は同期が取れないため、送られた情報を元に再構築を行う
		/// </summary>
		private void SyncGimmickFromList()
		{
			for( int gCount = 0; gCount < m_GmkInfoList.Count; gCount++ )
			{
				GimmickInfo info = m_GmkInfoList[gCount];
				GimmickBase gmk = LocalSystem<GimmickManager>.Instance.GetGimmick( info.m_UniqueId );
				if( null == gmk )
				{
					continue;
				}

				// Only mismatches are acted on; when the gimmick's state already equals the listed
				// flag, nothing is called.
				if( gmk.IsActive
				 && !info.m_IsActive )
				{
					//同期リストにはギミックは非アクティブだが、
					//現在アクティブならば非アクティブにして同期を取る
					gmk.SyncDisable();
				}
				else if( !gmk.IsActive
					&& info.m_IsActive )
				{
					//同期リストにはギミックはアクティブだが、
					//現在非アクティブならばアクティブにして、同期を取る
					gmk.SyncEnable();
				}
			}
		}

		/// <summary>
		/// ギミック活性フラグ設定
		/// </summary>
		private bool SetActive(int uniqueId, bool b)
		{
			for (int gCount = 0; gCount < m_GmkInfoList.Count; gCount++)
			{
				GimmickInfo info = m_GmkInfoList[gCount];
				// Matches by id and updates only the first matching entry; returns false when the
				// id is not in the synced list.
				if (info.m_UniqueId != uniqueId)
				{
					continue;
				}
				info.m_IsActive = b;	//活性・非活性フラグを設定

				return true;
			}
			return false;
		}

		/// <summary>
		/// ギミック停止リクエスト発行
		/// ローカルで見ている状態ではギミックが削除されても同時刻であれば復活してしまうため
		/// 向こうでVANISHが立ってしまうとローカルのみ復活してしまう。
		/// マスターサーバーからギミックが削除されたら以後の Jump / Move /Actからも削除するように通知する
		/// 他サーバーにも活性・非活性情報を送り同期処理を怠らないようにする。
		/// </summary>
		public void RequestDisable( GimmickBase gmk )
		{
			if( null == gmk )
			{
				return;
			}

			// Only the view's owner sends; on other clients the call does nothing. m_PV is set in
			// Start, so this needs Start to have run. PhotonTargets.All includes the sender, so
			// its own gimmick is also switched through the RPC.
			if( m_PV.isMine )
			{
				//自分が管理している場合はリクエストを飛ばす
				m_PV.RPC(
					"GimmickSyncSetActive",
					PhotonTargets.All,
					gmk.UniqueId,
					false
				);
			}
		}

		#region Photon RPC

		/// <summary>
		/// [Photon RPC]ギミックのアクティブ状態を設定する
		/// </summary>
		[PunRPC]
		public void GimmickSyncSetActive( int id, bool active )
		{
			// GetGimmick yields null for unknown or currently inactive ids, and such calls end
			// here without touching the list.
			GimmickBase gmk = LocalSystem<GimmickManager>.Instance.GetGimmick( id );
			if( null == gmk )
			{
				return;
			}

			SetActive( gmk.UniqueId, active );

			if( active )
			{
				gmk.SyncEnable();
			}
			else
			{
				gmk.SyncDisable();
			}
		}


		#endregion
		/// <summary>
		/// 同期 Gimmick情報
		/// </summary>
		private class GimmickInfo
		{
			public int			m_UniqueId;
			public bool			m_IsActive;
		}
	}
}
