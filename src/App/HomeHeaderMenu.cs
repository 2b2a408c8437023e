/*
 * Drives the home header bar: nickname, points, stage, money (TC) and gems. Each time the object
 * is enabled it waits half a second and then starts a loop. The loop reloads the player data,
 * refreshes the header and waits five seconds before the next pass. When money or gems change, a
 * count animation starts. A rise after the first reading also plays particle effects. m_TCPrev and
 * m_GemPrev hold the last fully shown amounts, with -1 meaning nothing shown yet. MenuIN and
 * MenuOut show and hide the bar, guarded by m_IsMenuIn. The plus buttons open the shop.
 */
using Zenlavan;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace App
{
	public class HomeHeaderMenu : MonoBehaviour
	{
		/// <summary>
		/// This single wait object is shared by both gain animations and reused on every yield.
		/// </summary>
		static readonly WaitForSeconds EFT_WAIT_FOR_SECONDS = new WaitForSeconds(1.5f);

		///// 定数定義 /////
		private const float GET_EFT_LIFE = 3.0f;	/// エフェクト寿命(Get)
		/// <summary>
		/// UP_EFT_LIFE is both the count-up duration and the lifetime of the para-up effect.
		/// </summary>
		private const float UP_EFT_LIFE = 0.3f;	/// エフェクト寿命(Up)

		private UIPartsRoot	m_UIPartsRoot = null;
		private bool		m_IsInteractable = false;
		private App.Scene.Home m_HomeScene;
		private Animator	m_Animator = null;
		private bool		m_IsMenuIn = false;

		private Text m_NickNameText	= null;

		private Text m_BPText	= null;

		private Text m_ClassText	= null;

		private EffectList m_EftList = null;		/// エフェクトリスト

		private NumberAnim m_TCNumAnm = null;	/// カウントアニメ(TC)
		private NumberAnim m_GemNumAnm = null;	/// カウントアニメ(Gem)

		/// <summary>
		/// Parent for the gain effects, found by name in the scene; GameObject.Find only returns
		/// active objects.
		/// </summary>
		private GameObject m_EftRoot = null; ///<エフェクトルート

		private ParticleControl m_EftGetTC = null;	/// TC獲得エフェクト
		private ParticleControl m_EftGetGem = null;	/// Gem獲得エフェクト

		/// <summary>
		/// -1 marks "never shown", which makes the first update set the number directly, with no
		/// effect.
		/// </summary>
		private int m_TCPrev = -1;	/// 直前のTC
		private int m_GemPrev = -1;	/// 直前のGem

		/// <summary>
		/// インタラクティブかどうか
		/// </summary>
		public bool IsInteractable { get { return m_IsInteractable; } }
		
		/// <summary>
		/// ホームシーンの設定
		/// </summary>
		public void SetHomeScene(App.Scene.Home home)
		{
			m_HomeScene = home;
		}
		/// <summary>
		/// 初期化
		/// </summary>
		void Awake()
		{
			m_UIPartsRoot = gameObject.AddComponent<UIPartsRoot>();

			GameObject go = GameObject.Find("HomeEftList");
			if (null != go) 
			{ 
				m_EftList = go.GetComponent<EffectList>(); 
			}

			Animator animator =  m_UIPartsRoot.GetComponentInChildren<Animator>(true);
			if (null != animator)
			{
				m_Animator = animator;
			}

			// Every Button under each plus holder gets the handler, so any of them opens the shop.
			go = m_UIPartsRoot.FindChildGameObject("UI_Parts_Header/Window/Item/Button_Plus");
			if(null != go)
			{
				var Buttons = go.GetComponentsInChildren<Button>(true);
				UIUtil.AddEventHandler(Buttons, OnGemButton);
			}

			go = m_UIPartsRoot.FindChildGameObject("UI_Parts_Header/Window/Gold/Button_Plus");
			if(null != go)
			{
				var Buttons = go.GetComponentsInChildren<Button>(true);
				UIUtil.AddEventHandler(Buttons, OnTcButton);			
			}

			Text text = m_UIPartsRoot.FindComponent<Text>("UI_Parts_Header/Window/Name/Text_Name");
			if(null != text)
			{
				m_NickNameText = text;
			}

			text = m_UIPartsRoot.FindComponent<Text>("UI_Parts_Header/Window/BP/Text_BPNum");
			if(null != text)
			{
				m_BPText = text;
			}

			text = m_UIPartsRoot.FindComponent<Text>("UI_Parts_Header/Window/Class/Text_Class_Num");
			if(null != text)
			{
				m_ClassText = text;
			}

			go = m_UIPartsRoot.FindChildGameObject("UI_Parts_Header/Window/Gold/Text_Gold_Num");
			if(null != go)
			{
				// The count animators are added at runtime onto the number text objects.
				m_TCNumAnm = go.AddComponent<NumberAnim>();
			}
			
			go = m_UIPartsRoot.FindChildGameObject("UI_Parts_Header/Window/Item/Text_Item_Num");
			if(null != go)
			{
				m_GemNumAnm = go.AddComponent<NumberAnim>();
			}

			m_EftRoot = GameObject.Find ("EffectRoot");
		}

		void OnEnable()
		{
			// Stopping by name before starting means re-enabling never leaves two delayed starts
			// running.
			StopCoroutine("EnableUserDataMonitor");
			StartCoroutine("EnableUserDataMonitor");
		}

		private IEnumerator EnableUserDataMonitor()
		{
			yield return new WaitForSeconds (0.5f);
			StartUserDataMonitor ();
		}

		/// <summary>
		/// 操作可能かどうかを設定
		/// </summary>
		public void SetInteractable(bool b) 
		{
			if (null == m_UIPartsRoot)
				return;

			m_IsInteractable = b;

			m_UIPartsRoot.ApplyComponentAction<Button>( (comp)=>{ (comp as Button).interactable = b; }, false );
		}
		
		/// <summary>
		/// 登場
		/// </summary>
		public void MenuIN()
		{			
			// The object is activated and made interactable even when it is already in; only the
			// fade trigger is skipped.
			gameObject.SetActive( true );
			SetInteractable(true);
			if (m_IsMenuIn) {
				return;
			}

			m_Animator.ResetTrigger("Fade_IN");
			m_Animator.SetTrigger("Fade_IN");
			m_IsMenuIn = true;
		}
		
		/// <summary>
		/// 除外
		/// </summary>
		public void MenuOut(  ) 
		{				
			SetInteractable(false);
			if (!m_IsMenuIn) {
				return;
			}

			m_Animator.ResetTrigger("Fade_Out");
			m_Animator.SetTrigger("Fade_Out");
			m_IsMenuIn = false;
			// Deactivating the object also stops its coroutines, including the monitor loop, which
			// OnEnable restarts on the next activation.
			gameObject.SetActive( false );
		}

		private object OnGemButton(GameObject target, object[] cbParams)
		{
			// シーンが存在しなければ処理スキップ
			if ( null == m_HomeScene )
				return null;
			
			SoundPlayer.OK();

			m_HomeScene.ChangeMenu( "Shop", ShopMenu.Menu.BBALL, target );

			return null;
		}
		
		private object OnTcButton(GameObject target, object[] cbParams)
		{
			// シーンが存在しなければ処理スキップ
			if ( null == m_HomeScene )
				return null;

			SoundPlayer.OK();

			m_HomeScene.ChangeMenu( "Shop", ShopMenu.Menu.TC_ITEM, target );				

			return null;
		}
		/// <summary>
		/// ユーザーデータの監視を開始する
		/// </summary>
		public void StartUserDataMonitor()
		{
			// Unity cannot start a coroutine on an inactive GameObject, so the call does nothing
			// until the header is shown.
			if (!gameObject.activeSelf)
			{
				return ;
			}
			// Stopping by name first keeps a single monitor loop alive.
			StopCoroutine("UserDataMonitor");
			StartCoroutine("UserDataMonitor");
		}

		/// <summary>
		/// ユーザーデータのモニター
		/// </summary>
		private IEnumerator UserDataMonitor()
		{
			while(true){

				// Player data marked for update (a present taken, points claimed) is read again first.
				var userData = SingletonGO<UserDataManager>.Instance.GetDataSerializer(UserDataManager.eFLAG.PLAYER).GetEnumerator();
				// Each step of the data refresh is yielded so the header is updated only after the
				// player data has finished reloading.
				while (userData.MoveNext()) { yield return null; }
				UpdateHeaderInfo();
				
				yield return new WaitForSeconds(5.0f);
			}
		}

		/// <summary>
		/// ヘッダー情報を更新
		/// </summary>
		private void UpdateHeaderInfo()
		{
			UDPlayerData playerData = SingletonGO<UserDataManager>.Instance.GetData<UDPlayerData>();
			if (playerData == null)
			{
				return ;
			}

			m_NickNameText.text = playerData.PlayerData.nickname;
			m_BPText.text = playerData.PlayerData.btooomPoint.ToString();
			m_ClassText.text = playerData.PlayerData.stage.ToString();

			int currentTC = playerData.PlayerData.money;
			int currentGem = playerData.PlayerData.totalPaidPoint;

			// The animation is restarted only on change. An animation stopped during its effect
			// wait never writes m_TCPrev, so the next run counts from the last value it fully
			// showed.
			if(m_TCPrev != currentTC)	/// TC増減
			{
				StopCoroutine("TcGetAnm");
				StartCoroutine("TcGetAnm",currentTC);
			}

			if(m_GemPrev != currentGem)	/// Gem増減
			{
				StopCoroutine("GemGetAnm");
				StartCoroutine("GemGetAnm",currentGem);
			}


		}

		/**
		 * エフェクト終了
		 */
		private void EftEnd ( ParticleControl eft )
		{
			// This removes the previous gain effect if it is still active, so a new gain does not
			// stack on it.
			if( null == eft )
			{
				return;
			}
			if( !eft.isActiveAndEnabled )
			{
				return;
			}

			GameObject.Destroy ( eft.gameObject );
		}
		

		/**
		 * TC獲得表示
		 */
		private IEnumerator TcGetAnm( int currentTC )
		{
			int	 tcPrev = m_TCPrev;

			
			bool isImm = ( 0 > tcPrev );			/// 初回のみ演出なし
			// Example: a previous 500 and a current 620 give a gain of 120. That means 5 effect
			// pieces, a 1.5 second wait, then a 0.3 second count from 500 to 620. A drop is
			// animated without any effect.
			int  getTc = currentTC - tcPrev;		/// 獲得した分だけ表示
			if( !isImm && ( 0 < getTc ) )
			{					
				EftEnd(m_EftGetTC);

				ParticleControl eft = m_EftList.CreateEft( "eft_getGemTCRoot", m_EftRoot.transform );
				eft.Life = GET_EFT_LIFE;
				m_EftGetTC = eft;
				GetTCGemEffectCtrl tcgemEft = eft.GetComponent<GetTCGemEffectCtrl>();
			if( null != tcgemEft )
			{
				tcgemEft.CreateEffect( Vector3.zero, GetTCGemEffectCtrl.GetEftType.TC, GetTcEftNum( getTc ) );
			}
			
			yield return EFT_WAIT_FOR_SECONDS;
				
				m_TCNumAnm.StartAnim( tcPrev, currentTC, UP_EFT_LIFE, 0, "{0}" );
				
				eft = m_EftList.CreateEft( "eft_ParaUp_money", m_TCNumAnm.transform );
				eft.Life = UP_EFT_LIFE;
			}
			else
			{
				// On the first reading isImm is true, so the duration is 0 and the number jumps
				// straight to the value.
				m_TCNumAnm.StartAnim( tcPrev, currentTC, ( isImm )? 0 : UP_EFT_LIFE, 0, "{0}" );
			}
			
			m_TCPrev = currentTC;
			
			yield break;
			
		}

		/**
		 * Gem獲得表示
		 */
		private IEnumerator GemGetAnm( int currentGem)
		{
			int	 gemPrev = m_GemPrev;

			bool isImm = ( 0 > gemPrev );			/// 初回のみ演出なし
			int getGem = currentGem - gemPrev;		/// 獲得した分だけ表示
						
			if( !isImm && ( 0 < getGem ) )
			{
				EftEnd(m_EftGetGem);

				ParticleControl eft = m_EftList.CreateEft( "eft_getGemTCRoot", m_EftRoot.transform );
				eft.Life = GET_EFT_LIFE;
				
				m_EftGetGem = eft;
				
				GetTCGemEffectCtrl tcgemEft = eft.GetComponent<GetTCGemEffectCtrl>();
				if( null != tcgemEft )
				{
					tcgemEft.CreateEffect( Vector3.zero, GetTCGemEffectCtrl.GetEftType.Gem, GetGemEftNum( getGem ) );
				}

				yield return EFT_WAIT_FOR_SECONDS;
				
				m_GemNumAnm.StartAnim( gemPrev, currentGem, UP_EFT_LIFE, 0, "{0}" );
				
				eft = m_EftList.CreateEft( "eft_ParaUp_gem", m_GemNumAnm.transform );
				eft.Life = UP_EFT_LIFE;				
			}
			else
			{
				m_GemNumAnm.StartAnim( gemPrev, currentGem, ( isImm )? 0 : UP_EFT_LIFE, 0, "{0}" );
			}
			
			m_GemPrev = currentGem;
			
			yield break;
			
		}

		// TC獲得エフェクト数取得
		private int GetTcEftNum( int getTc )
		{
			// The piece count grows in bands by gain size, e.g. a gain of 10 gives 3, 120 gives 5,
			// and anything above 10000 gives 10.
			if( 10 >= getTc ) return 3;
			if( 100 >= getTc ) return 4;
			if( 500 >= getTc ) return 5;
			if( 1000 >= getTc ) return 6;
			if( 2000 >= getTc ) return 7;
			if( 5000 >= getTc ) return 8;
			if( 10000 >= getTc ) return 9;

			return 10;
		}

		// Gem獲得エフェクト数取得
		private int GetGemEftNum( int getGem )
		{
			// Small gains show one piece per gem, e.g. 7 gives 7 and 25 gives 10. Max keeps the
			// count at least 1.
			if( 10 >= getGem ) return Math.Max( getGem, 1 );

			return 10;
		}
	}
}
