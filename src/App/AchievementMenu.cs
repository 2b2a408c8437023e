/*
 * Drives an achievement screen that has two tabs, one for achievements still in progress and one
 * for those already cleared. Awake finds the menu and tab animators and hooks the two tab toggles
 * to SetupChallenge and SetupCleared. Each of those records the chosen tab, plays a tab-out
 * animation and starts the SetupListView coroutine. That coroutine empties the list, calls the
 * achievement list web API, adds the matching entries and then runs a callback that plays the
 * tab-in animation. SetListItemPref, CreateListView and SetHomeScene must all be called before any
 * tab setup, or SetupListView returns at once or fails on the home scene.
 */
namespace App
{
    public class AchievementMenu : UnityEngine.MonoBehaviour
    {
        private    Zenlavan.UIPartsRoot    m_UIPartsRoot;

        /// <summary>
        /// Mirrors the last value passed to SetInteractable, which MenuIN, MenuOut, TabIN, TabOut
        /// and SetupListView all call.
        /// </summary>
        private bool    m_IsInteractable;

        public bool IsInteractable
        {
            get { return this.m_IsInteractable; }
        }

        private    App.Scene.Home    m_HomeScene;

        public void    SetMainScene( App.Scene.AchievementMain main ){
        }
        public void    SetHomeScene( App.Scene.Home home )
        {
            this.m_HomeScene = home;
        }
        public void SetListItemPref(UnityEngine.GameObject pref)
        {
            this.m_ListItemPref = pref;
        }

        /// <summary>
        /// Set by MenuIN and cleared by MenuOut, so each fade trigger is fired only when the state
        /// actually changes.
        /// </summary>
        private    bool    m_IsMenuIn = false;
        /// <summary>
        /// The same kind of guard as m_IsMenuIn, but for the tab animator's in and out triggers.
        /// </summary>
        private    bool    m_IsTabIn = false;
        public enum    TabAnm
        {
            FADE,
            UP,
            DOWN,
            LEFT,
            RIGHT,

        }
        private    UnityEngine.Animator    m_MenuAnm;
        private    UnityEngine.Animator    m_TabAnm;

        private    ListView    m_ListView;
        private    System.Collections.Generic.List<App.WebAPI.API_GetAchievementList.ResultData>    m_AchievementData = new System.Collections.Generic.List<App.WebAPI.API_GetAchievementList.ResultData>();
        private UnityEngine.GameObject    m_ListItemPref;

        /// <summary>
        /// Stays NONE until a toggle picks a tab. SetupDefault leaves it unchanged, and
        /// SetupListView then treats NONE like CHALLENGE.
        /// </summary>
        private    MenuTypeList    m_CurrentMenuList = MenuTypeList.NONE;
        private enum    MenuTypeList
        {
            NONE,
            CHALLENGE,
            CLEARED,

        }

        private static readonly string[] CategoryStrList = new string[]{
            "Clear",
            "Daily",
            "Single",
            "Event",
            "Loop",
            "Monthly",
            "Weekly",
            "ETC",
        };

        /// <summary>
        /// Turns a category number into a sprite name suffix: category 3 gives "Event", and any
        /// value of 8 or more falls back to the last entry, "ETC".
        /// </summary>
        private static string GetCategoryStr(int category)
        {
            if (CategoryStrList.Length <= category) { // 見つからないようなら末尾の要素を返す
                return CategoryStrList[CategoryStrList.Length-1];
            }

            return CategoryStrList[category];
        }

        private void     Awake()
        {
            // The component is added here, and every lookup below goes through it using paths
            // under the UI_Layout_Achievement root.
            this.m_UIPartsRoot = this.gameObject.AddComponent<Zenlavan.UIPartsRoot>();

            {
                UnityEngine.Animator    anm = this.m_UIPartsRoot.FindComponent<UnityEngine.Animator>( "UI_Layout_Achievement" );
                if ( null != anm )
                {
                    this.m_MenuAnm = anm;
                }
                
                anm = this.m_UIPartsRoot.FindComponent<UnityEngine.Animator>( "UI_Layout_Achievement/Tab_Anim" );
                if ( null != anm )
                {
                    this.m_TabAnm = anm;
                }
    
                UnityEngine.UI.Toggle    toggle = this.m_UIPartsRoot.FindComponent<UnityEngine.UI.Toggle>
                            ( "UI_Layout_Achievement/Tab_List/Button_Challenge" );
                if ( null != toggle )
                {
                    // Only the value reported by the toggle is passed on, and the handlers ignore
                    // the false that comes when a toggle is switched off.
                    toggle.onValueChanged.AddListener( this.OnToggleButtonChallenge );
                }

                toggle = this.m_UIPartsRoot.FindComponent<UnityEngine.UI.Toggle>
                            ( "UI_Layout_Achievement/Tab_List/Button_Clear" );
                if ( null != toggle )
                {
                    toggle.onValueChanged.AddListener( this.OnToggleButtonCleared );
                }

            }
        }

        public void     SetInteractable(bool b)
        {
            // Before Awake has built m_UIPartsRoot, calls do nothing and m_IsInteractable is left
            // unchanged.
            if ( null == this.m_UIPartsRoot )
            {
                return  ;
            }
            
            this.m_IsInteractable = b;
            
            // ＵＩボタン制御
            this.m_UIPartsRoot.ApplyComponentAction<UnityEngine.UI.Button>
                (       (UnityEngine.Behaviour  comp)=>
                        {
                            (comp as UnityEngine.UI.Button).interactable = b;
                        }
                        ,false ,true       );
            
            // ＵＩトグル制御
            this.m_UIPartsRoot.ApplyComponentAction<UnityEngine.UI.Toggle>
                (       (UnityEngine.Behaviour  comp)=>
                        {
                            (comp as UnityEngine.UI.Toggle).interactable = b;
                        }
                        ,false, true       );

        }

        /// <summary>
        /// Interactability is applied before the guard, so a repeated call still re-enables the
        /// buttons even though the animation is not re-triggered.
        /// </summary>
        public    void    MenuIN()
        {
            this.SetInteractable( true );

            if ( this.m_IsMenuIn ) {  return ;   } // 再生中になるので二度は呼ばない

            // Resetting first clears any pending copy of the trigger before it is set again.
            this.m_MenuAnm.ResetTrigger("Fade_IN");
            this.m_MenuAnm.SetTrigger("Fade_IN");
            this.m_IsMenuIn = true;
        }

        public    void    MenuOut()
        {
            this.SetInteractable( false );

            if ( ! this.m_IsMenuIn ) {  return ;   } // 再生中になるので二度は呼ばない

            this.m_MenuAnm.ResetTrigger ("Fade_Out");
            this.m_MenuAnm.SetTrigger("Fade_Out");
            this.m_IsMenuIn = false;
        }

        /// <summary>
        /// All five in-triggers are reset before one is set, so a trigger left pending from an
        /// earlier direction cannot fire after the chosen one.
        /// </summary>
        public    void    TabIN( TabAnm    anm )
        {
            this.SetInteractable( true );

            if ( this.m_IsTabIn ) {  return ;   } // 再生中になるので二度は呼ばない

            this.m_TabAnm.ResetTrigger("Fade_IN");
            this.m_TabAnm.ResetTrigger("UP_IN");
            this.m_TabAnm.ResetTrigger("Down_IN");
            this.m_TabAnm.ResetTrigger("Left_IN");
            this.m_TabAnm.ResetTrigger("Right_IN");
            switch( anm ){
            case TabAnm.FADE:
                 this.m_TabAnm.SetTrigger("Fade_IN");
                break;
            case TabAnm.UP:
                 this.m_TabAnm.SetTrigger("UP_IN");
                break;
            case TabAnm.DOWN:
                 this.m_TabAnm.SetTrigger("Down_IN");
                break;
            case TabAnm.LEFT:
                 this.m_TabAnm.SetTrigger("Left_IN");
                break;
            case TabAnm.RIGHT:
                 this.m_TabAnm.SetTrigger("Right_IN");
                break;
            }
            
            this.m_IsTabIn = true;
        }

        /// <summary>
        /// The out-triggers are handled the same way as in TabIN, and "UP_Out" keeps the upper-case
        /// spelling used by its in-trigger.
        /// </summary>
        public    void    TabOut( TabAnm    anm )
        {
            this.SetInteractable( false );


            if ( ! this.m_IsTabIn ) {  return ;   } // 再生中になるので二度は呼ばない

            this.m_TabAnm.ResetTrigger ("Fade_Out");
            this.m_TabAnm.ResetTrigger ("UP_Out");
            this.m_TabAnm.ResetTrigger ("Down_Out");
            this.m_TabAnm.ResetTrigger ("Left_Out");
            this.m_TabAnm.ResetTrigger ("Right_Out");
            switch( anm ){
            case TabAnm.FADE:
                 this.m_TabAnm.SetTrigger("Fade_Out");
                break;
            case TabAnm.UP:
                 this.m_TabAnm.SetTrigger("UP_Out");
                break;
            case TabAnm.DOWN:
                 this.m_TabAnm.SetTrigger("Down_Out");
                break;
            case TabAnm.LEFT:
                 this.m_TabAnm.SetTrigger("Left_Out");
                break;
            case TabAnm.RIGHT:
                 this.m_TabAnm.SetTrigger("Right_Out");
                break;
            }
            
            this.m_IsTabIn = false;
        }

        /// <summary>
        /// Builds the list only once, and only after SetListItemPref has supplied the item prefab.
        /// The list is a vertical list inside the ScrollView found at the path below, and both item
        /// callbacks are registered on it.
        /// </summary>
        public    void    CreateListView()
        {
            
            if ( null != this.m_ListView )
            { // 一度作ってあったらやらない
                return ;
            }
            if ( null == this.m_ListItemPref )
            {
                return ;
            }
            
            UnityEngine.GameObject    body = this.m_UIPartsRoot.FindChildGameObject("UI_Layout_Achievement/Tab_Anim/ScrollView_All/ScrollView" );
            if ( null == body )
            {
                return ;
            }
            UnityEngine.RectTransform    RT = body.transform as UnityEngine.RectTransform;
            
            this.m_ListView = LVUtil.InitListView<ListView>(Zenlavan.ListViewBase.Direction.Vertical, RT, "AchievementListView", m_ListItemPref);
            
            //  リストアイテム初期化コールバック登録
            this.m_ListView.SetInitializeItemCallback( this.initializeItemCallback );
            //  リストアイテムデータ変更コールバック登録
            this.m_ListView.SetItemDataChangedCallback(this.itemDataChangedCallback);
            
        }


#region MenuList

        private void OnToggleButtonChallenge(bool b)
        {
            if ( ! b )
            {// 離すタイミングは無視
                return ;
            }
            
            this.SetupChallenge();
            return;
        }
        private void OnToggleButtonCleared(bool b)
        {
            if ( ! b )
            {// 離すタイミングは無視
                return ;
            }
            
            this.SetupCleared();
            return;
        }
        
        /// <summary>
        /// Unlike the two tab handlers, this skips the same-tab check and leaves m_CurrentMenuList
        /// unchanged, so it always reloads the list.
        /// </summary>
        public    void    SetupDefault()
        {
            TabOut( TabAnm.UP );
            
            System.Action     cb = delegate{
                TabIN( TabAnm.DOWN );
            };
            base.StartCoroutine( this.SetupListView( cb ) );
        }

        private    void    SetupChallenge()
        {
            if ( this.m_CurrentMenuList == MenuTypeList.CHALLENGE )
            {
                return ; // 変化無し
            }

            // The tab is stored before the coroutine starts because SetupListView reads it to
            // decide which entries to keep.
            this.m_CurrentMenuList = MenuTypeList.CHALLENGE;

            // The challenge tab leaves upward and comes back in from below, the reverse of
            // SetupCleared.
            TabOut ( TabAnm.UP );
            
            System.Action     cb = delegate{
                TabIN( TabAnm.DOWN );
            };
            base.StartCoroutine( this.SetupListView( cb ) );
        }
        
        private    void    SetupCleared()
        {
            if ( this.m_CurrentMenuList == MenuTypeList.CLEARED )
            {
                return ; // 変化無し
            }
            
            this.m_CurrentMenuList = MenuTypeList.CLEARED;
            
            // The cleared tab leaves downward and comes back in from above.
            TabOut ( TabAnm.DOWN );
            
            System.Action     cb = delegate{
                TabIN( TabAnm.UP );
            };
            base.StartCoroutine( this.SetupListView( cb ) );
        }

        /// <summary>		
        /// リストの初期化		
        /// </summary>		
        private    System.Collections.IEnumerator    SetupListView( System.Action cbEnd )
        {
            // If CreateListView has not built the list, the coroutine ends here without calling
            // cbEnd, so the tab-in animation that started after TabOut is not played.
            if ( null == m_ListView )
            {
                yield break;
            }
            
            LocalSystem<Scene.NowLoading>.Instance.StartLoadingS();
            
            // Both the home scene and this menu are locked while the list is rebuilt, and the
            // loading display is shown until the end.
            m_HomeScene.SetInteractable(false);
            this.SetInteractable( false );
            
            // Item data is removed before the items themselves, leaving the list empty before new
            // data arrives.
            this.m_ListView.RemoveItemDataAll();
            this.m_ListView.RemoveItemAll();

            WebAPI.API_GetAchievementList    api = new WebAPI.API_GetAchievementList( this.ApiAchievementListCBComplete ,     this.ApiAchievementListCBError );
            
            // The API enumerator is stepped once per frame until it finishes. The loop below then
            // reads whatever m_AchievementData holds: ApiAchievementListCBComplete refills it and
            // ApiAchievementListCBError empties it.
            Zenlavan.EnhancedEnumerator httpAPI_GetAchievementList = api.CallCoroutine( false );
            while ( httpAPI_GetAchievementList.MoveNext() ) { yield return null; }
            
            int        i;
            // Example of the filter: with count 5 and countTotal 5 the entry is complete, so it is
            // kept on CLEARED (true != true is false) and skipped on CHALLENGE or NONE (true !=
            // false). With count 2 and countTotal 5 the opposite holds.
            for( i = 0 ; i < this.m_AchievementData.Count ; i ++ )
            {
                App.WebAPI.API_GetAchievementList.ResultData    data = this.m_AchievementData[i];

                // The challenge tab lists the achievements still in progress, the cleared tab
                // those whose count has reached countTotal.
                if ( ( data.count >= data.countTotal ) != ( this.m_CurrentMenuList == MenuTypeList.CLEARED ) ) { continue; }

                // Each entry is keyed by "item" plus its index, and the whole ResultData is stored
                // as the item data that itemDataChangedCallback later reads.
                this.m_ListView.AddItemData<Zenlavan.ListItemData> ( "item" + data.index ,data );
            }
            
            // Items are repositioned and the scroll is reset only after all data has been added
            // for this tab.
            m_ListView.RepositionItem();
            m_ListView.ScrollPosition = new UnityEngine.Vector2(0.0f, 1.0f);
            
            this.SetInteractable( true );
            m_HomeScene.SetInteractable(true);
            
            LocalSystem<Scene.NowLoading>.Instance.EndLoading();
            
            // The callback runs last, after the UI is unlocked and loading has ended, so the
            // tab-in animation plays over the finished list.
            if( cbEnd != null )
            {
                cbEnd();
            }
        }
        
        // リスト・成功・完了
        private void    ApiAchievementListCBComplete( string result_info , int result_code , WebAPI.API_GetAchievementList.ResultList result )
        {
            // The list is cleared first, so a null dataList leaves it empty rather than holding
            // the previous tab's results.
            this.m_AchievementData.Clear();
    
            if ( result.dataList == null )
            {
                AppDebug.Debug.LogWarning("AchievementList is Empty");
                return ;
            }
            int         i;
            // Copies every entry in the order the server returned it.
            for( i = 0 ; i < result.dataList.Length ; ++i ){
                WebAPI.API_GetAchievementList.ResultData    achievementData = result.dataList[i];
                this.m_AchievementData.Add( achievementData );
            }
        }

        private Zenlavan.EnhancedEnumerator    ApiAchievementListCBError( string result_info , int result_code )
        {
            // The list is emptied on failure, so SetupListView adds nothing and still unlocks the
            // UI and plays the tab-in animation.
            this.m_AchievementData.Clear();

            return    null;
        }

        /// <summary>
        /// Only checks that the first parameter is a ListItem; it returns null on every path and
        /// sets nothing up.
        /// </summary>
        private object initializeItemCallback(UnityEngine.GameObject target, object[] cbParams) {
            
            ListItem                                control  = cbParams[0] as ListItem;
            
            if( null == control ) { return null; }

            return    null;
        }
        /// <summary>
        /// Fills one row from its data: cbParams[0] is the row's ListItem and cbParams[1] holds its
        /// ListItemData, whose ItemData is the ResultData added in SetupListView.
        /// </summary>
        private object itemDataChangedCallback(UnityEngine.GameObject target, object[] cbParams) {
            
            ListItem                        control  = cbParams[0] as ListItem;
            Zenlavan.ListItemData            itemdata = cbParams[1] as Zenlavan.ListItemData;
            
            if( null == control || null == itemdata ) { return null; }

            App.WebAPI.API_GetAchievementList.ResultData    data = itemdata.ItemData as App.WebAPI.API_GetAchievementList.ResultData;

            {
                UnityEngine.Transform   iconTransform = control.transform.Find("All/Icon");
                if( null != iconTransform )
                {
                    UnityEngine.UI.Image    image = iconTransform.GetComponent<UnityEngine.UI.Image>();

                    UISpriteList            spriteList = iconTransform.GetComponent<UISpriteList>();

                    // The sprite name is built from the category, so category 1 looks up
                    // "UI_Menu_Achievement_Text_Daily" in the icon's UISpriteList.
                    image.sprite = spriteList.Get("UI_Menu_Achievement_Text_" + GetCategoryStr(data.category));
                }
            }
            
            ListViewUtility.LVUtil_setListItemLabel(control, "Text_Title" ,     data.name );
            // Shows progress as count over total; for example, count 3 and countTotal 10 display
            // "3/10".
            ListViewUtility.LVUtil_setListItemLabel(control, "Text_Num" ,       string.Format("{0}/{1}", data.count, data.countTotal) );
            
            return null;
        }

#endregion        
        
    }
}
