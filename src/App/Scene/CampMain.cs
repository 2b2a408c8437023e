/*
 * Runs the camp menu inside the home scene. On start it hooks the home scene's buttons, shows the
 * loading screen and loads sponsor user data in parallel with two UI prefabs: the camp menu and a
 * popup, each given a component wired back to this scene. When both branches finish,
 * parallelCallback turns home input back on, gives sponsor data to the menu, opens it and ends
 * loading. Three public actions each run a serializer: it calls a web API whose callback stores a
 * result or marks a user data category for update, then ends loading and shows or refreshes data.
 * Leaving plays the menu's out animation before Exit.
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
    public class CampMain : SceneBase
    {
        //-----------------------
        // member:
        //-----------------------

        private Home m_HomeScene = null;
        /// <summary>
        /// Root of the camp menu prefab instance; it is set in the load callback and destroyed in
        /// DestroyScene, and stays null if the load fails.
        /// </summary>
        private GameObject m_UIMenuCampGo = null;
        /// <summary>
        /// Added to the menu root at load time and given references to both the home scene and this
        /// scene.
        /// </summary>
        private CampMainMenu m_CampMainMenu = null;

        /// <summary>
        /// Root of the popup prefab instance; it stays null if its load fails, and DestroyScene
        /// checks for that.
        /// </summary>
        private GameObject m_CampPopGo = null;
        /// <summary>
        /// Popup component that OpenInfoPop fills with a research result.
        /// </summary>
        private CampPop m_CampPop = null;

        /// <summary>
        /// Result of the latest research-sponsor call; OpenSellingPop clears it before each call,
        /// so it stays null unless the complete callback runs.
        /// </summary>
        private API_ResearchSponsor.ResultData m_ResearchData = null;

        //-----------------------
        // Protected member
        //-----------------------

        protected override void StartScene()
        {
            // The cast gives null when the parent is not a Home, and then every home hook below is
            // skipped, as are the later home calls that are guarded the same way.
            m_HomeScene = _parentScene as Home;
            if(null != m_HomeScene)
            {
                // Menu buttons route to OnChangeMenu so this scene can close itself first; back
                // and cancel go to handlers that ignore them.
                m_HomeScene.SetMenuChangeButtonHandler(OnChangeMenu, this);
                m_HomeScene.SetBackBtnHandler(OnBackMenu, OnCancelMenu, this);
                m_HomeScene.SetCameraTargetNav();
                m_HomeScene.SetMainChrState(HomeChrState.MenuBase);
            }

            //NowLoading
            LocalSystem<NowLoading>.Instance.StartLoadingS();

            // Both prefabs are parented to the parent of the UIRootMain content transform, not to
            // that content itself.
            UIManager uiMgr = UIManager.GetInstance();
            Transform rootMain = uiMgr.GetRootContent("UIRootMain");

            //-- Game Load --
            CoroutineExtensions.AsStart(
                CoroutineManager.BeginParallelizer(parallelCallback)
                .Add(CoroutineManager.BeginSerializer()
                    .Add(UserDataManager.Instance.GetDataSerializer((uint)UDDataCategory.Sponsor))
                )
                .Add(CoroutineManager.BeginSerializer()
                    .Add(ResourceLoader.LoadPrefab("UI/Menu/Character.assetbundle", "UI_Canvas_Home_Camp", rootMain.parent), (obj) =>
                    {
                        // The menu is required: if the load gives no GameObject, the scene exits
                        // and a Break is returned instead of continuing, so m_CampMainMenu stays
                        // null.
                        m_UIMenuCampGo = obj as GameObject;
                        if(null == m_UIMenuCampGo)
                        {
                            Exit();
                            return new CoroutineManager.Break(null);
                        }

                        // The component is added at run time and given both scenes before this
                        // serializer moves on to the popup load.
                        m_CampMainMenu = m_UIMenuCampGo.AddComponent<CampMainMenu>();
                        m_CampMainMenu.SetHomeScene(m_HomeScene);
                        m_CampMainMenu.SetMainScene(this);

                        return null;
                    })
                    .Add(ResourceLoader.LoadPrefab("UI/Menu/Character.assetbundle", "UI_Canvas_POP_Child_Character", rootMain.parent), (obj) =>
                    {
                        // A failed popup load breaks without calling Exit, so the scene keeps
                        // running with m_CampPop null.
                        m_CampPopGo = obj as GameObject;
                        if(null == m_CampPopGo)
                        {
                            return new CoroutineManager.Break(null);
                        }

                        m_CampPop = m_CampPopGo.AddComponent<CampPop>();
                        m_CampPop.SetMainScene(this);

                        return null;
                    })
                )
            ,"Camp Load");
        }

        /// <summary>
        /// Passed to BeginParallelizer as its callback, so it runs once the data branch and the
        /// prefab branch have finished.
        /// </summary>
        private object parallelCallback()
        {
            //Home操作
            if(null != m_HomeScene)
            {
                m_HomeScene.SetInteractable(true);
            }
            //-------------

            // A failed menu load has already left the scene, so there is no menu to open then.
            if(null != m_CampMainMenu)
            {
                // The sponsor data comes from the first parallel branch, so it is read here, after
                // both branches, and not in the menu load callback, which could finish first.
                m_CampMainMenu.SetSponsorData(UserDataManager.Instance.GetData<UDSponsorData>().GetData());
                m_CampMainMenu.MenuIN();
            }

            // Closes the loading screen that StartScene opened.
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
            // Each root is null when its prefab never loaded, so it is checked before being
            // destroyed.
            if(null != m_UIMenuCampGo)
            {
                GameObject.Destroy(m_UIMenuCampGo);
            }

            if(null != m_CampPopGo)
            {
                GameObject.Destroy(m_CampPopGo);
            }
        }

        /// <summary>
        /// シーンクローズコルーチン
        /// </summary>
        /// <param name="cbParams">遷移先情報</param>
        private System.Collections.IEnumerator CloseCoroutine(object[] cbParams)
        {
            //Home操作
            if(null != m_HomeScene)
            {
                // Home input is off for the whole out animation.
                m_HomeScene.SetInteractable(false);
            }
            //-------------

            m_CampMainMenu.MenuOut();

            // One frame passes before the first check; the loop then polls IsMenuOut once per
            // frame, and only after it reports true does Exit run with the destination parameters.
            yield return null;
            while(true)
            {
                if(false == m_CampMainMenu.IsMenuOut())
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
            // A button that leads to the camp scene itself is ignored, so the menu is not closed
            // and reopened.
            if(Home.CheckMyScene(GetType(), cbParams))
            {
                //自シーンへの遷移なのでスルー
                return null;
            }

            // Any other destination closes through CloseCoroutine, which exits with cbParams once
            // the menu is out.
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

        /// <summary>
        /// 販促費成果獲得ポップアップを開く
        /// </summary>
        public void OpenSellingPop()
        {
            //NowLoading
            LocalSystem<NowLoading>.Instance.StartLoadingS();

            // Cleared so the second step can tell whether this call's complete callback stored a
            // result.
            m_ResearchData = null;

            CoroutineExtensions.AsStart(
                CoroutineManager.BeginSerializer()
                .Add(CoroutineManager.Coroutine(() => {

                    // The first step returns the API call's coroutine, so the second step runs
                    // only after that coroutine has finished.
                    var proc = new API_ResearchSponsor(ApiResearchSponsorCBComplete, ApiResearchSponsorCBError);
                    return proc.CallCoroutine();

                }))
                .Add(CoroutineManager.Coroutine(() => {

                    //NowLoadingend
                    LocalSystem<NowLoading>.Instance.EndLoading();

                    // When no result was stored, no popup opens; the loading screen has already
                    // been closed either way.
                    if(null == m_ResearchData)
                    {
                        return null;
                    }

                    OpenInfoPop(m_ResearchData);

                    return null;
                }))
            ,"OpenSellingPop");
        }

        /// <summary>
        /// 情報ポップアップを開く
        /// </summary>
        public void OpenInfoPop(API_ResearchSponsor.ResultData info)
        {
            m_CampPop.MenuIN(info);
        }

        /// <summary>
        /// 販促費成果獲得情報取得 コールバック
        /// </summary>
        /// <param name="result_info">リザルト情報</param>
        /// <param name="result_code">リザルトコード</param>
        /// <param name="result">取得データ</param>
        private void ApiResearchSponsorCBComplete(string result_info, int result_code, API_ResearchSponsor.ResultList result)
        {
            //-----------------
            // APIの結果を一時データ領域に反映、既に非同期で処理をコールしているのでデータ構築まで含む
            m_ResearchData = result.dataList;

        }

		/// <summary>
		/// 販促費成果獲得情報取得失敗 コールバック
		/// </summary>
		/// <param name="result_info">リザルト情報</param>
		/// <param name="result_code">リザルトコード</param>
        private EnhancedEnumerator ApiResearchSponsorCBError(string result_info, int result_code)
        {
            // Codes 210000 and 210001 both show the same one-button SalesNotFound dialog, and its
            // button plays the OK sound; any other code returns null and gets no dialog here.
            switch (result_code)
            {
                case 210000: // 商品委託該当なし
                case 210001: // 商品委託該当なし
                    // 該当データなし
					return CmnDialogUtil.CreateOneButtonWithTextIdCoroutine(1300,
						"SalesNotFound",
						6,
						"Network_Close",
						(dlg, cbType, cbprm) =>
						{
							SoundPlayer.OK();
							return null;
						}
					);
				default:
                    break;
            }

            return null;
        }

        /// <summary>
        /// 販促開始
        /// </summary>
        public void StartSelling()
        {
            //NowLoading
            LocalSystem<NowLoading>.Instance.StartLoadingS();

            // The steps run in order: the contact API call, a reload of the SponsorResearch
            // category that its complete callback marks for update, then the end of loading and a
            // sponsor data refresh on the menu.
            CoroutineExtensions.AsStart(
                CoroutineManager.BeginSerializer()
                .Add(CoroutineManager.Coroutine(() => {

                    var proc = new API_ContactSponsor(ApiContactSponsorCBComplete, ApiContactSponsorCBError);
                    return proc.CallCoroutine();

                }))
                .Add(CoroutineManager.Coroutine(() => {

                    // Wrapped in a lambda so the serializer is built only after the API step, when
                    // the update flag set in ApiContactSponsorCBComplete is already in place.
                    return UserDataManager.Instance.GetDataSerializer((uint)UDDataCategory.SponsorResearch);

                }))
                .Add(CoroutineManager.Coroutine(() => {

                    //NowLoadingend
                    LocalSystem<NowLoading>.Instance.EndLoading();

                    m_CampMainMenu.SetSponsorData(UserDataManager.Instance.GetData<UDSponsorData>().GetData());

                    return null;
                }))
            ,"StartSelling");
        }

        /// <summary>
        /// 販促開始情報取得 コールバック
        /// </summary>
        /// <param name="result_info">リザルト情報</param>
        /// <param name="result_code">リザルトコード</param>
        /// <param name="result">取得データ</param>
        private void ApiContactSponsorCBComplete(string result_info, int result_code, API_ContactSponsor.ResultList result)
        {
            //-----------------
            // APIの結果を一時データ領域に反映、既に非同期で処理をコールしているのでデータ構築まで含む
            UserDataManager.Instance.SetNeedUpdateF((uint)UDDataCategory.SponsorResearch);
        }

        /// <summary>
        /// 販促開始情報取得失敗 コールバック
        /// </summary>
        /// <param name="result_info">リザルト情報</param>
        /// <param name="result_code">リザルトコード</param>
        private EnhancedEnumerator ApiContactSponsorCBError(string result_info, int result_code)
        {
            // 210002 gets its own TCShort dialog, 210000 and 210001 share SalesNotFound, and other
            // codes return null.
            switch (result_code)
            {
                case 210000: // 商品委託該当なし
                case 210001: // 商品委託該当なし
                    // 該当データなし
					return CmnDialogUtil.CreateOneButtonWithTextIdCoroutine(1300,
						"SalesNotFound",
						6,
						"Network_Close",
						(dlg, cbType, cbprm) =>
						{
							SoundPlayer.OK();
							return null;
						}
					);
                case 210002: // 販売枠回数上限
					return CmnDialogUtil.CreateOneButtonWithTextIdCoroutine(1300,
						"TCShort",
						6,
						"Network_Close",
						(dlg, cbType, cbprm) =>
						{
							SoundPlayer.OK();
							return null;
						}
					);
                default:
                    break;
            }

            return null;
        }

        /// <summary>
        /// 契約開始
        /// </summary>
        public void StartContract()
        {
            //NowLoading
            LocalSystem<NowLoading>.Instance.StartLoadingS();

            // Same pattern as StartSelling, except that it calls the contract API and reloads the
            // Sponsor category.
            CoroutineExtensions.AsStart(
                CoroutineManager.BeginSerializer()
                .Add(CoroutineManager.Coroutine(() => {

                    var proc = new API_ContractSponsor(ApiContractSponsorCBComplete, ApiContractSponsorCBError);
                    return proc.CallCoroutine();

                }))
                .Add(CoroutineManager.Coroutine(() => {

                    // Reloads the Sponsor category that ApiContractSponsorCBComplete flagged, so
                    // the next step gives the menu data from after the contract.
                    return UserDataManager.Instance.GetDataSerializer((uint)UDDataCategory.Sponsor);

                }))
                .Add(CoroutineManager.Coroutine(() => {

                    //NowLoadingend
                    LocalSystem<NowLoading>.Instance.EndLoading();

                    m_CampMainMenu.SetSponsorData(UserDataManager.Instance.GetData<UDSponsorData>().GetData());

                    return null;
                }))
            ,"StartContract");
        }

        /// <summary>
        /// 契約開始情報取得 コールバック
        /// </summary>
        /// <param name="result_info">リザルト情報</param>
        /// <param name="result_code">リザルトコード</param>
        /// <param name="result">取得データ</param>
        private void ApiContractSponsorCBComplete(string result_info, int result_code, API_ContractSponsor.ResultList result)
        {
            //-----------------
            // APIの結果を一時データ領域に反映、既に非同期で処理をコールしているのでデータ構築まで含む
            UserDataManager.Instance.SetNeedUpdateF((uint)UDDataCategory.Sponsor);

        }

        /// <summary>
        /// 契約開始情報取得失敗 コールバック
        /// </summary>
        /// <param name="result_info">リザルト情報</param>
        /// <param name="result_code">リザルトコード</param>
        private EnhancedEnumerator ApiContractSponsorCBError(string result_info, int result_code)
        {
            // Codes 210000 and 210001 show the SalesNotFound dialog; other codes return null.
            switch (result_code)
            {
                case 210000: // 商品委託該当なし
                case 210001: // 商品委託該当なし
                    // 該当データなし
					return CmnDialogUtil.CreateOneButtonWithTextIdCoroutine(1300,
						"SalesNotFound",
						6,
						"Network_Close",
						(dlg, cbType, cbprm) =>
						{
							SoundPlayer.OK();
							return null;
						}
					);
                default:
                    break;
            }
            return null;
        }

        /// <summary>
        /// ホーム操作の設定
        /// </summary>
        public void SetInteractable(bool b)
        {
            // Applies the same state to the home scene and to the camp menu.
            m_HomeScene.SetInteractable(b);
            m_CampMainMenu.SetInteractable(b);

        }
    }

}
