using UnityEngine;
using UnityEngine.UI;
using Zenlavan;

namespace App
{
	/// <summary>
	/// Profile pop-up of one player (from UserProfileManager). While open it turns the main scene's input off,
	/// and gives it back once the close animation has left the "POP_Out" state.
	/// </summary>
	public class UserProfilePop : MonoBehaviour
	{
		//	UI部品へのパス.
		const string Path = "UI_Layout_POP_Common_FollowerProfile/Window/";

		private UIPartsRoot m_UIPartsRoot = null;
		private Animator m_Animator = null;

		private bool m_IsInteractable = false;
		public bool IsInteractable { get { return m_IsInteractable; } }

		private bool m_IsMenuIn = false;

		//	Main scene input, and the close notice (true when the pop-up changed something).
		private System.Action<bool> m_MainInteractable = null;
		private System.Action<bool> m_EndCallBack = null;

		private UserProfileData m_Profile = null;

		//	Award list pop-up, loaded on first use.
		private GameObject m_AwardPopGo = null;
		private AchievementAwardPop m_AwardPop = null;

		public void SetMainInteractable( System.Action<bool> cb )
		{
			m_MainInteractable = cb;
		}

		public void SetEndCallBack( System.Action<bool> cb )
		{
			m_EndCallBack = cb;
		}

		void Awake()
		{
			m_UIPartsRoot = gameObject.AddComponent<UIPartsRoot>();
			m_Animator = m_UIPartsRoot.GetComponentInChildren<Animator>( true );

			GameObject btn = m_UIPartsRoot.FindChildGameObject( Path + "Button_N" );
			if( null != btn )
			{
				UIUtil.AddEventHandler( btn, OnCloseButton );
			}
			btn = m_UIPartsRoot.FindChildGameObject( Path + "Button_Award" );
			if( null != btn )
			{
				UIUtil.AddEventHandler( btn, OnAwardButton );
			}

			//	MenuIN shows it.
			gameObject.SetActive( false );
		}

		void OnDestroy()
		{
			if( null != m_AwardPopGo )
			{
				Destroy( m_AwardPopGo );
			}
		}

		public void SetInteractable( bool b )
		{
			if( null == m_UIPartsRoot )
			{
				return;
			}
			m_IsInteractable = b;
			m_UIPartsRoot.ApplyComponentAction<Button>( ( comp ) => { ( comp as Button ).interactable = b; }, false );
		}

		/// <summary>
		/// Opens the pop-up with a profile; a null profile opens nothing.
		/// </summary>
		public void MenuIN( UserProfileData profile )
		{
			if( null == profile )
			{
				return;
			}
			m_Profile = profile;
			gameObject.SetActive( true );
			SetupInfo();

			if( null != m_MainInteractable )
			{
				m_MainInteractable( false );
			}
			SetInteractable( true );

			if( m_IsMenuIn )
			{
				return;
			}
			if( null != m_Animator )
			{
				m_Animator.ResetTrigger( "IN" );
				m_Animator.SetTrigger( "IN" );
			}
			m_IsMenuIn = true;
		}

		/// <summary>
		/// Closes the pop-up; the main scene gets its input back and the end callback runs after the animation.
		/// </summary>
		public void MenuOut()
		{
			if( !m_IsMenuIn )
			{
				return;
			}
			if( null != m_Animator )
			{
				m_Animator.ResetTrigger( "Out" );
				m_Animator.SetTrigger( "Out" );
			}
			SetInteractable( false );
			m_IsMenuIn = false;

			CoroutineManager.BeginSerializer()
				.Add( CoroutineManager.WaitForFrames( 1 ) )	//	the state changes one frame later.
				.Add( CoroutineManager.While( () => { return IsMenuOut() ? null : (object)true; } ) )
				.Add( CoroutineManager.Function( () =>
				{
					gameObject.SetActive( false );
					if( null != m_MainInteractable )
					{
						m_MainInteractable( true );
					}
					//	Nothing in the profile is changed from here.
					if( null != m_EndCallBack )
					{
						m_EndCallBack( false );
					}
					return null;
				} ) )
				.AsStart( "UserProfilePop MenuOut" );
		}

		/// <summary>
		/// Open, including the close animation.
		/// </summary>
		public bool IsMenuIn()
		{
			return gameObject.activeSelf;
		}

		private bool IsMenuOut()
		{
			if( null != m_Animator && m_Animator.GetCurrentAnimatorStateInfo( 0 ).IsName( "POP_Out" ) )
			{
				return false;
			}
			return true;
		}

		private void SetupInfo()
		{
			SetText( "Text_Name", m_Profile.nickname );
			SetText( "Text_ID", m_Profile.gameuserId );
			SetText( "Text_Stage", string.Format( "STAGE {0}", m_Profile.stage ) );
			SetText( "Text_Rank", m_Profile.rank.ToString() );
			SetText( "Text_Pt", m_Profile.btooomPoint.ToString() );
			SetText( "Text_BattleNum", m_Profile.battleNum.ToString() );
			SetText( "Text_WatchNum", m_Profile.watchNum.ToString() );
		}

		private void SetText( string name, string value )
		{
			Text txt = m_UIPartsRoot.FindComponent<Text>( Path + name );
			if( null != txt )
			{
				txt.text = value;
			}
		}

		private object OnCloseButton( GameObject target, object[] param )
		{
			SoundPlayer.CANCEL();
			MenuOut();
			return null;
		}

		/// <summary>
		/// Opens the award list of the shown profile.
		/// </summary>
		private object OnAwardButton( GameObject target, object[] param )
		{
			SoundPlayer.OK();
			if( null != m_AwardPop )
			{
				m_AwardPop.SetupListView( m_Profile );
				m_AwardPop.MenuIN();
				return null;
			}

			SetInteractable( false );
			CoroutineManager.BeginSerializer()
				.Add( ResourceLoader.LoadPrefab( "UI/Menu/Common.assetbundle", "UI_Canvas_POP_Common_Achievement", transform.parent ), ( obj ) =>
				{
					m_AwardPopGo = obj as GameObject;
					if( null == m_AwardPopGo )
					{
						SetInteractable( true );
						return new CoroutineManager.Break();
					}
					m_AwardPop = m_AwardPopGo.AddComponent<AchievementAwardPop>();
					m_AwardPop.SetMainScene( this );
					return null;
				} )
				.Add( ResourceLoader.LoadPrefab( "UI/Menu/Achievement.assetbundle", "UI_Parts_Achievement_Award_Item", null, false ), ( obj ) =>
				{
					AssetBundleAssetObject aobj = obj as AssetBundleAssetObject;
					m_AwardPop.SetListItemPref( null != aobj ? aobj.Asset as GameObject : null );
					m_AwardPop.CreateListView();
					m_AwardPop.SetupListView( m_Profile );
					m_AwardPop.MenuIN();
					return null;
				} )
				.AsStart( "AwardPop Load" );
			return null;
		}
	}
}
