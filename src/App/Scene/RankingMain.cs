/*
 * Shows the ranking menu and a player-profile pop-up under the Home scene. StartScene hooks Home's
 * menu-change and back/cancel buttons to this scene, shows the small loading indicator and runs
 * two load chains side by side. The first loads the menu canvas and then its list-item prefab, in
 * that order, because the second step hands the prefab to the menu component the first step adds.
 * The second chain loads the profile pop-up. Once both chains finish, parallelCallback ends
 * loading and builds the list. DestroyScene removes both canvases.
 */
using UnityEngine;
using Zenlavan;
using App.WebAPI;

namespace App.Scene
{
    /// <summary>
    /// Ranking: the ranking list menu and the profile pop-up of a listed player.
    /// </summary>
    [SLua.DoNotToLua]
    public class RankingMain : SceneBase
    {
        private Home m_HomeScene = null;
        private GameObject m_RankingGo = null;
        private RankingMenu m_RankingMenu = null;
        private GameObject m_UserProfileGo = null;
        private UserProfilePop m_UserProfilePop = null;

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

            // The parallelizer calls parallelCallback once both serializers have finished.
            CoroutineManager.BeginParallelizer(parallelCallback)
                .Add(CoroutineManager.BeginSerializer()
                    .Add(ResourceLoader.LoadPrefab("UI/Menu/Ranking.assetbundle", "UI_Canvas_Ranking", rootMain.parent), (obj) =>
                    {
                        m_RankingGo = obj as GameObject;
                        if (null == m_RankingGo)
                        {
                            // Nothing can be shown without the menu.
                            Exit();
                            return new CoroutineManager.Break(null);
                        }
                        // RankingMenu is added as a component at runtime, so the prefab itself
                        // needs no script.
                        m_RankingMenu = m_RankingGo.AddComponent<RankingMenu>();
                        m_RankingMenu.SetMainScene(this);
                        return null;
                    })
                    .Add(ResourceLoader.LoadPrefab("UI/Menu/Ranking.assetbundle", "UI_Parts_Ranking_Item", null, false), (obj) =>
                    {
                        // This prefab is loaded with no parent and false, and it comes back as an
                        // asset wrapper rather than a scene object. The wrapped prefab is passed
                        // on, or null if the wrapper is missing.
                        AssetBundleAssetObject aobj = obj as AssetBundleAssetObject;
                        m_RankingMenu.SetListItemPref(null != aobj ? aobj.Asset as GameObject : null);
                        return null;
                    })
                )
                .Add(CoroutineManager.BeginSerializer()
                    .Add(ResourceLoader.LoadPrefab("UI/Menu/Common.assetbundle", "UI_Canvas_Common_FollowerProfile", rootMain.parent), (obj) =>
                    {
                        m_UserProfileGo = obj as GameObject;
                        if (null != m_UserProfileGo)
                        {
                            m_UserProfilePop = m_UserProfileGo.AddComponent<UserProfilePop>();
                            // The pop-up receives SetInteractable so that it can switch Home and
                            // ranking-menu input together.
                            m_UserProfilePop.SetMainInteractable(SetInteractable);
                        }
                        return null;
                    })
                )
            .AsStart("Ranking Load");
        }

        /// <summary>
        /// Runs once both loads are done: the list is built, the menu comes in and the first tab is fetched.
        /// </summary>
        private object parallelCallback()
        {
            if (null != m_HomeScene)
            {
                // Home's input is switched on even when the menu failed to load, so Home is not
                // left locked.
                m_HomeScene.SetInteractable(true);
            }
            LocalSystem<NowLoading>.Instance.EndLoading();

            // A null menu means its load failed and Exit was already called, so there is no list
            // to build.
            if (null == m_RankingMenu)
            {
                return null;
            }
            // The list view is created first, then the menu animates in, then the default tab is
            // set up.
            m_RankingMenu.CreateListView();
            m_RankingMenu.MenuIN();
            m_RankingMenu.SetupDefault();
            return null;
        }

        protected override void UpdateScene()
        {
        }

        protected override void DestroyScene()
        {
            if (null != m_RankingGo)
            {
                // Destroying each canvas also removes the components added to it at load.
                GameObject.Destroy(m_RankingGo);
            }
            if (null != m_UserProfileGo)
            {
                GameObject.Destroy(m_UserProfileGo);
            }
        }

        /// <summary>
        /// Turns home and ranking menu input on or off together.
        /// </summary>
        public void SetInteractable(bool b)
        {
            if (null != m_HomeScene)
            {
                m_HomeScene.SetInteractable(b);
            }
            m_RankingMenu.SetInteractable(b);
        }

        /// <summary>
        /// Shows the profile of a listed player.
        /// </summary>
        public void OpenUserProfilePop(UserProfileData profile)
        {
            // If the pop-up failed to load, the request is dropped and nothing opens.
            if (null == m_UserProfilePop)
            {
                return;
            }
            m_UserProfilePop.MenuIN(profile);
        }

        private object OnChangeMenu(GameObject target, object[] cbParams)
        {
            // A request for this same scene is ignored.
            if (Home.CheckMyScene(GetType(), cbParams))
            {
                return null;
            }
            // Any other menu leaves this scene, and the request parameters are passed on to Exit.
            Exit(cbParams);
            return null;
        }

        private object OnBackMenu(GameObject target, object[] cbParams)
        {
            // Back takes no action in this scene.
            return null;
        }

        private object OnCancelMenu(GameObject target, object[] cbParams)
        {
            // Cancel closes an open profile pop-up and reports it handled; during its animation the cancel is swallowed.
            if (null != m_UserProfilePop && m_UserProfilePop.IsMenuIn())
            {
                if (m_UserProfilePop.IsInteractable)
                {
                    m_UserProfilePop.MenuOut();
                }
                return true;
            }
            // With no pop-up open, null is returned and the cancel is not marked as handled here.
            return null;
        }
    }
}
