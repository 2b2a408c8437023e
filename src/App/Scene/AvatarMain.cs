/*
 * Runs the costume-change screen under the Home scene. StartScene registers menu, back and title
 * handlers on Home, shows the loading screen, and loads the avatar canvas and then its list-row
 * prefab in sequence. That sequence attaches an AvatarMenu holding the chosen and base costume
 * dictionaries, and parallelCallback ends the loading screen and re-enables Home. When the player
 * leaves by menu change or the title button, UpdateCostumeData compares the menu's dictionaries
 * with their base copies. Where they differ, it sends lock and equip requests, refreshes user data
 * and re-dresses the character before exiting or rebooting.
 */
namespace App.Scene
{
	public class AvatarMain : Zenlavan.SceneBase
	{
		/// <summary>
		/// Set from the parent scene in StartScene. It is null when the parent is not a Home, and
		/// then no Home handlers are registered.
		/// </summary>
		Home m_HomeScene;
		UnityEngine.GameObject m_UIMenuAvatarGo;
		UnityEngine.GameObject m_UIAvatarStatusGo;
        /// <summary>
        /// Created in the second load step. OnChangeMenu, UpdateCostumeData and both diff checks
        /// read its dictionaries and character, so they depend on that step having run.
        /// </summary>
        AvatarMenu m_AvatarMenu;

        protected override void StartScene()
		{
			var homeScene = _parentScene as Home;
			this.m_HomeScene = homeScene;
			if (null != this.m_HomeScene)
			{
				this.m_HomeScene.SetMenuChangeButtonHandler(this.OnChangeMenu, this);

                this.m_HomeScene.SetBackBtnHandler(
                        OnBackMenu,
                        OnCancelMenu,
                        this
                        );

                this.m_HomeScene.SetTitleBtnHandler(
                    OnTitleBtn
                    );
                this.m_HomeScene.SetMainChrState(HomeChrState.MenuCostume);
                this.m_HomeScene.SetCameraTargetMain();
            }

            // Paired with the EndLoading call in parallelCallback.
            LocalSystem<NowLoading>.Instance.StartLoadingS();

            var uiMgr = Zenlavan.SingletonGO<Zenlavan.UIManager>.GetInstance(true);

			var rootContent = uiMgr.GetRootContent( "UIRootMain" );

            // Two serial branches run under one parallelizer, with parallelCallback passed as its
            // callback. The second branch waits for the tutorial, then loads the canvas under the
            // parent of UIRootMain, then the row prefab, in that order.
            Zenlavan.CoroutineExtensions.AsStart(
                Zenlavan.CoroutineManager.BeginParallelizer(parallelCallback, true)
                    .Add(
                        Zenlavan.CoroutineManager.BeginSerializer()
                            .Add(() => null)
                    )

                    .Add(
                        Zenlavan.CoroutineManager.BeginSerializer()
                            .Add(Zenlavan.CoroutineManager.Coroutine(() => m_HomeScene.ViewTutorial(TutorialDefine.Kind.HOME_COS_CHANGE)))
                            .Add(
                                Zenlavan.ResourceLoader.LoadPrefab("UI/Menu/Character.assetbundle", "UI_Canvas_Avatar", rootContent.parent, true),
                                (obj) =>
                                {
                                    this.m_UIMenuAvatarGo = obj as UnityEngine.GameObject;
                                    // The next step calls AddComponent on this object, so a failed
                                    // load returns a Break result instead of null.
                                    if (null == this.m_UIMenuAvatarGo)
                                    {
                                        return new Zenlavan.CoroutineManager.Break(null);
                                    }

                                    return null;
                                }
                            )
                            .Add(
                                Zenlavan.ResourceLoader.LoadPrefab("UI/Menu/Character.assetbundle", "UI_Parts_AvatarItem", null, false),
                                (obj) => {
                                    // The menu is added once its row prefab is here: its Start lists the costumes.
                                    m_AvatarMenu = this.m_UIMenuAvatarGo.AddComponent<AvatarMenu>();
                                    m_AvatarMenu.SetHomeScene(this.m_HomeScene);
                                    // If the loaded object is not an asset-bundle asset, the menu
                                    // is given no row prefab.
                                    var assetObj = obj as Zenlavan.AssetBundleAssetObject;
                                    if (assetObj != null)
                                    {
                                        m_AvatarMenu.SetListItemPref(assetObj.Asset as UnityEngine.GameObject);
                                    }
                                    return null;
                                }
                            )
                    )
                , "Avatar Load"
            );
        }

        /// <summary>
        /// Ends the loading screen started in StartScene and gives input back to Home.
        /// CreateListView does nothing.
        /// </summary>
        object parallelCallback()
		{
            if (null != this.m_HomeScene)
			{
				this.m_HomeScene.SetInteractable(true);
			}
			LocalSystem<NowLoading>.Instance.EndLoading();

            CreateListView();

            return null;
		}

		protected override void UpdateScene()
		{
		}


		/// <summary>
		/// Only destroys the loaded UI. Costume changes are sent by UpdateCostumeData on menu
		/// change or the title button, not here.
		/// </summary>
		protected override void DestroyScene()
		{
			if (null != this.m_UIMenuAvatarGo)
			{
				UnityEngine.Object.Destroy(this.m_UIMenuAvatarGo);
			}
			if (null != this.m_UIAvatarStatusGo)
			{
				UnityEngine.Object.Destroy(this.m_UIAvatarStatusGo);
			}
		}

        /// <summary>
        /// Choosing this scene's own menu entry does nothing. Otherwise the character's rotation is
        /// reset and pending changes are sent. Exit runs only from UpdateCostumeData's end
        /// callback, so the scene stays until the server calls finish.
        /// </summary>
        object OnChangeMenu(UnityEngine.GameObject target, object[] cbParams)
		{
            if (Home.CheckMyScene(GetType(), cbParams))
            {
                return null;
            }

            CharacterCreate chrCreate = m_AvatarMenu.GetChrCreate();
            if (chrCreate != null)
            {
                chrCreate.gameObject.transform.localRotation = UnityEngine.Quaternion.identity;
            }

            StartCoroutine(UpdateCostumeData(
                        () =>
                        {
                            Exit(cbParams);
                        }));
			return null;
		}

        /// <summary>
        /// Sends lock changes first, then equipment changes, skipping each block when its diff
        /// check finds no change; each block wraps its network work in its own loading screen.
        /// Nested coroutines are stepped by hand with MoveNext and their Current forwarded, so this
        /// coroutine waits for them. end runs last whether or not anything was sent.
        /// </summary>
        System.Collections.IEnumerator UpdateCostumeData(System.Action end)
        {
            if (CheckLockDiff())
            {
                //解放
                var lockIds = new System.Text.StringBuilder();
                int cnt = 0;
                // Joins with '*' the keys whose lock value is 3, in dictionary enumeration order;
                // e.g. {5:3, 8:1, 12:3} gives "5*12". If no value is 3 the string stays empty and
                // no request is sent.
                foreach (var pair in m_AvatarMenu.CostumeLockDic)
                {
                    if (pair.Value == 3)
                    {
                        if (cnt != 0)
                        {
                            lockIds.Append("*");
                        }
                        lockIds.Append(pair.Key.ToString());
                        cnt++;
                    }
                }
                if (lockIds.Length > 0)
                {
                    LocalSystem<NowLoading>.Instance.StartLoadingS();
                    var coroutine = LockCostume(lockIds.ToString());
                    while (coroutine.MoveNext())
                    {
                        yield return coroutine.Current;
                    }
                    LocalSystem<NowLoading>.Instance.EndLoading();
                }
            }
            if (CheckEquipDiff())
            {
                //装着
                var costumeIds = new System.Text.StringBuilder();
                int cnt = 0;
                // Joins every equipped costume id, not only the changed ones; values 101 and 205
                // give "101*205".
                foreach (var costumeId in m_AvatarMenu.EquipCostumeDic.Values)
                {
                    if (cnt != 0)
                    {
                        costumeIds.Append("*");
                    }
                    costumeIds.Append(costumeId.ToString());
                    cnt++;
                }
                if (costumeIds.Length > 0)
                {
                    LocalSystem<NowLoading>.Instance.StartLoadingS();
                    var coroutine = SetCostume(costumeIds.ToString());
                    while (coroutine.MoveNext())
                    {
                        yield return coroutine.Current;
                    }

                    var chr = m_AvatarMenu.GetChrCreate();

                    //コスチュームのsetだけはLayerDefaultで行われる(カメラが写してるものだから)
                    //他レイヤーのchrはcamera描画されるが、他モデルが映ってる所は描画されず、一部ポリゴンが表示されてしまうので、それを防止する


                    ChrTemplateData temp;

                    // Reloads the template from user data, which SetCostume has just refreshed,
                    // and applies it to the menu's character.
                    ChrTemplateData.LoadToUserData(out temp);

                    //ここで一旦ChrはDefaultレイヤーである
                    chr.GetModelCtrl.ChangeLayerDefault();
                    chr.SetChrFromChrTemplate(temp, true);

                    // Waits frame by frame until the model reports the change finished, and only
                    // then restores the layer and closes the loading screen.
                    while (chr.GetModelCtrl.IsChangeEnd == false)
                    {
                        yield return null;
                    }

                    //Characterレイヤーに戻す
                    chr.GetModelCtrl.ChangeLayerCharacter();

                    LocalSystem<NowLoading>.Instance.EndLoading();

                }
            }
            if (end != null)
            {
                end();
            }

        }


        /// <summary>
        /// Returns true when the selection differs from the base by count, by a key missing from
        /// the base, or by a different id under the same key. E.g. base {0:101, 1:205} against
        /// selection {0:101, 1:300} differs at key 1 and returns true; identical dictionaries
        /// return false.
        /// </summary>
        private bool CheckEquipDiff()
        {

            //選択コスチュームの数と装着中コスチュームの数が異なる場合は確実に変わりあり
            if (m_AvatarMenu.EquipCostumeDic.Count != m_AvatarMenu.BaseEquipCostumeDic.Count)
                return true;
            foreach (var data in m_AvatarMenu.EquipCostumeDic)
            {
                if (m_AvatarMenu.BaseEquipCostumeDic.ContainsKey(data.Key) == false)
                    return true;
                if (m_AvatarMenu.BaseEquipCostumeDic[data.Key] != data.Value)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Visits only the keys of CostumeLockDic and compares each with the base entry under the
        /// same key, so keys found only in the base are never compared.
        /// </summary>
        private bool CheckLockDiff()
        {
            foreach (var data in m_AvatarMenu.CostumeLockDic)
            {
                if (m_AvatarMenu.BaseCostumeLockDic[data.Key] != (int)data.Value)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Hands CharacterMain's type back as the result of Home's back handler.
        /// </summary>
        object OnBackMenu(UnityEngine.GameObject target, object[] cbParams)
		{
			return typeof(CharacterMain);
		}
		
		object OnCancelMenu(UnityEngine.GameObject target, object[] cbParams)
		{
			return null;
		}
		
        void CreateListView()
        {
            // nothing
        }


        /// <summary>
        /// Sends the joined ids to API_SetCostume and waits for the call. It then runs the
        /// user-data serializers for 64, 32 and 1, the same flags the success callback marks as
        /// needing update.
        /// </summary>
        public System.Collections.IEnumerator SetCostume(string costumeIds)
        {
            var api = new App.WebAPI.API_SetCostume(costumeIds, 1,
                    (result_info, result_code, result) =>
                    {

                        ApiSetCostumeCBComplete(result_info, result_code, result);

                    },
                    (result_info, result_code) =>
                    {
                        return ApiSetCostumeCBError(result_info, result_code);
                    }
                    );

            var coroutine = api.CallCoroutine(false);

            while (coroutine.MoveNext())
            {
                yield return coroutine.Current;
            }

            var serializer = UserDataManager.Instance.GetDataSerializer(64u, false).GetEnumerator();
            while (serializer.MoveNext())
            {
                yield return serializer.Current;
            }
            serializer = UserDataManager.Instance.GetDataSerializer(32u, false).GetEnumerator();
            while (serializer.MoveNext())
            {
                yield return serializer.Current;
            }
            serializer = UserDataManager.Instance.GetDataSerializer(1u, false).GetEnumerator();
            while (serializer.MoveNext())
            {
                yield return serializer.Current;
            }
        }

        void ApiSetCostumeCBComplete(string result_info, int result_code, App.WebAPI.API_SetCostume.ResultList result)
        {
            UserDataManager.Instance.SetNeedUpdateF(64u);
            UserDataManager.Instance.SetNeedUpdateF(32u);
            UserDataManager.Instance.SetNeedUpdateF(1u);
        }

        /// <summary>
        /// Only result code 200003 gets a dialog, using text id SetCostumeError_00. Every other
        /// code returns null to the API caller.
        /// </summary>
        Zenlavan.EnhancedEnumerator ApiSetCostumeCBError(string result_info, int result_code)
        {
            switch (result_code)
            {
                // タイムアウト
                case 200003:
                    return CmnDialogUtil.CreateMsgWithTextIdCoroutine(1800, "SetCostumeError_00", 
                        (dlg, cbType, cbprm) =>
                        {
                            return null;
                        });
            }
            return null;
        }
        /// <summary>
        /// Follows the same pattern as SetCostume, but refreshes only serializer 64, matching
        /// ApiLockCostumeCBComplete.
        /// </summary>
        public System.Collections.IEnumerator LockCostume(string costumeIds)
        {
            var api = new App.WebAPI.API_LockCostume(costumeIds, 1,
                    (result_info, result_code, result) =>
                    {
                        ApiLockCostumeCBComplete(result_info, result_code, result);
                    },
                    (result_info, result_code) =>
                    {
                        return ApiLockCostumeCBError(result_info, result_code);
                    }
                    );

            var coroutine = api.CallCoroutine(false);

            while (coroutine.MoveNext())
            {
                yield return coroutine.Current;
            }

            var serializer = UserDataManager.Instance.GetDataSerializer(64u, false).GetEnumerator();
            while (serializer.MoveNext())
            {
                yield return serializer.Current;
            }
        }

        void ApiLockCostumeCBComplete(string result_info, int result_code, App.WebAPI.API_LockCostume.ResultList result)
        {
            UserDataManager.Instance.SetNeedUpdateF(64u);
        }

        Zenlavan.EnhancedEnumerator ApiLockCostumeCBError(string result_info, int result_code)
        {
            switch (result_code)
            {
                // タイムアウト
                case 200003:
                    return CmnDialogUtil.CreateMsgWithTextIdCoroutine(1800, "SetCostumeError_01",
                        (dlg, cbType, cbprm) =>
                        {
                            return null;
                        });
            }
            return null;
        }




        #region イベント

        /// <summary>
        /// Sends pending costume changes first and calls AppInterface.Reboot only after they
        /// finish.
        /// </summary>
        object OnTitleBtn(UnityEngine.GameObject target, object[] cbParams)
        {
            StartCoroutine(UpdateCostumeData(() =>
            {
                AppInterface.Reboot();
            }));
            return null;
        }

        #endregion
    }
}
