/*
 * Shows a popup that lists a user's awards over a UserProfilePop main scene. The owner must call
 * SetMainScene before MenuIN, and SetListItemPref before CreateListView, because both are used
 * without further setup. SetupListView then fills the list from profile data. Opening activates
 * the object, locks the main scene and fires the animator's IN trigger. Closing fires Out and
 * locks this popup's buttons, then a serialized coroutine waits for the POP_Out animator state to
 * end before it unlocks the main scene and deactivates. Each list row is filled through
 * itemDataChangedCallback, which looks up its award in the MstAward master data fetched during
 * setup.
 */
using AppDebug;
using UnityEngine;
using Zenlavan;

namespace App
{
	public class AchievementAwardPop : MonoBehaviour
	{
		//	----------------------------------------
		//	!* member.
		//	----------------------------------------
		//	UI部品へのパス.
		const string Path = "UI_Layout_POP_Common_Achievement/";

		//	UI部品の親.
		private Zenlavan.UIPartsRoot m_UIPartsRoot = null;

		//	操作可能か..
		private bool m_IsInteractable = false;
		/// <summary>
		/// Mirrors the value last passed to SetInteractable, so it stays false until MenuIN runs.
		/// </summary>
		public bool IsInteractable { get { return m_IsInteractable; } }

		//	Main Scene.
		private UserProfilePop m_MainScene = null;

		//	アニメーター.
		private Animator m_Animator = null;

		//	開いているかフラグ.
		private bool m_IsMenuIn = false;

		//	リストビュー.
		private ListView m_ListView = null;
		/// <summary>
		/// Prefab instantiated for each list row; CreateListView returns without creating anything
		/// while this is null.
		/// </summary>
		private GameObject m_ListItemPref = null;
		/// <summary>
		/// Assigned in SetupListView and read by itemDataChangedCallback, so it must be set before
		/// rows are bound.
		/// </summary>
		private MstAward m_MstAward = null;

		//	----------------------------------------
		//	!* function.
		//	----------------------------------------
		public void SetMainScene( UserProfilePop main )
		{
			m_MainScene = main;
		}

		public void SetListItemPref( GameObject pref )
		{
			m_ListItemPref = pref;
		}

		/// <summary>
		/// Unityイベント：起動時に呼ばれる.
		/// </summary>
		void Awake()
		{
			//	UI部品の親を登録する.
			m_UIPartsRoot = gameObject.AddComponent<UIPartsRoot>();

			// Passing true also searches inactive children. MenuIN and MenuOut use m_Animator
			// without a null check, so the layout needs an Animator.
			var anime = m_UIPartsRoot.GetComponentInChildren< Animator >(true);
			if( null != anime )
			{
				m_Animator = anime;
			}

			//	Buttonへのイベント登録をする.
			GameObject back = m_UIPartsRoot.FindChildGameObject( Path + "Window/Button_N" );
			if( null != back )
			{
				App.UIUtil.AddEventHandler( back, OnCloseButton );
			}
		}

		/// <summary>
		/// 操作可能を設定.
		/// </summary>
		/// <param name="b"></param>
		public void SetInteractable( bool b )
		{
			// Before Awake has created the parts root, the call is ignored and the flag keeps its
			// old value.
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
				}
			);
		}

		/// <summary>
		/// ポップアップを開く.
		/// </summary>
		public void MenuIN()
		{
			gameObject.SetActive( true );
			// m_MainScene is used without a null check, so SetMainScene must have been called
			// first.
			m_MainScene.SetInteractable( false );

			// Re-enabling happens before the already-open check, so calling MenuIN on an open
			// popup still restores its buttons.
			this.SetInteractable( true );

			//	すでに開いている場合は処理を抜ける.
			if( m_IsMenuIn )
			{
				return;
			}

			// Resetting first clears any pending IN trigger, so the transition fires only once.
			m_Animator.ResetTrigger( "IN" );
			m_Animator.SetTrigger( "IN" );
			m_IsMenuIn = true;
		}

		/// <summary>
		/// ポップアップを閉じる.
		/// </summary>
		public void MenuOut()
		{
			//	すでに閉じている場合は処理を抜ける.
			if( false == m_IsMenuIn )
			{
				return;
			}

			m_Animator.ResetTrigger( "Out" );
			m_Animator.SetTrigger( "Out" );

			//	操作中に変更.
			this.SetInteractable( false );

			// The flag is cleared right away, so another MenuOut during the closing animation
			// returns early instead of starting a second coroutine.
			m_IsMenuIn = false;

			//	演出終了処理をする.
			CoroutineManager.BeginSerializer()
				.Add( CoroutineManager.WaitForFrames( 1 ) )	//	Stateが切り替わるのに1frame後に判定しないと間違えるためウェイト.
				.Add( CoroutineManager.While
		        (
					//	演出終了を待機した後にポップアップを閉じる.
					()=>
					{
						// Returning true keeps the While step waiting; returning null ends it once
						// the animator has left POP_Out.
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
						// The main scene is unlocked only after the closing animation finishes, so
						// it never takes input while the popup is still visible.
						m_MainScene.SetInteractable( true );
               			this.gameObject.SetActive( false );
                		return null;
		           	}
               	))
		   	   	.AsStart("MenuOut"); // 開始する.
		}

		/// <summary>
		/// 開いているか.
		/// </summary>
		/// <returns></returns>
		public bool IsMenuIn()
		{
			// Reads activeSelf rather than m_IsMenuIn, so this stays true during the closing
			// animation until the final step deactivates the object.
			return gameObject.activeSelf;
		}

		/// <summary>
		/// アニメーションが終了しているか.
		/// </summary>
		/// <returns></returns>
		private bool IsMenuOut()
		{
			// Only layer 0 is checked; any other state counts as finished.
			if( m_Animator.GetCurrentAnimatorStateInfo(0).IsName( "POP_Out" ) )
			{
				return false;
			}

			return true;
		}

		//	------------------------------------------------------------
		//	!* UIイベント処理.
		//	------------------------------------------------------------

		/// <summary>
		/// 戻るボタンイベント処理.
		/// </summary>
		/// <param name="target"></param>
		/// <param name="param"></param>
		/// <returns></returns>
		private object OnCloseButton( GameObject target, params object[] param )
		{
			SoundPlayer.CANCEL();
			this.MenuOut();
			return null;
		}



		//	------------------------------------------------------------
		//	!* リストビュー処理.
		//	------------------------------------------------------------


		/// <summary>
		/// リストビュー生成.
		/// </summary>
		public void CreateListView()
		{
			// Guard so that at most one list view is ever created; later calls do nothing.
			if( null != m_ListView )
			{
				return;
			}

			if( null == m_ListItemPref )
			{
				return;
			}

			//	リストビューの親を検索する.
			GameObject parent = m_UIPartsRoot.FindChildGameObject( Path + "Window/ScrollView_Achievement/ScrollView" );
			if( null == parent )
			{
				return;
			}
			RectTransform parentRect = parent.transform as RectTransform;

			//	生成.
			m_ListView = LVUtil.InitListView<ListView>( ListViewBase.Direction.Vertical, parentRect, "AchievementListView", m_ListItemPref );

			//	コールバック登録.
			m_ListView.SetInitializeItemCallback( initializeItemCallback );
			m_ListView.SetItemDataChangedCallback( itemDataChangedCallback );
		}


		/// <summary>
		/// リストビューセットアップ.
		/// </summary>
		public void SetupListView( UserProfileData profileData )
		{
			//	リストビューが未生成の場合は何もしない.
			if( null == m_ListView )
			{
				return;
			}

			//	プロフィール未取得.
			if( null == profileData.awardList )
			{
				return;
			}

			// Clearing both the data and the item objects makes a repeated setup replace the list
			// instead of appending to it.
			m_ListView.RemoveItemDataAll();
			m_ListView.RemoveItemAll();

			m_MstAward = Singleton<MasterDataManager>.Instance.GetAccessObject<MstAward>( null );

			for( int i=0; i<profileData.awardList.Length; i++ )
			{
				ProfileAwardData award = profileData.awardList[ i ];
				// Keys are item0, item1 and so on, in the order of awardList; each entry carries
				// its ProfileAwardData as the payload.
				m_ListView.AddItemData<ListItemData>( "item" + i, award );
			}

			//	並べる.
			m_ListView.RepositionItem();

			//	初期ポジションに戻す.
			m_ListView.ScrollPosition = new Vector2( 0, 1 );
		}


		//	UI初期化処理.
		private object initializeItemCallback( GameObject target, object[] cbParams )
		{
			var item = cbParams[ 0 ] as ListItem;

			if( null == item )
			{
				return null;
			}

			// Nothing is initialized per row; all text is set in itemDataChangedCallback.
			return null;
		}

		//	UIに値を反映する処理.
		private object itemDataChangedCallback( GameObject target, object[] cbParams )
		{
			var item = cbParams[ 0 ] as ListItem;
			var data = cbParams[ 1 ] as ListItemData;

			if( null == item || null == data )
			{
				return null;
			}

			ProfileAwardData awardData = data.ItemData as ProfileAwardData;

			// The master lookup key is the award id as a string, for example 12 becomes "12".
			AwardInfo awardMst = m_MstAward.GetAward( awardData.awardId.ToString() );

			if( null == awardMst )
			{
				AppDebug.Debug.LogError( "Award Id invalid : {0}", awardData.awardId );
				return null;
			}

			//	Nameの反映.
			ListViewUtility.LVUtil_setListItemLabel( item, "Text_Achievement", string.Format( "{0}", awardMst.name ) );
			ListViewUtility.LVUtil_setListItemLabel( item, "Text_AwardCondition", string.Format( "{0}", awardMst.detail ) );
			// The count is shown in parentheses, for example a count of 3 reads "(x3)".
			ListViewUtility.LVUtil_setListItemLabel( item, "Text_Achievement_Num", string.Format( "(x{0})", awardData.count ) );

			return null;
		}
	}
}
