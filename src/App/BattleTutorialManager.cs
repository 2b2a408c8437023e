/*
 * Runs a scripted battle tutorial as one coroutine. StartTutorial caches the help message control
 * and starts UpdateTutorial, which waits for the player character to initialize and then steps
 * through seven stages. For each stage it shows a tutorial window, shows a help message, runs the
 * stage coroutine, hides the message and blocks input. Each stage resets the player to PlayerPos
 * behind a fade and spawns its props through the relief goods, item and pool managers. It then
 * re-enables input and polls the public progress flags. This class only clears those flags, so
 * something outside it must set them for a stage to end. IsTutorialEnd is raised after the final
 * window.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace App
{
	/// <summary>
	/// バトルチュートリアル管理クラス
	/// </summary>
	public class BattleTutorialManager : LocalSystem< BattleTutorialManager >
	{
		// チュートリアル終了フラグ
		public bool IsTutorialEnd { get; set; }
		// 回復アイテムをとった回数
		public int RecoverItemCnt { get; set; }
		// 補給物資を取った
		public bool IsGetReliefGoods { get; set; }
		// チップを変換した
		public bool IsGetChip { get; set; }
		// 相手を倒した
		public bool IsKillEnemy { get; set; }
		// プレイヤー初期ポジション
		public PosPoint PlayerPos { get; set; }

		//操作可能スキル
		private string[] TutorialSkills = new string[] { "MA_GGR41-01|U_MA_GGR41_0316" };

		// プレイヤー
		private Character m_MainChr;
		// 仮想敵
		private GameObject m_Mannequin;
		// ヘルプメッセージ
		private ShowSimpleMessageCtrl m_SimpleMessage;

		/// <summary>
		/// 補給物資を生成
		/// </summary>
		public void CreateReliefGoods()
		{
			// Skips creation when no relief goods manager is present.
			if( LocalSystem<ReliefGoodsManager>.Instance == null ) return;
			LocalSystem<ReliefGoodsManager>.Instance.CreateTutorialReliefGoods( "ReliefGoods_T01", "g", 1 );
		}

		/// <summary>
		/// 変換機を生成
		/// </summary>
		public void CreateConverter()
		{
			if( LocalSystem<ReliefGoodsManager>.Instance == null ) return;	
			LocalSystem<ReliefGoodsManager>.Instance.CreateTutorialReliefGoods( "ReliefGoods_T02", "g", 2 );
		}

		/// <summary>
		/// 変換機を削除
		/// </summary>
		private void DestroyConverter()
		{
			if( LocalSystem<ReliefGoodsManager>.Instance == null ) return;
			// Removes every converter the manager holds; ConvertChipTutorial calls this once the
			// chip stage has succeeded.
			LocalSystem<ReliefGoodsManager>.Instance.DestroyAllConverter();
		}

		/// <summary>
		/// フィールドアイテムを生成
		/// </summary>
		public void CreateFieldItem( ItemManager.eTutorialType type )
		{
			if( LocalSystem<ItemManager>.Instance == null ) return;
			LocalSystem<ItemManager>.Instance.CreateTutorialFieldItem( type );
		}

		/// <summary>
		/// フィールドアイテムを表示
		/// </summary>
		private void ShowAndHideFieldItem( bool isShow )
		{
			if( LocalSystem<ItemManager>.Instance == null ) return;
			LocalSystem<ItemManager>.Instance.ShowAndHideTutorialFieldItem( isShow );
		}

		/// <summary>
		/// 仮想敵を召還
		/// </summary>
		public void CreateMannequin( string area = "g", int num = 2 )
		{
			if( LocalSystem<ItemManager>.Instance == null ) return;
			// The respawn point supplies both position and rotation. With the defaults the
			// mannequin stands at point 2 of area "g", while the player resets to point 1.
			var respawnPoint = LocalSystem<StageObjectManager>.Instance.GetAreaRespawnPoint( area, num );
			// The spawned object is kept in m_Mannequin so later steps can read and destroy it;
			// each call replaces the previous reference.
			m_Mannequin = LocalSystem<PoolManager>.Instance.InstantiateFromPool( "ChrMannequinPref", respawnPoint.Position, respawnPoint.Rotation );
			var chara = m_Mannequin.GetComponent<CharacterCore>();
			if( chara != null )
			{
				// Keeps the prefab's own name unless the text lookup returns a non-empty string.
				var chrName = Utility.GetText( 9100, "MannequinName" );
				if( !string.IsNullOrEmpty( chrName ) ) chara.ChrName = chrName;
			}
			var view = m_Mannequin.GetComponent<PhotonView>();
			// A fresh Photon view ID is allocated and assigned to the locally spawned object's
			// PhotonView.
			var viewID = PhotonNetwork.AllocateViewID();
			view.viewID = viewID;
		}

		/// <summary>
		/// プレイヤー初期ポジションを設定
		/// </summary>
		public PosPoint SetPlayerPos()
		{
			// PlayerReset reads this stored point for every stage, so it must hold a value before
			// the first stage's reset runs.
			PlayerPos = LocalSystem<StageObjectManager>.Instance.GetAreaRespawnPoint( "g", 1 );
			return PlayerPos;		
		}

		/// <summary>
		/// チュートリアルを開始
		/// </summary>
		public void StartTutorial()
		{
			// Cached because UpdateTutorial shows and hides messages on it between stages.
			m_SimpleMessage = LocalSystem<ShowSimpleMessageCtrl>.Instance;
			StartCoroutine( UpdateTutorial() );
		}

		/// <summary>
		/// チュートリアルを更新
		/// </summary>
		private IEnumerator UpdateTutorial()
		{
			// プレイヤーがスポーンするまで待つ
			m_MainChr = LocalSystem<CharacterManager>.Instance.MainChrCore as Character;
			while( !m_MainChr.IsInitialized ) yield return null;

			// ゲーム開始メッセージ表示
			Zenlavan.EnhancedEnumerator coroutine = Zenlavan.SingletonGO<TutorialManager>.Instance.CallTutorialWindow( "T_200", null );
			while( coroutine.MoveNext() ) yield return coroutine.Current;

			// チュートリアルメッセージ表示
			LocalSystem<GameFlowManager>.Instance.PunMng.HideShowCtrl.ShowUIAll();
			// Shows the hint for the same key as the window just closed; it stays on screen until
			// HideMessage runs after the stage.
			m_SimpleMessage.ShowMessageWithTextId( 9100, "T_200" );

			// キャラ移動チュートリアル
			yield return StartCoroutine( CharaMoveTutorial() );
			m_SimpleMessage.HideMessage();
			// Input stays blocked through the next window and the following fade. Each later stage
			// turns it back on only after its PlayerReset finishes, and the same hide-and-lock
			// pair follows every stage below.
			LocalSystem<CharacterManager>.Instance.IsInvalidInput = true;

			//アイテム取得メッセージ表示
			coroutine = Zenlavan.SingletonGO<TutorialManager>.Instance.CallTutorialWindow( "T_200_2", null );
			while( coroutine.MoveNext() ) yield return coroutine.Current;

			// チュートリアルメッセージ表示
			m_SimpleMessage.ShowMessageWithTextId( 9100, "T_200_2" );

			// アイテム回復チュートリアル
			yield return StartCoroutine( ItemRecoverTutorial() );
			m_SimpleMessage.HideMessage();
			LocalSystem<CharacterManager>.Instance.IsInvalidInput = true;

			// スキル発動メッセージ表示
			coroutine = Zenlavan.SingletonGO<TutorialManager>.Instance.CallTutorialWindow( "T_200_3", null );
			while( coroutine.MoveNext() ) yield return coroutine.Current;

			// チュートリアルメッセージ表示
			m_SimpleMessage.ShowMessageWithTextId( 9100, "T_200_3" );

			// スキル発動チュートリアル
			yield return StartCoroutine( ActiveSkillTutorial() );
			m_SimpleMessage.HideMessage();
			LocalSystem<CharacterManager>.Instance.IsInvalidInput = true;

			//チップ変換メッセージ表示
			coroutine = Zenlavan.SingletonGO<TutorialManager>.Instance.CallTutorialWindow( "T_200_4", null );
			while( coroutine.MoveNext() ) yield return coroutine.Current;

			// チュートリアルメッセージ表示
			m_SimpleMessage.ShowMessageWithTextId( 9100, "T_200_4" );

			// チップ変換チュートリアル
			yield return StartCoroutine( ConvertChipTutorial() );
			m_SimpleMessage.HideMessage();
			LocalSystem<CharacterManager>.Instance.IsInvalidInput = true;

			//投擲メッセージ表示
			coroutine = Zenlavan.SingletonGO<TutorialManager>.Instance.CallTutorialWindow( "T_200_5", null );
			while( coroutine.MoveNext() ) yield return coroutine.Current;

			// チュートリアルメッセージ表示
			m_SimpleMessage.ShowMessageWithTextId( 9100, "T_200_5" );

			// 投擲チュートリアル
			yield return StartCoroutine( ThrowBimTutorial() );

			m_SimpleMessage.HideMessage();
			LocalSystem<CharacterManager>.Instance.IsInvalidInput = true;

			//合成メッセージ表示
			coroutine = Zenlavan.SingletonGO<TutorialManager>.Instance.CallTutorialWindow( "T_200_6", null );
			while( coroutine.MoveNext() ) yield return coroutine.Current;

			// チュートリアルメッセージ表示
			m_SimpleMessage.ShowMessageWithTextId( 9100, "T_200_6" );

			// 合成チュートリアル
			yield return StartCoroutine( SynthesizeTutorial() );
			m_SimpleMessage.HideMessage();
			LocalSystem<CharacterManager>.Instance.IsInvalidInput = true;

			//索敵メッセージ表示
			coroutine = Zenlavan.SingletonGO<TutorialManager>.Instance.CallTutorialWindow( "T_200_7", null );
			while( coroutine.MoveNext() ) yield return coroutine.Current;

			// チュートリアルメッセージ表示
			m_SimpleMessage.ShowMessageWithTextId( 9100, "T_200_7" );

			// 索敵チュートリアル
			yield return StartCoroutine( SearchAndDestroyTutorial() );
			m_SimpleMessage.HideMessage();
			LocalSystem<CharacterManager>.Instance.IsInvalidInput = true;

			// ゲーム開始メッセージ表示
			coroutine = Zenlavan.SingletonGO<TutorialManager>.Instance.CallTutorialWindow( "T_200_8", null );
			while( coroutine.MoveNext() ) yield return coroutine.Current;

			//終了フラグを上げる
			IsTutorialEnd = true;
			// IsTutorialEnd is set only after the last window has run to completion; nothing in
			// this class clears it again.
			yield break;
		}

		/// <summary>
		/// キャラ移動チュートリアル
		/// </summary>
		private IEnumerator CharaMoveTutorial()
		{
			while( true )
			{
				// Polls once per frame until bit 0x100000 is set in the player's m_ChrF flags.
				// After that the player keeps control for 15 seconds before the stage ends.
				if( Utility.tstFLAG( m_MainChr.m_ChrF, 0x100000u ) ) break;
				yield return null;
			}
			yield return new WaitForSeconds( 15f );
			yield return null;
			// The stage does not return while the game flow still holds dialogs waiting in
			// DestroyDialog.
			Zenlavan.EnhancedEnumerator dialog = CheckDialog();
			while( dialog.MoveNext() ) yield return dialog.Current;
		}

		/// <summary>
		/// アイテム回復チュートリアル
		/// </summary>
		private IEnumerator ItemRecoverTutorial()
		{
			// PlayerReset runs this setup between fade-out and fade-in, so the props appear while
			// the screen is dark.
			System.Action set = () =>
			{
				CreateReliefGoods();
				CreateFieldItem( ItemManager.eTutorialType.ItemRecover );
			};
			yield return StartCoroutine( PlayerReset( set ) );

			LocalSystem<CharacterManager>.Instance.IsInvalidInput = false;
			// Progress is cleared after the reset, so only pickups made once input returns count
			// toward this stage.
			RecoverItemCnt = 0;
			IsGetReliefGoods = false;
			while( true )
			{
				// Both conditions are required. For example, three recovery items without the
				// relief goods keep waiting, and so do two items with the relief goods.
				if( RecoverItemCnt >= 3 && IsGetReliefGoods ) break;
				yield return null;
			}
			yield return new WaitForSeconds( 3f );
			Zenlavan.EnhancedEnumerator dialog = CheckDialog();
			while( dialog.MoveNext() ) yield return dialog.Current;
		}

		/// <summary>
		/// チップ変換チュートリアル
		/// </summary>
		private IEnumerator ConvertChipTutorial()
		{
			System.Action set = () =>
			{
				// Field items from the previous stage are hidden, not destroyed, before the
				// converter is placed.
				ShowAndHideFieldItem( false );
				CreateConverter();
			};
			yield return StartCoroutine( PlayerReset( set ) );

			LocalSystem<CharacterManager>.Instance.IsInvalidInput = false;
			IsGetChip = false;
			while( true )
			{
				if( IsGetChip ) break;
				yield return null;
			}
			yield return new WaitForSeconds( 3f );
			// The converter is removed only after success and the 3 second pause.
			DestroyConverter();
			Zenlavan.EnhancedEnumerator dialog = CheckDialog();
			while( dialog.MoveNext() ) yield return dialog.Current;
		}

		/// <summary>
		/// 投擲チュートリアル
		/// </summary>
		private IEnumerator ThrowBimTutorial()
		{
			System.Action set = () =>
			{
				CreateMannequin();
				// Starts the stage with 8 of the default cracker bim to throw at the mannequin.
				m_MainChr.GetBimCtrl.AddBim( BimDefine.DEFAULT_CRACKER_ID, 8 );
			};
			yield return StartCoroutine( PlayerReset( set ) );

			LocalSystem<CharacterManager>.Instance.IsInvalidInput = false;
			IsKillEnemy = false;
			while( true )
			{
				if( IsKillEnemy ) break;
				// While the player is alive, an empty stock is refilled to 8, so running out never
				// stalls the stage. A dead player gets no refill until alive again.
				if( !m_MainChr.IsDead( false ) )
				{
					if( m_MainChr.GetBimCtrl.GetTotalBimNum() == 0 )
					{
						m_MainChr.GetBimCtrl.AddBim( BimDefine.DEFAULT_CRACKER_ID, 8 );
					}
				}
				yield return null;
			}
			yield return new WaitForSeconds( 3f );
			// Removes the mannequin at once so the next stage's CreateMannequin spawns a new one;
			// m_Mannequin still refers to the destroyed object until then.
			DestroyImmediate( m_Mannequin );
			Zenlavan.EnhancedEnumerator dialog = CheckDialog();
			while( dialog.MoveNext() ) yield return dialog.Current;
		}

		/// <summary>
		/// 合成チュートリアル
		/// </summary>
		private IEnumerator SynthesizeTutorial()
		{
			System.Action set = () =>
			{
				CreateMannequin();
				// The bim stock is emptied and, unlike the throw stage, never refilled. The kill
				// has to come from the field items created for this stage.
				m_MainChr.GetBimCtrl.ClearBim();
				CreateFieldItem( ItemManager.eTutorialType.Synthesize );
			};
			yield return StartCoroutine( PlayerReset( set ) );

			LocalSystem<CharacterManager>.Instance.IsInvalidInput = false;
			IsKillEnemy = false;
			while( true )
			{
				if( IsKillEnemy ) break;
				yield return null;
			}
			yield return new WaitForSeconds( 3f );
			DestroyImmediate( m_Mannequin );
			Zenlavan.EnhancedEnumerator dialog = CheckDialog();
			while( dialog.MoveNext() ) yield return dialog.Current;
		}

		/// <summary>
		/// 索敵チュートリアル
		/// </summary>
		private IEnumerator SearchAndDestroyTutorial()
		{
			System.Action set = () =>
			{
				// Point 3 of area "g" places this mannequin apart from the point 2 used by the
				// earlier stages.
				CreateMannequin( "g", 3 );
				var chara = m_Mannequin.GetComponent<CharacterCore>();
				var character = chara as Character;
				chara.ForceIndicateMax();
				character.m_TemplateName = "CustomGirl";
				m_MainChr.GetBimCtrl.ClearBim();
				ShowAndHideFieldItem( false );
			};
			yield return StartCoroutine( PlayerReset( set ) );

			// The mannequin's flag bit 0x100000 is set only after it reports IsInitialized. This
			// happens after the fade has ended, because PlayerReset has already returned.
			var mannequin = m_Mannequin.GetComponent<Character>();
			while( !mannequin.IsInitialized ) yield return null;
			Utility.orFLAG( ref mannequin.m_ChrF, 0x100000u );

			LocalSystem<CharacterManager>.Instance.IsInvalidInput = false;
			IsKillEnemy = false;
			while( true )
			{
				if( IsKillEnemy ) break;
				// Same refill rule as the throw stage: an empty stock goes back to 8 while the
				// player lives.
				if( !m_MainChr.IsDead( false ) )
				{
					if( m_MainChr.GetBimCtrl.GetTotalBimNum() == 0 )
					{
						m_MainChr.GetBimCtrl.AddBim( BimDefine.DEFAULT_CRACKER_ID, 8 );
					}
				}
				yield return null;
			}
			yield return new WaitForSeconds( 3f );
			DestroyImmediate( m_Mannequin );
			Zenlavan.EnhancedEnumerator dialog = CheckDialog();
			while( dialog.MoveNext() ) yield return dialog.Current;
		}

		/// <summary>
		/// スキル発動チュートリアル
		/// </summary>
		private IEnumerator ActiveSkillTutorial()
		{
			System.Action set = () =>
			{
				CreateReliefGoods();
				// Hands the TutorialSkills list, one entry, to the player as the skills available
				// in this stage.
				m_MainChr.TutorialSkillSet( TutorialSkills );
			};
			yield return StartCoroutine( PlayerReset( set ) );

			LocalSystem<CharacterManager>.Instance.IsInvalidInput = false;
			IsGetReliefGoods = false;
			while( true )
			{
				// Ends on IsGetReliefGoods alone, which is cleared just before input returns.
				if( IsGetReliefGoods ) break;
				yield return null;
			}
			yield return new WaitForSeconds( 3f );
			Zenlavan.EnhancedEnumerator dialog = CheckDialog();
			while( dialog.MoveNext() ) yield return dialog.Current;
		}

		/// <summary>
		/// プレイヤーキャラをリセット
		/// </summary>
		private IEnumerator PlayerReset( System.Action setUp = null )
		{
			// Timing: a 0.5 s fade-out, then teleport and setup, 0.3 s, fade-in and 0.2 s. Each
			// reset therefore holds its caller for about one second.
			LocalSystem<FadeBlack>.Instance.StartFade();
			yield return new WaitForSeconds( 0.5f );
			m_MainChr.TutorialCharaReset( PlayerPos.Position, PlayerPos.Angle );
			// setUp is optional; with null the reset only moves the player.
			if( setUp != null ) setUp();
			yield return new WaitForSeconds( 0.3f );
			LocalSystem<FadeBlack>.Instance.EndFade();
			yield return new WaitForSeconds( 0.2f );
		}

		/// <summary>
		/// ダイアログのチェック
		/// </summary>
		private Zenlavan.EnhancedEnumerator CheckDialog()
		{
			// Wraps the plain iterator so callers can drive it by MoveNext and forward Current,
			// the same way UpdateTutorial drives the tutorial windows.
			return Zenlavan.EnhancedEnumeratorExtensions.AsEnhanced( _CheckDialog() );
		}

		private IEnumerator _CheckDialog()
		{
			while( true )
			{
				// Yields one frame at a time while DestroyDialog has any entries. Ends on the
				// first frame it is empty, and without yielding at all if it is empty on entry.
				if( LocalSystem<GameFlowManager>.Instance.DestroyDialog.Count > 0 ) yield return null;
				else break;
			}
		}
	}
}
