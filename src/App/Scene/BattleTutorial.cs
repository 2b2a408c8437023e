/**
 *	@file	BattleTutorial.cs
 *	@brief	チュートリアルバトルSCENE
 *	@date	2016/06/22
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenlavan;
using Debug = AppDebug.Debug;

namespace App.Scene
{
	/// <summary>
	/// Tutorial battle scene: it loads like the other battle scenes. On close it marks the first
	/// battle tutorial cleared and returns to Home, with TITLE as the source the first time. It
	/// reports itself as offline, in TUTORIAL mode, with retire allowed only after clearance.
	/// </summary>
	[SLua.DoNotToLua]
	/********************************************/
	//! チュートリアル
    public class BattleTutorial : BattleBase
	{
		// ---------------------------------------
		// 設定
		// ---------------------------------------
		// ---------------------------------------
		// 内部使用
		// ---------------------------------------
		private	AssetBundleHandleBase			m_SceneHandle;
		/// <summary>
		/// Scene name from EntryParam, used for the bundle path, for finding the loaded scene and
		/// for unloading it.
		/// </summary>
		private	string							m_SceneName;
		/// <summary>
		/// Set by MoveMainMenu, the only close request this scene overrides, so CloseScene runs at
		/// most once.
		/// </summary>
		private	bool							isCloseScene		= false;

		private	bool							m_IsDebugReturn		= false;        //<プレイ後に部屋作成の画面に戻る
		/// <summary>
		/// Bundles registered through AddBundle. CloseScene unloads each live one and then clears
		/// the list.
		/// </summary>
		private List<AssetBundleHandleBase>		m_BundleList		= new List<AssetBundleHandleBase>();

		protected override void StartScene()
		{
			base.StartScene();

            // A null, empty or non-string entry parameter aborts the load and exits to Home.
            m_SceneName = EntryParam as string;
            if (string.IsNullOrEmpty(m_SceneName))
            {
                Debug.LogError("シーン名がありません!");
                Exit(new EntrySceneController<Home>(Home.eFrom.BATTLE));
                return;
            }

            // Four stages, each counted once on the loading bar: unload unused assets, load the
            // bundle, load the scene, run InitializeScene.
            LocalSystem<NowLoading>.Instance.StartLoadingL();
			// Stages run in order in the background. A failing callback calls MoveMainMenu and
			// returns CoroutineManager.Break instead of null.
			CoroutineExtensions.AsStartBG(
				CoroutineManager.
					BeginSerializer().
                        Add(NowLoading.AddProgressTotal(1)).
                        Add(CoroutineManager.Coroutine(() => { return ResourceUtility.SafeUnloadUnusedAssets(); })). 
                        Add(NowLoading.EndProgressDelay(1)).

                        Add(NowLoading.AddProgressTotal(1)).
                        Add(CoroutineManager.Coroutine(() => { return ResourceLoader.LoadAssetBundlePPF("bg/" + m_SceneName + ".assetbundle"); }, (handle) =>
                        {
                            // Null, or any result that is not an AssetBundleHandleBase, counts as
                            // a missing bundle.
                            m_SceneHandle = handle as AssetBundleHandleBase;
                            if(m_SceneHandle == null)
                            {
                                Debug.LogError("シーンがありません!, {0}", m_SceneName);
                                MoveMainMenu();
                                return new CoroutineManager.Break();
                            }
                            return null;
                        })).
                        Add(NowLoading.EndProgressDelay(1)).

                        Add(NowLoading.AddProgressTotal(1)).
                        Add(CoroutineManager.Coroutine(() => { return m_SceneHandle.LoadSceneAsync(m_SceneName, true); }, (obj) =>
                        {
                            // The bundle handle is released once the scene is loaded; closing only
                            // unloads the scene by name.
                            m_SceneHandle.UnloadAssets(false);
                            m_SceneHandle = null;

                            // ロードしたシーン取得
                            UnityEngine.SceneManagement.Scene scene = UnityEngine.SceneManagement.SceneManager.GetSceneByName(m_SceneName);
                            // A name mismatch means no scene with that name was loaded.
                            if (scene.name != m_SceneName)
                            {
                                Debug.LogError("シーンがロード出来ません!, {0}", m_SceneName);
                                MoveMainMenu();
                                return new CoroutineManager.Break();
                            }
                            UnityEngine.SceneManagement.SceneManager.SetActiveScene(scene);
                            RemappingShaders(scene);
                            return null;
                        })).
                        Add(NowLoading.EndProgressDelay(1)).

                        Add(NowLoading.AddProgressTotal(1)).
                        Add(CoroutineManager.Coroutine(() => { return InitializeScene(); })).
                        Add(NowLoading.EndProgressDelay(1)).

						Add(CoroutineManager.Function(() =>	{ Debug.Log("================================== End Battle Scene Load"); return null; })),
				"Battle"
			);
		}

        protected override void DestroyScene()
        {
            base.DestroyScene();
        }
        /// <summary>
        /// バンドルを追加登録
        /// </summary>
        public override void AddBundle(AssetBundleHandleBase bundle)
        {
            // Null bundles are never stored; entries destroyed later are skipped at close.
            if (bundle == null)
            {
                return;
            }
            m_BundleList.Add(bundle);
        }
        /// <summary>
        /// ロビーに戻る
        /// </summary>
        public override void MoveMainMenu()
        {
            if (isCloseScene)
            {
                return;
            }
            isCloseScene = true;

            if (PhotonNetwork.connected)
            {
                PhotonNetwork.Disconnect();
            }

            // Teardown continues over several frames in a coroutine on this component.
            StartCoroutine(CloseScene());

            return;
        }

        /// <summary>
        /// ルーム離脱を実行
        /// </summary>
        [ContextMenu("LeaveRoom")]
        private void LeaveRoom()
        {
            PUNManager pun = PUNUtil.GetPUN();
            if (null != pun)
            {
                pun.LeaveRoom();
            }
            else
            {
                // PUNから退室出来なかったらそのままメインメニューへ
                MoveMainMenu();
            }
        }

        /// <summary>
        /// シーン終了をする
        /// </summary>
        private IEnumerator CloseScene()
		{
			// メインキャラの状態を一応保存(戦闘復帰などは有り得ないはずだが)
			if (null != CharacterManager.Instance)
			{
				// There is no finished flag in this scene, so the main model is saved on every
				// close.
				CharacterManager.Instance.SaveMainModel();
			}

			// リソース破棄
			if (ResourceManager.Instance != null)
			{
				ResourceManager.Instance.BattleRootDestroy();
			}

            // One frame passes after the battle root is destroyed, before the scene is unloaded.
            yield return null;
            m_SceneHandle = null;
            UnityEngine.SceneManagement.SceneManager.UnloadScene(m_SceneName);

			LocalSystem<NowLoading>.Instance.StartLoadingL();
            yield return null;
            yield return null;

            for (int i = 0;i < m_BundleList.Count;i++)
            {
                if (m_BundleList[i] == null)
                {
                    continue;
                }
                if (m_BundleList[i].IsDestroyed)
                {
                    continue;
                }
                // Null and destroyed entries are skipped; each live bundle is unloaded with false.
                this.m_BundleList[i].UnloadAssets(false);
            }
            m_BundleList.Clear();
            yield return null;

            EnhancedEnumerator ee = Utility.SafeUUAGC();
            while (ee.MoveNext()) yield return ee.Current;

            // Example: on the first clearance, CheckCleared returns false, so the source becomes
            // TITLE. On a replay after clearance, it stays BATTLE.
            Home.eFrom from = Home.eFrom.BATTLE;

            // This check must run before TutorialClear below. Afterwards the tutorial already
            // counts as cleared, and the source would always be BATTLE.
            if (false == TutorialManager.Instance.CheckCleared(TutorialDefine.Kind.BATTLE_FIRST))
            {
                from = Home.eFrom.TITLE;
            }

            // Clearing is driven to completion before the scene exits, so Home starts with the
            // tutorial already marked cleared.
            ee = TutorialManager.Instance.TutorialClear(TutorialDefine.Kind.BATTLE_FIRST);
            while (ee.MoveNext()) yield return ee.Current;

            Exit(new EntrySceneController<Home>(from));
            yield break;
		}


        /// <summary>
        /// ShaderReplacerによるシェーダーのリマッピングを行う
        /// </summary>
        private void RemappingShaders(UnityEngine.SceneManagement.Scene scene)
        {
        }
		
        /// <summary>
        /// オフラインかどうか
        /// </summary>
        public override bool IsOffline()
		{
			// The tutorial always reports itself as offline.
			return true;
		}

        public override eMode GetMode()
        {
            return eMode.TUTORIAL;
        }

        /// <summary>
        /// リトライ可能か
        /// </summary>
        public override bool UseRetire()
        {
            // Retire is offered only once the first battle tutorial has been cleared; on the first
            // run it is false.
            if(true == TutorialManager.Instance.CheckCleared(TutorialDefine.Kind.BATTLE_FIRST))
            {
                return true;
            }

            return false;
        }

    }
}
