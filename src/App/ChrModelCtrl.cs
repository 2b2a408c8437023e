/*
 * Builds a character model out of separately loaded parts and manages its life on the parent
 * object that holds the Animator. Part requests, set directly or copied from a ChrTemplateData,
 * become ChrParts entries. Update then queues each entry that reports it needs loading, polls the
 * queue until it is empty, and starts a setup coroutine. The coroutine instantiates the parts
 * under a temporary object, merges and combines them onto a new bone root, moves the result under
 * this object, resets the Animator for the gender and sends the IChrModelSetupMessage end events
 * to the parent. SaveModel moves this object under a persistent "SavedModel" root, and
 * RevertSaveModel puts it back under a new parent.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Collections;
using System.Text.RegularExpressions;
using System;
using AppDebug;
using Zenlavan;
using UnityEngine.EventSystems;


namespace App
{
	[Serializable]
	public class ChrPartsRequest
	{
		public string m_Name;
		public ChrDefine.ePart m_Kind;
		public ChrDefine.ePart m_RemoveParts;
	}

	/// <summary>
	/// キャラクターモデルの構築/管理を行うクラス
	/// 自身のGameObjectの親オブジェクトにmodelルートを作成する
	/// </summary>
	public class ChrModelCtrl : MonoBehaviour
	{
		public const string PART_STR = "__Pt";
        /// <summary>
        /// 「__Pt」の正規表現
        /// </summary>
        public static readonly Regex PART_REGEX = new Regex( "__Pt([0-9]+)" );

		/// <summary>
		/// Name of the bone root object created for each setup; it becomes the first child of the
		/// work object.
		/// </summary>
		private const string BoneRoot = "Character_Base";

		[SerializeField]
		private Avatar m_MaleAvatar;
		[SerializeField]
		private Avatar m_FemaleAvatar;

		private RuntimeAnimatorController m_MaleAnmt;
		private RuntimeAnimatorController m_FemaleAnmt;

		[SerializeField]
		private bool m_UseLocalAccess = false;

		public List<ChrPartsRequest> RequestParts
		{
			get { return m_RequestParts; }
		}
		public ChrPartsRequest GetRequestParts( int idx )
		{
			if( m_RequestParts.Count > idx )
			{
				return m_RequestParts[idx];
			}
			return null;
		}

		[SerializeField]
		private List<ChrPartsRequest> m_RequestParts = new List<ChrPartsRequest>();
		private List<ChrParts> m_Parts = new List<ChrParts>();
		private List<ChrParts> m_LoadingParts = new List<ChrParts>();
		private List<ChrDefine.ePart> m_RemovePartsList = new List<ChrDefine.ePart>();

		public void SetRuntimeAnmt( RuntimeAnimatorController male, RuntimeAnimatorController female )
		{
			m_MaleAnmt = male;
			m_FemaleAnmt = female;
		}
		public List<ChrParts> Parts { get { return m_Parts; } }
		public List<ChrParts> LoadingParts { get { return m_LoadingParts; } }
		public List<ChrDefine.ePart> RemovePartsList { get { return m_RemovePartsList; } }

		/// <summary>
		/// Always true, so ModelMerge.DoMerge is always called with this flag set.
		/// </summary>
		public bool IsNoCombine { get { return true; } }
		public bool UseLocalAccess
		{
			get { return m_UseLocalAccess; }
			set { m_UseLocalAccess = value; }
		}

		private bool m_StartSetup = false;
		public bool IsStartSetup { get { return m_StartSetup; } }

		private Animator m_Animator;

		private ChrDefine.eGender m_Gender;
		public ChrDefine.eGender Gender
		{
			get { return m_Gender; }
			set { m_Gender = value; }
		}

		private System.Action m_InitLoadStartCB = null;


		///--------------------------------------------------------------
		/// <summary>
		/// 初回ロードが開始されときのコールバック指定
		/// </summary>
		///--------------------------------------------------------------
		public void SetInitLoadStartCB( System.Action cb )
		{
			m_InitLoadStartCB = cb;
		}

		private bool m_IsSaved = false;
		public bool IsSaved { get { return m_IsSaved; } }
        /// <summary>
        /// まだ変更したパーツを反映していない場合はfalseになります。
        /// </summary>
        /// <value>The is change end.</value>
        public bool IsChangeEnd { get {return m_IsChangeEnd;}}
        //!<　current のパーツを反映しているかのフラグ　true (初期値)などで使ってください。実施中で使わない。
        bool m_IsChangeEnd = true;

		private void Awake()
		{
			Initialize(transform.parent.gameObject );
		}

		/// <summary>
		/// Only one step runs in a frame: polling loads takes priority over queuing new ones.
		/// Queuing is skipped while the setup coroutine runs or the model is saved.
		/// </summary>
		private void Update()
		{
			if( IsLoadingParts() )
			{
				UpdatePartsLoading();
			}
			else if( !m_StartSetup && !m_IsSaved )
			{
				UpdateSettingParts();
			}
            // Checked after the step above, so the flag can become true in the same frame in which
            // the last load finishes, before the setup coroutine starts.
            if (!IsLoadingParts() && !m_StartSetup)
            {
                m_IsChangeEnd = true;
            }
		}

		private void OnDestroy()
		{
			EndPartsLoading();
		}

		public void Initialize( GameObject parent )
		{
			m_Animator = parent.GetComponent<Animator>();
			if( null == m_Animator )
			{
				AppDebug.Debug.LogError( "Animator not found : " + parent );
			}
		}

		[ContextMenu("SetupPartsRequest")]
		public void SetupPartsRequest()
		{
			if( m_IsSaved )
				return;

			// リクエストを登録する
			for( int i = 0; i < m_RequestParts.Count; ++i )
			{
				if( m_Parts.Count > i )
				{
					m_Parts[i].ReqModelName = m_RequestParts[i].m_Name;
					m_Parts[i].PartKind = m_RequestParts[i].m_Kind;
					m_Parts[i].RemoveParts = m_RequestParts[i].m_RemoveParts;
					m_Parts[i].No = i;
				}
				else
				{
					m_Parts.Add( new ChrParts
					{
						ReqModelName = m_RequestParts[i].m_Name,
						PartKind = m_RequestParts[i].m_Kind,
						RemoveParts = m_RequestParts[i].m_RemoveParts,
						No = i,
					});
				}
			}
            m_IsChangeEnd = false;
			// リクエストした中で削除が必要なパーツを登録する
			m_RemovePartsList.Clear();
			for( int i = 0; i < m_Parts.Count; ++i )
			{
				if( m_Parts[i].RemoveParts != ChrDefine.ePart.INVALID )
				{
					m_RemovePartsList.Add( m_Parts[i].RemoveParts );
				}
			}
		}

		/// <summary>
		/// パーツセットをセットアップ
		/// </summary>
		public void SetupPartsFromChrTemplate( ChrTemplateData temp )
		{
			// パーツをセット
			m_Gender = temp.m_Gender;

			// 登録 パーツリクエストを作成する
			m_RequestParts.Clear();

			var req = temp.GetPartsList();
			for( int i = 0; i < req.Length; ++i )
			{
				m_RequestParts.Add( req[i] );
			}

			SetupPartsRequest();
		}

		/// <summary>
		/// 設定されているデータとtempのデータに差異がないか調べる
		/// </summary>
		/// <returns> 有効パーツ数の相違またはパーツリクエストの相違があった場合はtrue </returns>
		public bool CheckDiff( ChrTemplateData temp )
		{
			int validPartsNum = temp.GetValidPartsNum();
			int loadedPartsNum = GetLoadedPartsNum();

			if( validPartsNum != loadedPartsNum )
			{
				return true;
			}

			var p = temp.GetPartsList();
			for( int i = 0; i < m_Parts.Count; ++i )
			{
				var lp = m_Parts[i];
				bool diff = false;
				for( int j = 0; j < p.Length;  ++j )
				{
					var rp = p[j];
					if( lp.LoadModelName == rp.m_Name && lp.PartKind == rp.m_Kind )
					{
						diff = true;
						break;
					}
				}
				if( !diff )
				{
					return true;
				}
			}
			return false;
		}

		private int GetLoadedPartsNum()
		{
			int n = 0;
			for( int i = 0; i < m_Parts.Count; ++i )
			{
				var lp = m_Parts[i];
				if( string.IsNullOrEmpty( lp.LoadModelName ) )
				{
					continue;
				}
				++n;
			}
			return n;
		}

		/// <summary>
		/// Runs every idle frame. It re-marks each part whose kind is in the remove list, then
		/// queues parts that report they need loading and switches them to loading. The start
		/// callback fires on every frame that queues at least one part.
		/// </summary>
		private void UpdateSettingParts()
		{
			bool isLoadingReq = false;
			// パーツロードの登録
			for( int i = 0; i < m_Parts.Count; ++i )
			{
				var part = m_Parts[i];
				part.IsRemoveParts = false;
				for( int j = 0; j < m_RemovePartsList.Count; ++j )
				{
					if( m_RemovePartsList[j] == part.PartKind )
					{
						part.IsRemoveParts = true;
						break;
					}
				}
				// ロードが必要
				if( part.IsReqLoadStandby() )
				{
					part.ChangeLoading();
					AddLoadingParts( part );

					isLoadingReq = true;
				}
			}

			// 初回のパーツロードリクエストを送ったら、初回ロード開始のコールバックを投げる
			if( isLoadingReq && null != m_InitLoadStartCB )
			{
				m_InitLoadStartCB();
			}
		}

		public bool IsLoadingParts()
		{
			return m_LoadingParts.Count > 0;
		}

		private void UpdatePartsLoading()
		{
			// The index only advances when nothing is removed, because RemoveAt moves the next
			// entry into slot i.
			for( int i = 0; i < m_LoadingParts.Count; )
			{
				if( m_LoadingParts[i].Load() )
				{
					// 終了
					m_LoadingParts.RemoveAt( i );
				}
				else
				{
					++i;
				}
			}

			// Setup starts on the first poll that finds the queue empty.
			if( IsLoadingParts() == false )
			{
				// 配置が完了したら準備開始
				StartSetup();
			}
		}

		/// <summary>
		/// 破棄する際アセットバンドルの解放処理
		/// </summary>
		private void EndPartsLoading()
		{
			// アセットバンドル 一旦これで対応
			for( int i = 0; i < m_LoadingParts.Count; ++i )
			{
				if( m_LoadingParts[i] == null )
					continue;

				m_LoadingParts[i].End();
			}

			m_LoadingParts.Clear();
		}

		/// <summary>
		/// Ignores a part that is already queued, so a part is never polled twice in one pass.
		/// </summary>
		private void AddLoadingParts( ChrParts part )
		{
			for( int i = 0; i < m_LoadingParts.Count; ++i )
			{
				if( m_LoadingParts[i] == part )
				{
					// 既に存在している
					return;
				}
			}
			m_LoadingParts.Add( part );
		}

		private bool CheckWorkingParts()
		{
			for( int i = 0; i < m_Parts.Count; ++i )
			{
				var part = m_Parts[i];
				if( part.IsWorking() )
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// スタートアップ/モデル作成
		/// </summary>
		private void StartSetup()
		{
			// Also stops any setup or revert coroutine still running on this component, so only
			// the newest setup goes on.
			StopAllCoroutines();
			StartCoroutine( StartSetupSub() );
		}

		/// <summary>
		/// スタートアップの実体
		/// Resource.Load処理を難なくさせるために1フレーム待つので、コルーチン処理
		/// </summary>
		/// <returns></returns>
		private IEnumerator StartSetupSub()
		{
			AppDebug.Debug.Log( "StartSetupSub" );
			// スタートアップ開始
			m_StartSetup = true;

			// ロードしたモデルを作業用GameObjectに配置する
			var setupWorkGo = new GameObject( "SetupWork" );

			// おまじない的な
			m_Animator.enabled = false;

			// 現在存在する子オブジェクトを破棄
			List<GameObject> childObjectsToDestroy = new List<GameObject>( );
			// Collects the children first and destroys them after the loop, so that the loop is
			// not walking the transform while it changes. Children named in DontEraseGo, such as
			// "CamTarget", are kept.
			foreach (Transform child in transform)
			{
				if( CheckDontErase( child.name ) == false)
					childObjectsToDestroy.Add( child.gameObject );
			}
			foreach (GameObject child in childObjectsToDestroy)
			{
				DestroyImmediate( child );
			}
			childObjectsToDestroy.Clear( );

			// パーツオブジェクトの生成
			// サーバーからの受信タイミングなどで、
			// （スタートアップが終了する前に）最終的な組み合わせが決まっていない箇所がある場合の
			// パーツ生成相違を無くすため別処理化
			yield return CreateParts( setupWorkGo.transform );


			// 生成されたパーツを結合関数に渡す配列に格納する
			foreach( Transform pt in setupWorkGo.transform )
			{
				childObjectsToDestroy.Add( pt.gameObject );
			}

			// リクエストされたパーツの生成に失敗していた場合、作業用オブジェクトを削除して処理を中断する
			// エラーが起こらなかったとしてもここは処理されるので終了のコールバックを呼ぶ
			if( childObjectsToDestroy.Count == 0 )
			{
				AppDebug.Debug.LogWarning( "StartSetup : model not found" );
				m_StartSetup = false;
				DestroyImmediate( setupWorkGo );
				ExecuteEvents.Execute<IChrModelSetupMessage>( transform.parent.gameObject, null, (tgt, y) => { tgt.OnModelSetupPreEnd(); } );
				ExecuteEvents.Execute<IChrModelSetupMessage>( transform.parent.gameObject, null, (tgt, y) => { tgt.OnModelSetupEnd(); } );
				yield break;
			}


			GameObject boneRootGo = new GameObject( BoneRoot );
			boneRootGo.transform.SetParent( setupWorkGo.transform, false );
			boneRootGo.transform.SetAsFirstSibling( );

			/* モデルをマージする */
			Utility.ModelMerge.DoMerge( setupWorkGo, boneRootGo, IsNoCombine );

			// 結合結合!!
			Utility.AcceComponentCombiner.DoCombine( boneRootGo, boneRootGo, childObjectsToDestroy.ToArray() );

			// 結合して空になったので元のゲームオブジェクトを破棄
			foreach (GameObject child in childObjectsToDestroy)
			{
				DestroyImmediate( child );
			}


			// モデルをセットアップ、本来親となるオブジェクトから移動 作業ルートオブジェクトは役目を終えたら破棄
			MoveParent( setupWorkGo.transform, transform );
			DestroyImmediate( setupWorkGo );
			// Waits one frame after the hierarchy change before the Animator is rebound.
			yield return null;

			// アバター/アニメ再設定
			SetupGender( );

			ReActive(transform);
			ChangeLayer( transform, ObjectLayer.Character );

			// スタートアップ終了
			m_StartSetup = false;
			ExecuteEvents.Execute<IChrModelSetupMessage>( transform.parent.gameObject, null, (tgt, y) => { tgt.OnModelSetupPreEnd(); } );
			ExecuteEvents.Execute<IChrModelSetupMessage>( transform.parent.gameObject, null, (tgt, y) => { tgt.OnModelSetupEnd(); } );
		}

		static readonly string[] DontEraseGo = new string[] { "CamTarget" };
		bool CheckDontErase( string name )
		{
			for( int i = 0; i < DontEraseGo.Length; ++i )
			{
				if( DontEraseGo[i].Equals( name ) )
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// オブジェクト移動 unity4.2以降Reparent関数の無いバージョンは↓を使う
		/// </summary>
		/// <param name="src"> 移動対象となる子ゲームオブジェクトを持っているTransform </param>
		/// <param name="dest"> 移動先Transform </param>
		private void MoveParent( Transform src, Transform dest )
		{
			List<Transform> childObjectsToMove = new List<Transform>( );
			for( int i = 0; i < src.transform.childCount; ++i )
			{
				var child = src.transform.GetChild( i );
				// Skips this object so it is never parented under itself.
				if( child == this.transform )
					continue;			

				childObjectsToMove.Add( child );
			}
			for( int i = 0; i < childObjectsToMove.Count; ++i )
			{
				Transform child = childObjectsToMove[i];
				child.SetParent( dest, false );
			}
		}

		/// <summary>
		/// 自分のオブジェクト以下のゲームオブジェクトSetActiveを再指定
		/// </summary>
		/// <param name="root"></param>
		private void ReActive( Transform root )
		{
			for( int i = 0; i < root.transform.childCount; ++i )
			{
				Transform child = root.transform.GetChild( i );
				if( child == this.transform )
					continue;

				// Turning each child off and on again makes it re-run its enable handling in the
				// new hierarchy. This object is skipped.
				child.gameObject.SetActive( false );
				child.gameObject.SetActive( true );
			}
		}

		/// <summary>
		/// 性別切り替え時の再設定
		/// </summary>
		public void SetupGender()
		{
			// アバター/アニメ再設定
			switch( m_Gender )
			{
				case ChrDefine.eGender.MALE:
					if( m_MaleAvatar != null )
					{
						m_Animator.avatar = m_MaleAvatar;
					}
					if( m_MaleAnmt != null )
					{
						m_Animator.runtimeAnimatorController = m_MaleAnmt;
					}
					break;
				case ChrDefine.eGender.FEMALE:
					if( m_FemaleAvatar != null )
					{
						m_Animator.avatar = m_FemaleAvatar;
					}
					if( m_FemaleAnmt != null )
					{
						m_Animator.runtimeAnimatorController = m_FemaleAnmt;
					}
					break;
			}
			m_Animator.enabled = true;
			m_Animator.Rebind( );
		}

		/// <summary>
		/// パーツ生成
		/// Androidの時、ロードしてアセットが生成されるのは次Waitしなければならないので連続処理でパーツリストを回す
		/// 複数存在する場合はバンドル展開が終わらずに生成されないパーツが存在したので完了次第の処理にした
		/// </summary>
		/// <param name="model"></param>
		/// <returns></returns>
		private IEnumerator CreateParts( Transform model )
		{
			// Only parts whose load is complete are instantiated. Each part's enumerator is
			// stepped by hand so its yields pass through this coroutine, and the last value it
			// yields is taken as the created object.
			for( int i = 0; i < m_Parts.Count; ++i )
			{
				var part = m_Parts[i];
				if( part.IsLoadComplete() == false )
					continue;

				var coroutine = part.InstantiateAsync();
				while( coroutine.MoveNext() )
				{
					yield return coroutine.Current;
				}

				GameObject retPart = coroutine.Current as GameObject;

				// A part that produced nothing, or something other than a GameObject, is skipped
				// without error.
				if( null == retPart )
					continue;

				SetupParts( retPart, model, part.No );
			}
		}

		/// <summary>
		/// コンバイン準備
		/// </summary>
		/// <param name="partGo"></param>
		/// <param name="model"></param>
		/// <param name="no"></param>
		private void SetupParts( GameObject partGo, Transform model, int no )
		{
			var meshs = partGo.GetComponentsInChildren<SkinnedMeshRenderer>( );

			// ジオメトリ
			if( meshs != null && meshs.Length > 0 )
			{
				for( int j = 0; j < meshs.Length; j++ )
				{
					var obj = meshs[j].gameObject;

					// Tags each skinned mesh object with the part number so PART_REGEX can later
					// read it back, e.g. part 2 turns "Hair" into "Hair__Pt2".
					obj.name = obj.name + PART_STR + no;
				}
			}

			// 配置
			partGo.transform.SetParent( model, false );
		}

		private void ChangeLayer( Transform baseTrans, int layer)
		{
			var tmList = baseTrans.GetComponentsInChildren<Transform>( );
			foreach( var tm in tmList)
			{
				tm.gameObject.layer = layer;
			}
		}

		public void ChangeLayerDefault()
		{
			ChangeLayer( transform, ObjectLayer.Default );
		}
		public void ChangeLayerCharacter()
		{
			ChangeLayer( transform, ObjectLayer.Character );
		}

	
		/// <summary>
		/// Stops any pending loads and moves this object under a new persistent root named
		/// "SavedModel" plus sufix, replacing any old one of that name. The Animator reference is
		/// rebound and dropped because the Animator stays on the old parent. The object is then
		/// deactivated, and m_IsSaved blocks further requests and saves.
		/// </summary>
		public void SaveModel( string sufix )
		{
			if( m_IsSaved )
				return;

			GameObject go = GameObject.Find( "SavedModel" + sufix );
			if( null != go )
				DestroyImmediate( go );

			// ロード処理を終了
			EndPartsLoading();

			// 持ち主ごと保存
			go = new GameObject( "SavedModel" + sufix );
			DontDestroyOnLoad( go );

			if( null != m_Animator )
				m_Animator.enabled = false;
			
			// 移動
			transform.SetParent( go.transform, false );

			if( null != m_Animator )
			{
				m_Animator.Rebind();
				m_Animator = null;
			}

			// 見えないように移動した先でレイヤーを下げる
			ChangeLayer( transform, ObjectLayer.Default );

			// 保存完了したので二重登録しないようにする
			m_IsSaved = true;

			gameObject.SetActive( false );
		}

		public void RevertSaveModel( Transform parent )
		{
			gameObject.SetActive( true );

			// The coroutine below needs the component enabled to be started.
			if( !enabled )
				enabled = true;

			// Named by string, so that this stop call matches the coroutine started on the next
			// line.
			StopCoroutine( "_RevertSaveModel" );
			StartCoroutine( "_RevertSaveModel", parent );
		}

		/// <summary>
		/// Removes any child named "model" under the new parent, moves this object there and
		/// destroys the saved root it came from. It then rebinds the parent's Animator and rebuilds
		/// the requests from what was loaded. The frame waits split these steps before the end
		/// messages are sent.
		/// </summary>
		private IEnumerator _RevertSaveModel( Transform parent )
		{
			// InitLoad開始コールバック呼び出しUIロードキャラ準備中表示などを描画させないため
			if( null != m_InitLoadStartCB )
			{
				m_InitLoadStartCB();
			}

			var old = transform.parent;

			// Looks only at direct children of parent, so a "model" object deeper down stays.
			Transform oldModel = parent.transform.Find( "model" );
			if( null != oldModel )
			{
				DestroyImmediate( oldModel.gameObject );
			}

			yield return null;
			transform.SetParent( parent, false );
			DestroyImmediate( old.gameObject );

			// Animator再設定
			yield return null;
			Initialize( parent.gameObject );
			SetupGender( );

			RevertRequestParts( );

			ReActive( transform );
			// 見えるようにレイヤーを戻す
			yield return null;
			ChangeLayer( transform, ObjectLayer.Character );

			m_IsSaved = false;

			ExecuteEvents.Execute<IChrModelSetupMessage>( transform.parent.gameObject, null, (tgt, y) => { tgt.OnModelSetupPreEnd(); } );
			ExecuteEvents.Execute<IChrModelSetupMessage>( transform.parent.gameObject, null, (tgt, y) => { tgt.OnModelSetupEnd(); } );
		}

		/// <summary>
		/// Rebuilds one request per part entry from its loaded model name and kind. The remove
		/// target is not copied, so it keeps the class default.
		/// </summary>
		private void RevertRequestParts()
		{
			m_RequestParts.Clear();
			for( int i = 0; i < m_Parts.Count; ++i )
			{
				m_RequestParts.Add( new ChrPartsRequest
				{
					m_Name = m_Parts[i].LoadModelName,
					m_Kind = m_Parts[i].PartKind,
				} );
			}
		}

		public static ChrModelCtrl GetSavedModel( string sufix )
		{
			GameObject go = GameObject.Find( "SavedModel" + sufix );
			if( null == go )
			{
				AppDebug.Debug.Log( "Not Found Saved Model : SavedModel" + sufix );
				return null;
			}

			// Searches inactive children too, since SaveModel deactivates the saved object.
			return go.GetComponentInChildren<ChrModelCtrl>( true );
		}

		[ContextMenu( "DebugSave" )]
		private void DebugSave()
		{
			// Keeps the old parent, because SaveModel moves this object away from it; destroying
			// it afterwards leaves the saved copy alone.
			GameObject go = transform.parent.gameObject;

			SaveModel( "_Main" );
			Destroy( go );
		}

		[ContextMenu( "DebugAnmRebind" )]
		private void DebugAnmRebind()
		{
			if( null == m_Animator )
				return;

			m_Animator.Rebind();
		}

		/// <summary>
		/// Copies the first nine requests into the template's numbered fields. A slot without a
		/// request leaves that field as it was.
		/// </summary>
		public void SetupForChrTempData( ref ChrTemplateData temp )
		{
			temp.m_Gender = Gender;

			ChrPartsRequest part = GetRequestParts( 0 );
			if( null != part )
			{
				temp.m_Parts1 = part.m_Name;
				temp.m_PartsKind1 = part.m_Kind;
				temp.m_RemoveParts1 = part.m_RemoveParts;
			}

			part = GetRequestParts( 1 );
			if( null != part )
			{
				temp.m_Parts2 = part.m_Name;
				temp.m_PartsKind2 = part.m_Kind;
				temp.m_RemoveParts2 = part.m_RemoveParts;
			}

			part = GetRequestParts( 2 );
			if( null != part )
			{
				temp.m_Parts3 = part.m_Name;
				temp.m_PartsKind3 = part.m_Kind;
				temp.m_RemoveParts3 = part.m_RemoveParts;
			}

			part = GetRequestParts( 3 );
			if( null != part )
			{
				temp.m_Parts4 = part.m_Name;
				temp.m_PartsKind4 = part.m_Kind;
				temp.m_RemoveParts4 = part.m_RemoveParts;
			}

			part = GetRequestParts( 4 );
			if( null != part )
			{
				temp.m_Parts5 = part.m_Name;
				temp.m_PartsKind5 = part.m_Kind;
				temp.m_RemoveParts5 = part.m_RemoveParts;
			}

			part = GetRequestParts( 5 );
			if( null != part )
			{
				temp.m_Parts6 = part.m_Name;
				temp.m_PartsKind6 = part.m_Kind;
				temp.m_RemoveParts6 = part.m_RemoveParts;
			}

			part = GetRequestParts( 6 );
			if( null != part )
			{
				temp.m_Parts7 = part.m_Name;
				temp.m_PartsKind7 = part.m_Kind;
				temp.m_RemoveParts7 = part.m_RemoveParts;
			}

			part = GetRequestParts( 7 );
			if( null != part )
			{
				temp.m_Parts8 = part.m_Name;
				temp.m_PartsKind8 = part.m_Kind;
				temp.m_RemoveParts8 = part.m_RemoveParts;
			}

			part = GetRequestParts( 8 );
			if( null != part )
			{
				temp.m_Parts9 = part.m_Name;
				temp.m_PartsKind9 = part.m_Kind;
				temp.m_RemoveParts9 = part.m_RemoveParts;
			}
		}
	}
}
