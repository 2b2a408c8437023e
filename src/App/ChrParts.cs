/*
 * Tracks the loading of one avatar part model from an asset bundle as a small state machine. A
 * caller sets ReqModelName and optionally IsRemoveParts. IsReqLoadStandby reports when that
 * request differs from the model held, ChangeLoading copies it into LoadModelName and restarts at
 * REQUEST, and Load is polled until it returns true. Once State is LOADED, InstantiateAsync
 * creates the prefab from the held bundle and collects its textures. Each new load first runs
 * ReleaseParts, which drops the bundle handle, the loaded name, any running coroutine and the
 * textures.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AppDebug;
using Zenlavan;
using Debug = AppDebug.Debug;

namespace App
{
	[Serializable]
	public class ChrParts
	{
		//---------------------------------------------------------------------
		// ctor.
		//---------------------------------------------------------------------
		public ChrParts()
		{
		}

		//---------------------------------------------------------------------
		// Public Member.
		//---------------------------------------------------------------------
		// ロードをリクエストされたモデル.
		public string ReqModelName
		{
			get
			{
				return this.m_ReqModelName;
			}
			set
			{
				// Null is normalised to an empty string so that IsReqLoadStandby compares the
				// request with LoadModelName using the same empty value that removal uses.
				if( value == null ) 
				{
					this.m_ReqModelName = string.Empty;
				}
				else
				{
					this.m_ReqModelName = value;
				}
			}
		}
		// 部位.
		public ChrDefine.ePart PartKind
		{
			get
			{
				return this.m_PartKind;
			}
			set
			{
				this.m_PartKind = value;
			}
		}
		// 識別番号
		public int No
		{
			get
			{
				return this.m_No;
			}
			set
			{
				this.m_No = value;
			}
		}
		// ロード中もしくはロード予定モデル名
		public string LoadModelName
		{
			get
			{
				return this.m_LoadModelName;
			}
		}
		// 読み込まれたモデル
		public string LoadedModelName
		{
			get
			{
				return this.m_LoadedModelName;
			}
		}
		// アタッチ中のテクスチャ
		public List<Texture2D> ExtTextures
		{
			get
			{
				return this.m_ExtTextures;
			}
		}
		// ロード完了
		public bool IsLoadComplete()
		{
			return this.m_State == eState.LOADED;
		}
		// 状態.
		public eState State
		{
			get
			{
				return this.m_State;
			}
		}
		// ロード過程.
		public eLoadStep LoadStep
		{
			get
			{
				return this.m_LoadStep;
			}
		}
		// 削除部位.
		public ChrDefine.ePart RemoveParts
		{
			get
			{
				return this.m_RemoveParts;
			}
			set
			{
				this.m_RemoveParts = value;
			}
		}
		// 削除フラグ.
		public bool IsRemoveParts
		{
			get
			{
				return this.m_IsRemoveParts;
			}
			set
			{
				this.m_IsRemoveParts = value;
			}
		}
		// 稼働中.
		public bool IsWorking()
		{
			// This is true while a changed request waits for ChangeLoading or while a load is
			// running. For example, after ReqModelName is set to "a" in the starting state, it is
			// true until Load finishes.
			if( IsReqLoadStandby () == true )
			{return true;}
			if( m_State == eState.LOADING )
			{return true;}
			return false;
		}
		// 状態チェック.
		public bool IsState( eState state )
		{
			return ( m_State == state );
		}
		// ロード開始待ちか.
		public bool IsReqLoadStandby()
		{
			// While LOADING, this always returns false, so a request changed mid-load waits until
			// that load ends. When IsRemoveParts is set, the effective request is empty. For
			// example, LoadModelName "a" with removal set gives "" != "a", which is true.
			if( m_State == eState.LOADING )
			{return false;}
			string reqModelName = string.Empty;
			if( m_IsRemoveParts == false )
			{
				reqModelName = m_ReqModelName;
			}
			if( reqModelName != m_LoadModelName )
			{return true;}
			return false;
		}

		// ロード変更.
		public void ChangeLoading()
		{
			// Calls made before the current load reaches END are ignored. m_LoadStep starts at
			// END, so the first call is accepted.
			if( this.m_LoadStep != eLoadStep.END )
			{return;}
			m_LoadModelName = string.Empty;
			if( m_IsRemoveParts == false )
			{
				m_LoadModelName = m_ReqModelName;
			}
			m_State = eState.LOADING;
			m_LoadStep = eLoadStep.REQUEST;
			ReleaseParts();
		}

		// ロード完了.
		void ChangeLoaded()
		{
			m_State = eState.LOADED;
		}

		// ロード終了.
		public void End()
		{
			if( m_LoadPartsProc != null )
			{
				m_LoadPartsProc.End();
			}
			m_LoadPartsProc = null;
		}

		// ロード更新.
		public bool Load()
		{
			switch( this.m_LoadStep )
			{
			case eLoadStep.REQUEST :
				// The progress total is raised by one here and lowered again by EndProgress in the
				// LOAD step. Only a non-empty name counts toward the loading screen.
				if( string.IsNullOrEmpty( this.m_LoadModelName ) == false )
				{
					Scene.NowLoading.AddProgressTotal( count : 1 );
					if( m_LoadPartsProc != null )
					{
						m_LoadPartsProc.End();
					}
					this.m_LoadPartsProc = LoadParts( this.m_LoadModelName ).AsEnhanced();
					this.m_LoadStep = eLoadStep.LOAD;
				}
				else
				{
					// With an empty name, loading completes within this single call and returns
					// true. The part kind is reset to NON unless the empty name came from removal.
					this.ChangeLoaded();
					this.m_LoadStep = eLoadStep.END;
					// アバターパーツ解放.
					this.ReleaseParts();
					if( this.m_IsRemoveParts == false )
					{
						this.m_PartKind = ChrDefine.ePart.NON;
					}
					return true;// 成功時はメインシーケンスを止めない.
				}
				break;
			case eLoadStep.LOAD :
				// ローディング.
				if( m_LoadPartsProc != null )
				{
					// While the coroutine still yields, the step stays in LOAD. The call that sees
					// it finish falls through to return false, so Load first reports true on the
					// following call, once the step is END.
					if( m_LoadPartsProc.MoveNext() == true )
					{
						return false;
					}
					m_LoadPartsProc = null;
					// ローディング完了.
					this.ChangeLoaded();
					Scene.NowLoading.EndProgress( count : 1 );
					this.m_LoadStep = eLoadStep.END;
				}
				break;
			case eLoadStep.END :
				return true;// 成功時はメインシーケンスを止めない.
			}
			return false;// 処理継続中.
		}

		IEnumerator LoadParts( string modelName )
		{
			// The model name is lowercased into a fixed path; for example, "Hair01" becomes
			// "avatar/hair01.assetbundle".
			string path = "avatar/" + modelName.ToLower() + ".assetbundle";
			var coroutine = Zenlavan.ResourceLoader.LoadAssetBundlePPF( null, path, category: AppCategory.Character );
			while( coroutine.MoveNext() ) yield return coroutine.Current;
			// The final yielded value is taken as the handle. If it is null or not an
			// AssetBundleHandleBase, the handle is null and only a warning is logged. The loaded
			// name is set in either case.
			var handle = coroutine.Current as AssetBundleHandleBase;
			this.m_LoadedAB = handle;
			this.m_LoadedModelName = modelName;
			if( this.m_LoadedAB == null )
			{
				Debug.LogWarning( "LoadParts:Load failed ... " + path );
			}
			else
			{
				Debug.Log( "LoadParts:Load Complete ... " + path );
			}
			yield break;
		}

		// パーツ解放.
		void ReleaseParts()
		{
			// The handle reference is only dropped here; no method is called on it.
			this.m_LoadedAB = null;
			this.m_LoadedModelName = null;
			if( m_LoadPartsProc != null )
			{
				m_LoadPartsProc.End();
			}
			m_LoadPartsProc = null;
			this.m_ExtTextures.Clear();
		}

		// prefabをインスタンシエート.
		public EnhancedEnumerator InstantiateAsync()
		{
			return this._InstantiateAsync().AsEnhanced();
		}

		IEnumerator _InstantiateAsync()
		{
			// Each guard ends the enumeration before any object is yielded. Instantiation
			// therefore needs a non-empty LoadModelName, a LOADED state and a live handle.
			if( string.IsNullOrEmpty( this.m_LoadModelName ) == true )
			{
				Debug.Log( "LoadModelName empty" );
				yield break;
			}
			if( this.IsLoadComplete() == false )
			{
				Debug.Log( "IsLoadComplete not end" );
				yield break;
			}
			if( this.m_LoadedAB == null || this.m_LoadedAB.IsDestroyed == true )
			{
				Debug.LogWarning( "m_LoadedAB is null or destroyed" );
				yield break;
			}
			var coroutine = this.m_LoadedAB.InstantiatePrefabAsync( this.m_LoadModelName );
			while( coroutine.MoveNext() ) yield return coroutine.Current;
			var obj = coroutine.Current as GameObject;
			if( null == obj )
			{
				Debug.LogWarning( "object not found : {0}", this.m_LoadModelName );
				yield break;
			}
			// The texture list is emptied first and replaced only when the prefab has a
			// TextureList. Otherwise ExtTextures stays empty.
			this.m_ExtTextures.Clear();
			// アタッチ中テクスチャ関連.
			TextureList texList = obj.GetComponentInChildren<TextureList>();
			if( null != texList )
			{
				this.m_ExtTextures = texList.GetAll();
			}
			// The instantiated object is delivered as the last item, wrapped in an EndEnumerator.
			yield return new Zenlavan.EndEnumerator( obj );
		}

		//---------------------------------------------------------------------
		// 各種定義.
		//---------------------------------------------------------------------
		// ロード状態.
		public enum eState
		{
			NONE = 0,	// 状態無し.
			LOADING,	// ロード中.
			LOADED,		// ロード完了.
		};
		
		// ロード過程.
		public enum eLoadStep
		{
			REQUEST = 0,// ロード req.
			LOAD,		// ロード開始.
			END,		// ロード完了.
		};
		//---------------------------------------------------------------------
		// Private Member.
		//---------------------------------------------------------------------
		string m_ReqModelName = string.Empty;	// ロードリクエスト(外部からセット).
		ChrDefine.ePart m_PartKind;		// 部位.
		int m_No;						// 識別番号.
		string m_LoadedModelName;		// ロード完了したモデル名
		
		/// <summary>
		/// At most one load coroutine is kept. Each path that replaces or drops it calls End on it
		/// first.
		/// </summary>
		EnhancedEnumerator m_LoadPartsProc = null;		// アセットロード.
		
		AssetBundleHandleBase m_LoadedAB = null;	// Load中のAssetBundleHandle.
		ResourceRequest m_ResRequest = null;			// Load中のリソースリクエスト.

		string m_LoadModelName = string.Empty;	// ロード中もしくはロード予定モデル名.
		eState m_State = eState.NONE;	// ロード状態.
		eLoadStep m_LoadStep = eLoadStep.END;	// 読み込み中の処理状態.

		ChrDefine.ePart m_RemoveParts;	// 削除部位(非表示時に外すパーツ等).
		bool m_IsRemoveParts = false;	// 削除フラグ.

		// アタッチ中のテクスチャ.
		List<Texture2D> m_ExtTextures = new List<Texture2D>();
	}
}
