using UnityEngine;
using Zenlavan;
using App.WebAPI;

namespace App.Scene
{
    /// <summary>
    /// Present box: the gift list menu and the gift info pop-up.
    /// </summary>
    [SLua.DoNotToLua]
    public class BoxMain : SceneBase
    {
        private Home m_HomeScene = null;
        private GameObject m_BoxMenuGo = null;
        private BoxMenu m_BoxMenu = null;
        private GameObject m_BoxInfoPopGo = null;
        private BoxInfoPop m_BoxInfoPop = null;

        protected override void StartScene()
        {
            // Without a Home parent the handlers are not registered.
            m_HomeScene = _parentScene as Home;
            if (null != m_HomeScene)
            {
                m_HomeScene.SetMenuChangeButtonHandler(OnChangeMenu, this);
                m_HomeScene.SetBackBtnHandler(OnBackMenu, OnCancelMenu, this);
                m_HomeScene.SetCameraTargetMain();
            }

            LocalSystem<NowLoading>.Instance.StartLoadingS();

            Transform rootMain = UIManager.GetInstance().GetRootContent("UIRootMain");

            CoroutineManager.BeginParallelizer(parallelCallback)
                .Add(CoroutineManager.BeginSerializer()
                    .Add(ResourceLoader.LoadPrefab("UI/Menu/Box.assetbundle", "UI_Canvas_Box", rootMain.parent), (obj) =>
                    {
                        m_BoxMenuGo = obj as GameObject;
                        if (null == m_BoxMenuGo)
                        {
                            // Nothing can be shown without the menu.
                            Exit();
                            return new CoroutineManager.Break(null);
                        }
                        m_BoxMenu = m_BoxMenuGo.AddComponent<BoxMenu>();
                        m_BoxMenu.SetHomeScene(m_HomeScene);
                        m_BoxMenu.SetMainScene(this);
                        return null;
                    })
                    .Add(ResourceLoader.LoadPrefab("UI/Menu/Box.assetbundle", "UI_Parts_Box_Item", null, false), (obj) =>
                    {
                        AssetBundleAssetObject aobj = obj as AssetBundleAssetObject;
                        m_BoxMenu.SetListItemPref(null != aobj ? aobj.Asset as GameObject : null);
                        return null;
                    })
                )
                .Add(CoroutineManager.BeginSerializer()
                    .Add(ResourceLoader.LoadPrefab("UI/Menu/Box.assetbundle", "UI_Canvas_POP_Box", rootMain.parent), (obj) =>
                    {
                        m_BoxInfoPopGo = obj as GameObject;
                        if (null != m_BoxInfoPopGo)
                        {
                            // The pop-up hides itself in Awake until OpenInfo.
                            m_BoxInfoPop = m_BoxInfoPopGo.AddComponent<BoxInfoPop>();
                            m_BoxInfoPop.SetHomeScene(m_HomeScene);
                            m_BoxInfoPop.SetMainScene(this);
                        }
                        return null;
                    })
                )
            .AsStart("Box Load");
        }

        /// <summary>
        /// Runs once both loads are done: the list is built, the menu comes in and the gifts are fetched.
        /// </summary>
        private object parallelCallback()
        {
            if (null != m_HomeScene)
            {
                m_HomeScene.SetInteractable(true);
            }
            LocalSystem<NowLoading>.Instance.EndLoading();

            if (null == m_BoxMenu)
            {
                return null;
            }
            m_BoxMenu.CreateListView();
            m_BoxMenu.MenuIN();
            m_BoxMenu.SetupBoxList();
            return null;
        }

        protected override void UpdateScene()
        {
        }

        protected override void DestroyScene()
        {
            if (null != m_BoxMenuGo)
            {
                GameObject.Destroy(m_BoxMenuGo);
            }
            if (null != m_BoxInfoPopGo)
            {
                GameObject.Destroy(m_BoxInfoPopGo);
            }
        }

        /// <summary>
        /// Fetches the gift list again (after a gift was received).
        /// </summary>
        public void ResetBoxList()
        {
            m_BoxMenu.ResetupBoxList();
        }

        /// <summary>
        /// Opens the info pop-up of one gift.
        /// </summary>
        public void OpenInfo(API_GetPresentList.ResultData data)
        {
            if (null == m_BoxInfoPop)
            {
                return;
            }
            m_BoxInfoPop.MenuIN(data);
        }

        private object OnChangeMenu(GameObject target, object[] cbParams)
        {
            // A request for this same scene is ignored.
            if (Home.CheckMyScene(GetType(), cbParams))
            {
                return null;
            }
            Exit(cbParams);
            return null;
        }

        private object OnBackMenu(GameObject target, object[] cbParams)
        {
            return null;
        }

        private object OnCancelMenu(GameObject target, object[] cbParams)
        {
            // Cancel closes an open info pop-up first and reports it handled.
            if (null != m_BoxInfoPopGo && m_BoxInfoPopGo.activeSelf)
            {
                m_BoxInfoPop.MenuOut(null, null);
                return true;
            }
            return null;
        }
    }
}
