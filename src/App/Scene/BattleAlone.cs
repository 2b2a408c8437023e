/**
 *	@file	BattleAlone.cs
 *	@brief	ローカルバトルSCENE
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
	/// Local battle scene: it uses the same four-stage load as the online scene, but every exit
	/// ends at Home and no result data is carried over. It reports itself as offline, in ALONE
	/// mode, with retire allowed.
	/// </summary>
	[SLua.DoNotToLua]
	/********************************************/
	//! ローカルバトル
    public class BattleAlone : BattleBase
	{
		// ---------------------------------------
		// 設定
		// ---------------------------------------
		// ---------------------------------------
		// 内部使用
		// ---------------------------------------
		private	AssetBundleHandleBase			m_SceneHandle;
		/// <summary>
		/// Scene name from EntryParam. It builds the bundle path, finds the loaded scene, and is
		/// used again to unload that scene on close.
		/// </summary>
		private	string							m_SceneName;
		/// <summary>
		/// Set by the first of MoveMainMenu or MoveBattleResult, so CloseScene runs at most once.
		/// </summary>
		private	bool							isCloseScene		= false;

		private	bool							m_IsDebugReturn		= false;        //<プレイ後に部屋作成の画面に戻る
        /// <summary>
        /// Set by MoveBattleResult. Here it only stops CloseScene from saving the main model,
        /// because the exit target is always Home.
        /// </summary>
        private bool m_IsBattleFinish = false;  //< 戦闘終了
        private List<BattleResultInfo> m_ResultInfoLIst; //< ローカル用のリザルトリスト
		/// <summary>
		/// Bundles registered through AddBundle. CloseScene unloads each live one and then clears
		/// the list.
		/// </summary>
		private List<AssetBundleHandleBase>		m_BundleList		= new List<AssetBundleHandleBase>();

        // 結果
        ResultBaseInfo                  m_ResultBaseInfo;

		protected override void StartScene()
		{
			// The shared battle setup in BattleBase runs before loading begins.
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
                            // A result that is not an AssetBundleHandleBase, null included, is
                            // treated as a missing bundle.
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
                            // The bundle handle is dropped once its scene is loaded, so closing
                            // only has to unload the scene.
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
                            // The loaded scene becomes active so that Unity's lighting and new
                            // objects belong to it.
                            UnityEngine.SceneManagement.SceneManager.SetActiveScene(scene);
                            RemappingShaders(scene);
                            return null;
                        })).
                        Add(NowLoading.EndProgressDelay(1)).

                        Add(NowLoading.AddProgressTotal(1)).
                        Add(CoroutineManager.Coroutine(() => { return InitializeScene(); })).
                        Add(NowLoading.EndProgressDelay(1)).

						Add(CoroutineManager.Function(() =>	{ Debug.Log("================================== End Battle Scene Load"); return null; })),
				"BattleAlone"
			);
		}

		protected override void UpdateScene()
		{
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
            if (bundle == null)
            {
                return;
            }
            // Null bundles are never stored; entries destroyed later are skipped at close.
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

            // Photon is disconnected if connected, even though this scene reports itself as
            // offline.
            if (PhotonNetwork.connected)
            {
                PhotonNetwork.Disconnect();
            }

            // Teardown continues over several frames as a coroutine on this component.
            StartCoroutine(CloseScene());
            return;
        }

        /// <summary>
        /// リザルトに戻る
        /// </summary>
        public override void MoveBattleResult()
        {
            if (isCloseScene)
            {
                return;
            }
            isCloseScene = true;
            m_IsBattleFinish = true;

            StartCoroutine(CloseScene());
            return;
        }

        /// <summary>
        /// ルーム離脱を実行
        /// </summary>
        [ContextMenu("LeaveRoom")]
        private void LeaveRoom()
        {
            // Leaving makes no PUN call here and goes straight to the main-menu close.
            MoveMainMenu();
            return;
        }

        /// <summary>
        /// シーン終了をする
        /// </summary>
        private IEnumerator CloseScene()
        {
            // メインキャラの状態を一応保存(戦闘復帰などは有り得ないはずだが)
            if (null != CharacterManager.Instance && m_IsBattleFinish == false)
            {
                CharacterManager.Instance.SaveMainModel();
            }

            // リソース破棄
            if (ResourceManager.Instance != null)
            {
                // Battle root objects are destroyed before the scene is unloaded.
                ResourceManager.Instance.BattleRootDestroy();
            }

            // One frame passes after the battle root is destroyed, before the scene is unloaded.
            yield return null;

            m_SceneHandle = null;
            UnityEngine.SceneManagement.SceneManager.UnloadScene(m_SceneName);

            LocalSystem<NowLoading>.Instance.StartLoadingL();
            // Two more frames pass with the loading screen up before the bundles are unloaded.
            yield return null;
            yield return null;

            for (int i = 0; i < m_BundleList.Count; i++)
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

            // Driven to completion here by yielding each value it produces.
            EnhancedEnumerator ee = Utility.SafeUUAGC();
            while (ee.MoveNext()) yield return ee.Current;

            // Home with BATTLE as the source, whether MoveMainMenu or MoveBattleResult closed the
            // scene.
            Exit(new EntrySceneController<Home>(Home.eFrom.BATTLE));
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
			// Always offline in this mode.
			return true;
		}

        public override eMode GetMode()
        {
            // Always ALONE for this scene.
            return eMode.ALONE;
        }

		/// <summary>
		/// リトライ可能か
		/// </summary>
		public override bool UseRetire()
		{
			// Retiring is always allowed in this mode.
			return true;
		}
    }
}
