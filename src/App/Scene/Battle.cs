/**
 *	@file	Battle.cs
 *	@brief	オンラインバトルSCENE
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
	/// Online battle scene: it loads the scene bundle named by the entry parameter and runs the
	/// shared battle setup. On close it tears everything down, then goes to BattleResult if the
	/// battle finished or to Home otherwise.
	/// </summary>
	[SLua.DoNotToLua]
	/********************************************/
	//! オンラインバトル
    public class Battle : BattleBase
	{
		// ---------------------------------------
		// 設定
		// ---------------------------------------
		// ---------------------------------------
		// 内部使用
		// ---------------------------------------
		private	AssetBundleHandleBase			m_SceneHandle;
		/// <summary>
		/// Scene name taken from EntryParam. It builds the bundle path
		/// "bg/&lt;name&gt;.assetbundle", finds the loaded scene, and is used again to unload that
		/// scene in CloseScene.
		/// </summary>
		private	string							m_SceneName;
		/// <summary>
		/// Set by MoveMainMenu or MoveBattleResult so that CloseScene starts at most once.
		/// Whichever request arrives first decides where the scene exits to.
		/// </summary>
		private	bool							isCloseScene		= false;

		private	bool							m_IsDebugReturn		= false;        //<プレイ後に部屋作成の画面に戻る
        /// <summary>
        /// Set only by MoveBattleResult. In CloseScene it skips saving the main model, copies the
        /// result data, and picks BattleResult over Home.
        /// </summary>
        private bool m_IsBattleFinish = false;  //< 戦闘終了
		/// <summary>
		/// Bundles registered through AddBundle during the battle. CloseScene unloads each live one
		/// and then clears the list.
		/// </summary>
		private List<AssetBundleHandleBase>		m_BundleList		= new List<AssetBundleHandleBase>();

        // 結果
        ResultBaseInfo                  m_ResultBaseInfo;
        /// <summary>
        /// Taken from GameFlowManager only when the battle finished, then passed with
        /// m_ResultBaseInfo to the BattleResult scene.
        /// </summary>
        WebAPI.API_EndBattle.ResultData m_BattleResultData;

		protected override void StartScene()
		{
			// BattleBase.StartScene runs first, so the shared battle state is in place before any
			// loading starts.
			base.StartScene();

            // A null, empty or non-string entry parameter aborts the load and exits straight to
            // Home.
            m_SceneName = EntryParam as string;
            if (string.IsNullOrEmpty(m_SceneName))
            {
                Debug.LogError("シーン名がありません!");
                Exit(new EntrySceneController<Home>(Home.eFrom.BATTLE));
                return;
            }

            // Each stage of the chain below is wrapped in AddProgressTotal(1) and
            // EndProgressDelay(1). The loading bar therefore counts four stages: unload unused
            // assets, load the bundle, load the scene from it, and run InitializeScene.
            LocalSystem<NowLoading>.Instance.StartLoadingL();
			// The serializer runs the stages one after another in the background. On failure, a
			// callback calls MoveMainMenu and returns CoroutineManager.Break instead of null.
			CoroutineExtensions.AsStartBG(
				CoroutineManager.
					BeginSerializer().
                        Add(NowLoading.AddProgressTotal(1)).
                        Add(CoroutineManager.Coroutine(() => { return ResourceUtility.SafeUnloadUnusedAssets(); })). 
                        Add(NowLoading.EndProgressDelay(1)).

                        Add(NowLoading.AddProgressTotal(1)).
                        Add(CoroutineManager.Coroutine(() => { return ResourceLoader.LoadAssetBundlePPF("bg/" + m_SceneName + ".assetbundle"); }, (handle) =>
                        {
                            // Any result that is not an AssetBundleHandleBase, including null,
                            // counts as a missing bundle.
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
                            // The bundle handle is released here once the scene has loaded, so
                            // CloseScene only has to unload the scene itself.
                            m_SceneHandle.UnloadAssets(false);
                            m_SceneHandle = null;

                            // ロードしたシーン取得
                            UnityEngine.SceneManagement.Scene scene = UnityEngine.SceneManagement.SceneManager.GetSceneByName(m_SceneName);
                            // If no scene by that name is loaded, the returned scene's name does
                            // not match, and that mismatch is the load-failure check.
                            if (scene.name != m_SceneName)
                            {
                                Debug.LogError("シーンがロード出来ません!, {0}", m_SceneName);
                                MoveMainMenu();
                                return new CoroutineManager.Break();
                            }
                            // Making the scene active makes it the target for Unity's lighting
                            // settings and for newly created objects.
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
            // Null bundles are dropped here. Bundles destroyed later are skipped when CloseScene
            // unloads the list.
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

            // Only this exit path disconnects from Photon; MoveBattleResult leaves the connection
            // as it is.
            if (PhotonNetwork.connected)
            {
                PhotonNetwork.Disconnect();
            }

            // Teardown runs as a coroutine on this component, so it continues over several frames
            // after this call returns.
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
            PUNManager pun = PUNUtil.GetPUN();
            if (null != pun)
            {
                // When a PUN manager exists, this only asks it to leave the room; the scene is not
                // closed here.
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
            if (null != CharacterManager.Instance && m_IsBattleFinish == false)
            {
                CharacterManager.Instance.SaveMainModel();
            }

            // リザルトデータ保存
            if (GameFlowManager.Instance != null && m_IsBattleFinish)
            {
                // The base info object is kept by reference, but its resultInfo gets a new list
                // copied from GameFlowManager. Later additions to or removals from
                // GameFlowManager's list therefore do not reach the result scene.
                m_ResultBaseInfo = GameFlowManager.Instance.ResultBaseInfo;
                m_ResultBaseInfo.resultInfo = new List<BattleResultInfo>(GameFlowManager.Instance.ResultInfoList);

                m_BattleResultData = GameFlowManager.Instance.BattleResultData;
            }

			// リソース破棄
			if (ResourceManager.Instance != null)
			{
				ResourceManager.Instance.BattleRootDestroy();
			}

            m_SceneHandle = null;
            // The handle was already released after loading, so only the scene is unloaded, by the
            // name it was loaded with.
            UnityEngine.SceneManagement.SceneManager.UnloadScene(m_SceneName);

			LocalSystem<NowLoading>.Instance.StartLoadingL();
            // Two frames pass with the loading screen up before the registered bundles are
            // unloaded.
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
                // Null and already destroyed entries are skipped; each remaining bundle is
                // unloaded with false.
                this.m_BundleList[i].UnloadAssets(false);
            }
            m_BundleList.Clear();
            yield return null;

            // The returned enumerator is driven to completion inside this coroutine by passing on
            // every value it yields.
            EnhancedEnumerator ee = Utility.SafeUUAGC();
            while (ee.MoveNext()) yield return ee.Current;

            // Result data is handed over only when the battle finished. Otherwise the exit is to
            // Home with BATTLE as the source.
            if (m_IsBattleFinish)
            {
                Exit(new EntrySceneController<BattleResult>(m_ResultBaseInfo, m_BattleResultData));
            }
            else
            {
                Exit(new EntrySceneController<Home>(Home.eFrom.BATTLE));
            }
		}


        /// <summary>
        /// ShaderReplacerによるシェーダーのリマッピングを行う
        /// </summary>
        private void RemappingShaders(UnityEngine.SceneManagement.Scene scene)
        {
        }
    }
}
