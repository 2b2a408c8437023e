/**
 *	@file	BattleBase.cs
 *	@brief	BattleSCENE共通
 *	@date	2016/06/28
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenlavan;

namespace App.Scene
{
	/// <summary>
	/// Shared base for battle scenes: it changes device and UI state on start and restores it on
	/// destroy, and loads the common BattleSystems prefab. It also supplies defaults (online,
	/// NORMAL, no retire, exit requests that do nothing) that each battle scene may override.
	/// </summary>
	[SLua.DoNotToLua]
	/********************************************/
	//! BattleSCENEの共通部分
	public class BattleBase : SceneBase
	{
        // -----------------------------------------------
        // 列挙(移行前のアプリ/Scr_BattleMain.Cから)
        // -----------------------------------------------
        public enum eMode
        {
            /// <summary>
            /// NORMAL is the default returned by GetMode; the alone, training and tutorial scenes
            /// return the other values.
            /// </summary>
            NORMAL = 0,
            ALONE,  //<　１人用バトル
			FREE,	// フリーバトル
			TUTORIAL,	// チュートリアル
        }


	
		/**
		 *	@brief	メインキャラのデータを取得.
		 */
		public ChrTemplateData GetMainChrData()
		{
			// Null until StartScene runs, and still null if the scene argument is not a
			// ChrTemplateData.
			return m_MainChrData;
		}
		

		// ---------------------------------------
		// 内部使用
		// ---------------------------------------
		ChrTemplateData m_MainChrData;
        // 演出で使用するアニメーター
        Animator m_UIRootMainAnm;

	    protected override void StartScene()
	    {
	        base.StartScene();

            // Each setting changed here is reversed in DestroyScene: auto clean, the "App"
            // idle-timer entry, the effect-camera flag and multi-touch.
            AppFrame.GetInstance().IsStopAutoClean = true;
            CommonUtility.IdleTimerDisabledWithId("App", true);

            // 受け取ったデータをキャストしておく
            m_MainChrData = Argument as ChrTemplateData;

            //Photonにプレイヤー名（ニックネーム）をセット
            UDPlayerData udData = SingletonGO<UserDataManager>.Instance.GetData<UDPlayerData>();
            if (udData != null)
            {
                // The Photon nickname is set only when player data exists; otherwise the previous
                // name stays.
                PhotonNetwork.playerName = udData.PlayerData.nickname;
            }
            // 演出用にアニメーター取得
            Transform mainRoot = SingletonGO<UIManager>.Instance.GetRootContent("UIRootMain");
            if (null != mainRoot)
            {
                // The animator is on the parent of the UIRootMain content. If that root is
                // missing, the field stays null and SetEffectCameraOff does nothing.
                m_UIRootMainAnm = mainRoot.parent.GetComponent<Animator>();
            }
            SetEffectCameraOff(true);


            Input.multiTouchEnabled = true;

            if (null != TutorialManager.Instance)
            {
                // Tutorial objects are destroyed both when a battle starts and when it ends.
                TutorialManager.Instance.DestroyTutorialObj();
            }
        }

        protected override void DestroyScene()
        {
            CommonUtility.IdleTimerDisabledWithId("App", false);
            SetEffectCameraOff(false);

            Input.multiTouchEnabled = false;

            AppFrame.GetInstance().IsStopAutoClean = false;

            if (null != TutorialManager.Instance)
            {
                TutorialManager.Instance.DestroyTutorialObj();
            }
        }

		public EnhancedEnumerator InitializeScene()
		{
			// Wraps the private coroutine so subclasses can add it as a stage in their load
			// serializer.
			return _InitializeScene().AsEnhanced();
		}

		private IEnumerator _InitializeScene()
		{
            // One frame passes before the common battle systems prefab is loaded.
            yield return null;

			// BattleSceneのSystem系をロード
			EnhancedEnumerator ee = ResourceLoader.LoadPrefab("battle/cmn.assetbundle", "BattleSystems", null, true);
			while (ee.MoveNext()) yield return ee.Current;

			yield return new EndEnumerator(null);
		}

		/// <summary>
        /// 外部からの終了リクエスト(同期処理)
        /// </summary>
        public virtual void MoveMainMenu()
        {
        }
        /// <summary>
        /// 外部からの戦闘完了リクエスト(同期処理)
        /// </summary>
        public virtual void MoveBattleResult()
        {
        }
        /// <summary>
        /// バンドルを追加登録
        /// </summary>
        public virtual void AddBundle(AssetBundleHandleBase bundle)
        {
        }

		/// <summary>
		/// オフラインかどうか
		/// </summary>
		public virtual bool IsOffline()
		{
			// Defaults to online; the alone and tutorial scenes override this to true.
			return false;
		}

        /// <summary>
        /// 現在モードを取得
        /// </summary>
        public virtual eMode GetMode()
        {
            return eMode.NORMAL;
        }

        /// <summary>
        /// リトライ可能か
        /// </summary>
        public virtual bool UseRetire()
        {
            // Defaults to no retire; the alone scene always allows it, and the tutorial scene
            // allows it only after clearance.
            return false;
        }

        /// <summary>
        /// 演出用カメラのOFF/ON
        /// </summary>
        protected void SetEffectCameraOff(bool b)
        {
            if (null == m_UIRootMainAnm)
            {
                return;
            }
            // Sets the animator bool "EftCamOff": true when a battle starts, false when it is
            // destroyed.
            m_UIRootMainAnm.SetBool("EftCamOff",b);
        }

    }
}
