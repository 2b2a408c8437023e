/*
 * Runs the character menu inside the home scene, with the same flow as the camp scene but one UI
 * prefab and no web calls. It hooks the home scene's buttons, aims the camera at the main target
 * and shows loading. It then loads the character menu prefab in a parallelizer beside an empty
 * branch. When loading finishes, parallelCallback turns home input back on, opens the menu if it
 * loaded and ends loading; a change to another scene animates the menu out before Exit.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Zenlavan;
using App.WebAPI;

namespace App.Scene
{
    /// <summary>
    /// Excluded from SLua's generated Lua bindings by this attribute.
    /// </summary>
    [SLua.DoNotToLua]
    public class CharacterMain : SceneBase
    {
        //-----------------------
        // member:
        //-----------------------

        private Home m_HomeScene = null;
        /// <summary>
        /// Root of the character menu prefab instance; it stays null if the load fails.
        /// </summary>
        private GameObject m_UIMenuChrGo = null;
        private CharacterMainMenu m_ChrMainMenu = null;

        //-----------------------
        // Protected member
        //-----------------------

        protected override void StartScene()
        {
            // A parent that is not a Home leaves this null, and every guarded home call is then
            // skipped.
            m_HomeScene = _parentScene as Home;
            if (null != m_HomeScene)
            {
                m_HomeScene.SetMenuChangeButtonHandler(OnChangeMenu, this);
                m_HomeScene.SetBackBtnHandler(OnBackMenu, OnCancelMenu, this);
                // Aims at the main camera target with the character menu state, where the camp
                // scene uses the nav target.
                m_HomeScene.SetCameraTargetMain();
                m_HomeScene.SetMainChrState(HomeChrState.MenuCharactor);
            }

            //NowLoading
            LocalSystem<NowLoading>.Instance.StartLoadingS();

            UIManager uiMgr = UIManager.GetInstance();
            Transform rootMain = uiMgr.GetRootContent("UIRootMain");

            //-- Game Load --
            CoroutineExtensions.AsStart(
                CoroutineManager.BeginParallelizer(parallelCallback)
                .Add(CoroutineManager.BeginSerializer()
                    .Add(() =>
                    {
                        // An empty branch that finishes at once, so the parallelizer waits only on
                        // the prefab load.
                        return null;
                    })
                )
                .Add(CoroutineManager.BeginSerializer()
                    .Add(ResourceLoader.LoadPrefab("UI/Menu/Home.assetbundle", "UI_Canvas_Home_Character", rootMain.parent), (obj) =>
                    {
                        // A failed load exits the scene and breaks this branch, leaving
                        // m_ChrMainMenu null for parallelCallback to check.
                        m_UIMenuChrGo = obj as GameObject;
                        if (null == m_UIMenuChrGo)
                        {
                            Exit();
                            return new CoroutineManager.Break(null);
                        }

                        m_ChrMainMenu = m_UIMenuChrGo.AddComponent<CharacterMainMenu>();
                        m_ChrMainMenu.SetHomeScene(m_HomeScene);
                        m_ChrMainMenu.SetMainScene(this);

                        return null;
                    })
                )
            , "Character Load");
        }

        /// <summary>
        /// Runs once the load branches are done; the menu is missing only when its prefab failed to load.
        /// </summary>
        private object parallelCallback()
        {
            //Home操作
            if (null != m_HomeScene)
            {
                m_HomeScene.SetInteractable(true);
            }
            //-------------

            if (null != m_ChrMainMenu)
            {
                m_ChrMainMenu.MenuIN();
            }

            LocalSystem<NowLoading>.Instance.EndLoading();

            return null;
        }

        /// <summary>
        /// 更新
        /// </summary>
        protected override void UpdateScene()
        {

        }

        /// <summary>
        /// 終了処理
        /// </summary>
        protected override void DestroyScene()
        {
            // Null when the prefab never loaded.
            if (null != m_UIMenuChrGo)
            {
                GameObject.Destroy(m_UIMenuChrGo);
            }
        }

        /// <summary>
        /// シーンクローズコルーチン
        /// </summary>
        /// <param name="cbParams">遷移先情報</param>
        private System.Collections.IEnumerator CloseCoroutine(object[] cbParams)
        {
            //Home操作
            if (null != m_HomeScene)
            {
                m_HomeScene.SetInteractable(false);
            }
            //-------------

            m_ChrMainMenu.MenuOut();

            // Waits one frame, then polls once per frame until the menu reports it is out, and
            // only then calls Exit with the destination parameters.
            yield return null;
            while (true)
            {
                if (false == m_ChrMainMenu.IsMenuOut())
                {
                    yield return null;
                    continue;
                }
                break;
            }

            Exit(cbParams);
            yield break;
        }

        /// <summary>
        /// メニューボタン押下時処理
        /// </summary>
        /// <param name="target">押下されたボタン</param>
        /// <param name="cbParams">遷移時渡しパラメータ</param>
        private object OnChangeMenu(GameObject target, object[] cbParams)
        {
            // A change to this same scene is ignored; any other destination starts the close
            // coroutine.
            if (Home.CheckMyScene(GetType(), cbParams))
            {
                //自シーンへの遷移なのでスルー
                return null;
            }

            StartCoroutine(CloseCoroutine(cbParams));
            return null;
        }

        /// <summary>
        /// 戻るボタン押下時
        /// </summary>
        /// <param name="target">押下されたボタン</param>
        /// <param name="cbParams">遷移時渡しパラメータ</param>
        private object OnBackMenu(GameObject target, object[] cbParams)
        {
            //スルー
            return null;
        }

        /// <summary>
        /// キャンセルボタン押下時
        /// </summary>
        /// <param name="target">押下されたボタン</param>
        /// <param name="cbParams">遷移時渡しパラメータ</param>
        private object OnCancelMenu(GameObject target, object[] cbParams)
        {
            //スルー
            return null;
        }
    }
}
