//==========================================
//
//	アバター鑑賞.
//
//==========================================

//	using宣言.
using AppDebug;
using UnityEngine;
using System;
using System.Collections;
using Zenlavan;
using System.Collections.Generic;


namespace App
{
	/// <summary>
	/// アバター鑑賞.
	/// </summary>
	public class AvatarViewPop : MonoBehaviour 
	{
		//==========================================================
		//	!* 定数.
		//==========================================================

		//	UIパーツへのパス.
		const string Path = "UI_Layout_POP_AvatarView/Window/";


		//==========================================================
		//	!* 変数.
		//==========================================================

		//	UI部品の親.
		private Zenlavan.UIPartsRoot m_UIPartsRoot = null;

		//	メインシーン側のインタラクタブル変更処理.
		private Action<bool> m_MainInteractable = null;

		//	ポップアップ開閉アニメーション.
		private Animator m_InOutAnimator = null;

		//	操作可能か.
		private bool m_IsInteractable = false;

		//	プロフィールデータ.
		private UserProfileData m_ProfileData = null;

		//	アバター.
		private CharacterCreate m_AvatarChr = null;

		//	アバター用ライト.
		private Light m_AvatarViewPopLight = null;
		/// <summary>
		/// Lights elsewhere in the scene that InactivateOutsideLight switched off;
		/// RemoveInactiveOutsideLight switches them back on.
		/// </summary>
		private List< Light > m_OutsideLight = new List< Light >();


		/// <summary>
		/// メインシーン側のインタラクタブル変更処理を登録.
		/// </summary>
		/// <param name="cb"></param>
		public void SetMainInteractable( Action< bool > cb )
		{
			// Lets the popup lock and unlock the main scene without holding a reference to it; the
			// callback may be null, since every call site checks it.
			m_MainInteractable = cb;
		}

		/// <summary>
		/// IsInteractable.
		/// </summary>
		public bool IsInteractable{ get{ return m_IsInteractable; } }

		/// <summary>
		/// ユニティイベント：起動時に呼ばれる.
		/// </summary>
		void Awake()
		{
			//	UIパーツの親を登録.
			this.m_UIPartsRoot = gameObject.AddComponent< UIPartsRoot >();

			//	アニメーター処理.
			m_InOutAnimator = m_UIPartsRoot.FindComponent< Animator >( "UI_Layout_POP_AvatarView" );

			//	Buttonへのイベント登録.
			GameObject backButton = m_UIPartsRoot.FindChildGameObject( Path + "Button_Return" );
			if( null != backButton )
			{
				App.UIUtil.AddEventHandler( backButton, OnCloseButton );
			}
		
			//	ライト退避.
			m_AvatarViewPopLight = m_UIPartsRoot.FindComponent< Light >( "Directional light" );

			// The popup starts hidden; MenuIN activates it again.
			gameObject.SetActive( false );
		}

		/// <summary>
		/// 戻るボタンイベント処理.
		/// </summary>
		/// <param name="target"></param>
		/// <param name="param"></param>
		/// <returns></returns>
		private object OnCloseButton( GameObject target, params object[] param )
		{
			SoundPlayer.CANCEL();
			// Both arguments are passed as null because MenuOut does not read them.
			this.MenuOut( null, null );
			return null;
		}


		//==========================================================
		//	!* メニュー開閉処理.
		//==========================================================

		/// <summary>
		/// メニュー表示.
		/// </summary>
		/// <param name="profile"></param>
		public void MenuIN( UserProfileData profile )
		{ 
			//	通常のプール処理なので自分でActiveをオンにする.
			gameObject.SetActive( true );

			//	メインシーン操作不能に変更する．
			if( null != m_MainInteractable )
			{
				// Locks the main scene for as long as the popup is open; the last step of MenuOut
				// unlocks it.
				m_MainInteractable( false );
			}

			//	プロジェクトに配置されている照明を消す.
			this.InactivateOutsideLight();

			//	profile取得する.
			StartCoroutine( SetupAvatarInfo( profile ) );

			//	アニメーション.
			if( null == m_InOutAnimator )
			{
				// The object is already active and the avatar setup has already started, so both
				// still happen when no animator is present.
				return;
			}

			m_InOutAnimator.ResetTrigger( "IN" );
			m_InOutAnimator.SetTrigger( "IN" );
		}

		/// <summary>
		/// メニュー非表示.
		/// </summary>
		/// <param name="target"></param>
		/// <param name="menuParam"></param>
		public void MenuOut( GameObject target, object menuParam )
		{
			//	アニメーション.
			if( null == m_InOutAnimator )
			{
				// Without an animator MenuOut changes nothing: the lights, the interactable state
				// and the active state all stay as they are.
				return;
			}

			m_InOutAnimator.ResetTrigger( "Out" );
			m_InOutAnimator.SetTrigger( "Out" );

			// Buttons are locked at once so the return button cannot start a second close during
			// the animation.
			this.SetInteractable( false );

			// Clearing the profile here means a reopen works only from the profile passed to
			// MenuIN.
			m_ProfileData = null;

			//	演出終了処理をする.
			CoroutineManager.BeginSerializer()
				.Add( CoroutineManager.WaitForFrames( 1 ) )	//	Stateが切り替わるのに1frame後に判定しないと間違えるためウェイト.
				.Add( CoroutineManager.While
		        (
		        	()=>
		        	{
		        		// Returning true keeps waiting; returning null ends the wait once the
		        		// animator is no longer in the Out state.
		        		if( IsMenuOut() )
		        		{
		        			return null;
		        		}
		        		return true;
		        	}
		        ))
               	.Add( CoroutineManager.Function
               	(
               		()=>
               		{
                        // The scene lights were already restored synchronously when MenuOut ran;
                        // only the main-scene unlock and the deactivation wait for the animation.
                        if( null != m_MainInteractable )
                        {
                            m_MainInteractable( true );
                        }

			            //	非表示.
			            gameObject.SetActive( false );
                		return null;
		           	}
               	))
		   	   	.AsStart("MenuOut"); // 開始する.

			//	プロジェクト側の照明を元に戻す.
			this.RemoveInactiveOutsideLight();
		}

		/// <summary>
		/// ポップアップを開いているか.
		/// </summary>
		/// <returns></returns>
		public bool IsMenuIn()
		{
			// Stays true during the closing animation, because deactivation happens only in the
			// last serializer step.
			return this.gameObject.activeSelf;
		}
		
		//	閉じる演出が終わっているか.
		private bool IsMenuOut()
		{
			// Only layer 0 is checked, and only the state named Out counts as still closing.
			if( m_InOutAnimator.GetCurrentAnimatorStateInfo(0).IsName( "Out" ) )
			{
				return false;
			}
			
			return true;
		}

		/// <summary>
		/// 操作可能を設定.
		/// </summary>
		/// <param name="b"></param>
		public void SetInteractable( bool b )
		{
			// Calls made before Awake has created the parts root are ignored.
			if( null == m_UIPartsRoot )
			{
				return;
			}

			m_IsInteractable = b;

			//	Buttonの操作可能を設定.
			m_UIPartsRoot.ApplyComponentAction<UnityEngine.UI.Button>
			(
				( comp )=>
				{
					var but = comp as UnityEngine.UI.Button;
					but.interactable = b;
				}, false
			);
		}

		//==========================================================
		//	!* アバター処理.
		//==========================================================

		/// <summary>
		/// アバターのセットアップ.
		/// </summary>
		/// <param name="profile">プロフィールデータ.</param>
		private IEnumerator SetupAvatarInfo( UserProfileData profile ) 
		{
			// The profile is stored before the null check, so a null profile also clears
			// m_ProfileData.
			m_ProfileData = profile;
			if( null == m_ProfileData )
			{
				yield break;
			}

			//	Posポイント検索.
			PosPointBase posPoint = this.transform.GetComponentInChildren< PosPointBase >();
			// The avatar is parented under this point. Without it, setup ends before the loading
			// screen starts.
			if( null == posPoint )
			{
				yield break;
			}

			// Both later exits, on load failure and on success, call EndLoading and re-enable the
			// buttons.
			LocalSystem< Scene.NowLoading >.Instance.StartLoadingS();

			SetInteractable( false );

			//	既に生成されている場合は削除する.
			if( null != m_AvatarChr )
			{
				// After DestroyImmediate, Unity's overloaded null comparison treats m_AvatarChr as
				// null, so IsLoadChrEnd cannot mistake the old avatar for the new one.
				UnityEngine.Object.DestroyImmediate( m_AvatarChr.gameObject );
			
			}

			//	Prefabロード&生成と各種プロフィール適応.
			{
				var coroutine = CoroutineManager.BeginSerializer( );
				// Captured by the load callback and by the wait step, so the wait also ends when
				// the loaded object is not a GameObject.
				bool isLoadFailed = false;

				// Adds one unit to the loading progress total; EndProgressDelay(1) below completes
				// it.
				Scene.NowLoading.AddProgressTotal( 1 );
				coroutine.Add( Zenlavan.ResourceLoader.LoadPrefab( "cmn/chr.assetbundle", "ChrCreatePref", posPoint.transform, true )
					, ( obj )=>
					{
						//	ロードさせたプレハブをメンバ変数に記録する.
						var	chrCreatePref = obj as GameObject;
						if( null == chrCreatePref )
						{
							isLoadFailed = true;
							return null;
						}

						m_AvatarChr = chrCreatePref.GetComponent< CharacterCreate >();
						// The prefab is loaded under the position point, and resetting its local
						// transform places the avatar exactly on that point.
						m_AvatarChr.transform.localPosition = Vector3.zero;
						m_AvatarChr.transform.localRotation = Quaternion.identity;

						return null;
					});
				coroutine.Add( Scene.NowLoading.EndProgressDelay( 1 ) );

				// Waits until the new avatar reports IsInit, or until the load has failed.
				coroutine.Add( CoroutineManager.While
					(
						()=>
						{
							//	Playerの生成の終わりまで待機する.
							if( true == IsLoadChrEnd() || isLoadFailed )
							{
								return null;
							}
							
							return true;
						})
					                     );
				
				// The serializer is driven inside this coroutine by yielding each of its steps, so
				// the code below runs only after loading and the wait have finished.
				var enumerator = coroutine.GetEnumerator();
				while( enumerator.MoveNext() )
				{
					yield return enumerator.Current;
				}
			}

			// A failed load leaves m_AvatarChr null; the loading screen is closed and the buttons
			// are unlocked without dressing an avatar.
			if( null == m_AvatarChr )
			{
				LocalSystem< Scene.NowLoading >.Instance.EndLoading();
				SetInteractable( true );
				yield break;
			}

			//	プロフィールから着せ替え情報を渡しPrefabの着せ替え.
			ChrTemplateData temp;
			// Builds a dressing template from the profile and applies it to the new avatar.
			ChrTemplateData.LoadToUserProfileData( out temp, profile );

			// The model stays on the default layer while its parts change, and moves to the
			// character layer only after IsChangeEnd; the loop waits one frame at a time.
			m_AvatarChr.GetModelCtrl.ChangeLayerDefault();
			m_AvatarChr.SetChrFromChrTemplate( temp, true );
			while( false == m_AvatarChr.GetModelCtrl.IsChangeEnd )
			{
				yield return null;
			}
			m_AvatarChr.GetModelCtrl.ChangeLayerCharacter();

			AppDebug.Debug.Log( "********************************** end" );


			//	ロード終了.
			LocalSystem< Scene.NowLoading >.Instance.EndLoading();

			// Buttons are unlocked only after dressing has finished.
			SetInteractable( true );
		}

		/// <summary>
		/// プレイヤーのキャラクター生成が終わっているか.
		/// </summary>
		/// <returns></returns>
		private bool IsLoadChrEnd()
		{
			// A missing or destroyed avatar counts as not finished.
			if( null == m_AvatarChr )
			{
				return false;
			}
			
			if( false == m_AvatarChr.IsInit )
			{
				return false;
			}
			
			return true;
		}

		//	アバター用以外のライトを切る.
		private void InactivateOutsideLight()
		{
			// The list is cleared on each call, so only lights switched off by the latest call are
			// restored later.
			m_OutsideLight.Clear();

			Light[] lights = UnityEngine.Object.FindObjectsOfType< Light >();
			foreach( var l in lights )
			{
				// Instance ids are compared to skip the popup's own light. m_AvatarViewPopLight is
				// used without a null check, so the layout needs a light named Directional light.
				if( l.GetInstanceID() != m_AvatarViewPopLight.GetInstanceID() )
				{
					// Only lights that were on are recorded, so lights that were already off stay
					// off after the restore.
					if( true == l.enabled )
					{
						l.enabled = false;
						m_OutsideLight.Add( l );
					}
				}
			}
		}

		//	消したプロジェクト側の照明を元に戻す.
		private void RemoveInactiveOutsideLight()
		{
			for( int i=0; i<m_OutsideLight.Count; i++ )
			{
				// Unity's null comparison also skips lights destroyed since they were switched
				// off.
				if( m_OutsideLight[ i ] != null )
				{
					m_OutsideLight[ i ].enabled = true;
				}
			}
		}

		/// <summary>
		/// Lights switched off by MenuIN come back even if the popup is destroyed without being
		/// closed.
		/// </summary>
		void OnDestroy()
		{
			//	プロジェクト側に配置してある照明を復元.
			this.RemoveInactiveOutsideLight();
		}
	}
}
