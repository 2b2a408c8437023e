/*
 * Scene that shows the achievement menu inside Home. On start it registers its menu handlers with
 * the parent Home scene, shows the loading screen, and loads the menu canvas and then the list
 * item prefab. Once loading completes, parallelCallback ends the loading screen and builds the
 * list through the AchievementMenu component added to the canvas. The public helpers format times,
 * rewards and icons for that menu, and DestroyScene removes the canvas.
 */
#pragma warning disable 436

using System;
using System.Runtime.CompilerServices;
using Zenlavan;
using SLua;
using UnityEngine;

namespace App.Scene
{
    /// <summary>
    /// アチーブメントメインシーン
    /// </summary>
    [DoNotToLua] // Lua連携の生成コードから除外
    public class AchievementMain
        : SceneBase
    {
        private RectTransform    m_ContentRoot      = null;

        private GameObject       m_AchievementGo    = null;
        private AchievementMenu  m_AchievementMenu  = null;
        Home m_HomeScene = null;
        // ======================================================================
        //! 初期化処理
        // ======================================================================
        /// <summary>
        /// 初期化処理
        /// </summary>
        protected override void StartScene()
        {
            // Without a Home parent, no handlers are set and SetInteractable is later skipped, but
            // loading still runs.
            m_HomeScene = _parentScene as Home;
            if( null != m_HomeScene ){
                m_HomeScene.SetMenuChangeButtonHandler( this.OnChangeMenu, this );
                m_HomeScene.SetBackBtnHandler( this.OnBackMenu, this.OnCancelMenu, this );
                m_HomeScene.SetCameraTargetMain();
            }
            LocalSystem<NowLoading>.Instance.StartLoadingS();

            // The canvas is parented under this root's parent; if the cast fails, m_ContentRoot is
            // null and reading .parent below throws.
            m_ContentRoot = UIManager.GetInstance().GetRootContent() as RectTransform;
            // 処理開始
            CoroutineManager.BeginParallelizer(parallelCallback).Add(
                    // Link用の同期チェック用
                    CoroutineManager.BeginSerializer().Add(() =>
                    {
                        // Finishes at once; this branch only adds a second member to the parallel
                        // group.
                        return null;
                    })
                    // リソースを取得
            ).Add(
                CoroutineManager.BeginSerializer().Add(ResourceLoader.LoadPrefab("UI/Menu/Achievement.assetbundle", "UI_Canvas_Achievement", m_ContentRoot.parent),
                (obj) => {
                    m_AchievementGo = obj as GameObject;
                    // Returns Break rather than null when the canvas is missing; m_AchievementMenu
                    // then stays null, which CreateListView checks for.
                    if( null == m_AchievementGo ){
                        return new CoroutineManager.Break();
                    }
                    // The menu component lives on the canvas object, so destroying m_AchievementGo
                    // in DestroyScene removes it as well.
                    m_AchievementMenu = m_AchievementGo.AddComponent<AchievementMenu>();
                    m_AchievementMenu.SetHomeScene( m_HomeScene );
                    m_AchievementMenu.SetMainScene( this );
                    return null;
                })
                .Add(ResourceLoader.LoadPrefab("UI/Menu/Achievement.assetbundle", "UI_Parts_Achievement_Item", null, false),
                (obj) => {
                    // This result arrives as an AssetBundleAssetObject whose Asset is the row
                    // template handed to the menu; any other result sets no template.
                    AssetBundleAssetObject aobj = obj as AssetBundleAssetObject;
                    if(null != aobj ){
                        m_AchievementMenu.SetListItemPref( aobj.Asset as GameObject );
                    }
                    return null;
                })
            ).AsStart("Achievement Load");
        }
        // ======================================================================
        //! 読み込みが完了した際の同期処理
        // ======================================================================
        /// <summary>
        /// 読み込みが完了した際の同期処理
        /// </summary>
        /// <returns>コルーチンの返却値</returns>
        private object parallelCallback()
        {
            // Re-enables Home input and ends the loading screen started in StartScene before
            // building the list.
            if( null != m_HomeScene ){
                m_HomeScene.SetInteractable(true);
            }
            LocalSystem<NowLoading>.Instance.EndLoading();
            
            CreateListView();
            return null;
        }

        // ======================================================================
        //! 更新処理
        // ======================================================================
        /// <summary>
        /// 更新処理
        /// </summary>
        protected override void UpdateScene()
        {
        }

        // ======================================================================
        //! 終了後処理
        // ======================================================================
        /// <summary>
        /// 終了後処理
        /// </summary>
        protected override void DestroyScene()
        {
            // Only the canvas is destroyed here; the handlers set on Home are not cleared.
            if( null != m_AchievementGo ){
                UnityEngine.Object.Destroy( m_AchievementGo );
            }
        }

        private object OnChangeMenu( GameObject target, params object[] cbParams ){
            // Choosing this same scene again does nothing; any other target exits and passes the
            // same parameters on.
            if( Home.CheckMyScene( this.GetType(), cbParams ) ){ return null; }
            this.Exit(cbParams);
            return null;
        }

        private object OnBackMenu( GameObject target, params object[] cbParams ){
            // Back and cancel have no effect in this scene.
            return null;
        }
        private object OnCancelMenu( GameObject target, params object[] cbParams ){
            return null;
        }
        


        private void CreateListView() {
            // Does nothing if the canvas failed to load; otherwise it builds the list, applies the
            // default setup, and then calls MenuIN, in that order.
            if( null == m_AchievementMenu ){ return; }
            m_AchievementMenu.CreateListView();
            m_AchievementMenu.SetupDefault();
            m_AchievementMenu.MenuIN();
        }

        /// <summary>The time left to a deadline, as the other timers show it (a deadline passed shows zero).</summary>
        public string GetAchievementTimeStr(TimeSpan leftTime)
        {
            // Negative spans are clamped, so -00:05:00 shows as zero.
            return Utility.GetTimeStr(leftTime < TimeSpan.Zero ? TimeSpan.Zero : leftTime, false);
        }

        /// <summary>One reward as text: the item's name (text "RewardItem_&lt;itemType&gt;" of the achievement sheet) and count.</summary>
        public string GetRewardStr(RewardInfo info)
        {
            // Example: itemType 3 with itemCount 10 gives the text for key "RewardItem_3" followed
            // by " x10"; a null info throws.
            return string.Format("{0} x{1}", Utility.GetText(2400, "RewardItem_" + info.itemType), info.itemCount);
        }

        /// <summary>The rewards as text, one a line.</summary>
        public string GetRewardListStr(RewardInfo[] list)
        {
            // A null list and an empty array both give an empty string; a null element throws
            // inside GetRewardStr.
            if (null == list) { return string.Empty; }
            return string.Join("\n", Array.ConvertAll(list, GetRewardStr));
        }

        /// <summary>A reward's icon from the image's sprite list ("UI_Menu_Achievement_Reward_&lt;itemType&gt;"), as the menu's category icons.</summary>
        public void SetIcon(UnityEngine.UI.Image image, RewardInfo info)
        {
            UISpriteList spriteList = image.GetComponent<UISpriteList>();
            // Without a UISpriteList on the image, the sprite is left as it was.
            if (null != spriteList)
            {
                image.sprite = spriteList.Get("UI_Menu_Achievement_Reward_" + info.itemType);
            }
        }
    }
}
