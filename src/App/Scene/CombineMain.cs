/*
 * Opens the combine menu under Home. It shows the HOME_COS_COMB tutorial, then loads the avatar
 * canvas, the list item prefab and two popups from the Character bundle, handing each to a
 * CombineMenu component. When the parallel load finishes, parallelCallback makes Home interactive,
 * ends loading, sets up the combine window and list, and then plays MenuIN. DestroyScene removes
 * the three instantiated objects.
 */
namespace App.Scene {
	using Zenlavan;

	public class CombineMain : Zenlavan.SceneBase {

		private Home						m_HomeScene;

		private UnityEngine.GameObject		m_UIMenuAvatarGo;
		private CombineMenu					m_CombineMenu;
		private UnityEngine.GameObject		m_PopGo;
		private UnityEngine.GameObject		m_ResultPopGo;

		//-------------------------------------------------
		protected override void StartScene() {

			m_HomeScene = this._parentScene as Home;
			if( null != m_HomeScene ){
				m_HomeScene.SetMenuChangeButtonHandler( this.OnChangeMenu, this );
				m_HomeScene.SetBackBtnHandler( this.OnBackMenu, this.OnCancelMenu, this );
				// Puts the Home main character into the MenuCostume state and points the camera at
				// it before loading.
				m_HomeScene.SetMainChrState( HomeChrState.MenuCostume );
				m_HomeScene.SetCameraTargetMain();
			}

			LocalSystem<Scene.NowLoading>.Instance.StartLoadingS();

			Zenlavan.UIManager uiMgr = Zenlavan.SingletonGO<Zenlavan.UIManager>.GetInstance();
			UnityEngine.Transform uiRoot = uiMgr.GetRootContent( "UIRootMain" );
			(Zenlavan.CoroutineManager.BeginParallelizer( this.parallelCallback, true )
				.Add(
					Zenlavan.CoroutineManager.BeginSerializer()
						.Add(() => {
							// This serializer only returns null, so in practice the parallelizer
							// waits on the second one.
							return null;
						})
				)
				.Add(
					Zenlavan.CoroutineManager.BeginSerializer()
						.Add(Zenlavan.CoroutineManager.Coroutine(() => {
							// The tutorial runs before any prefab loads, so the menu appears only
							// after it ends.
							return this.m_HomeScene.ViewTutorial(TutorialDefine.Kind.HOME_COS_COMB);
						}))

						.Add(Zenlavan.ResourceLoader.LoadPrefab( "UI/Menu/Character.assetbundle", "UI_Canvas_Avatar", uiRoot.parent, true ),
							obj => {
										// メニュー本体.
										this.m_UIMenuAvatarGo = obj as UnityEngine.GameObject;
										if( null == this.m_UIMenuAvatarGo ){
											return new Zenlavan.CoroutineManager.Break();
										}
										// The later load callbacks dereference m_CombineMenu, so
										// they rely on this step having set it.
										this.m_CombineMenu = this.m_UIMenuAvatarGo.AddComponent<CombineMenu>();
										this.m_CombineMenu.SetHomeScene( this.m_HomeScene );

										return null;
									}
						)

						.Add(	Zenlavan.ResourceLoader.LoadPrefab("UI/Menu/Character.assetbundle", "UI_Parts_AvatarItem", null, false),
									obj => {
												// With a null parent and false, the loader returns
												// an AssetBundleAssetObject whose Asset is the item
												// prefab, not an instance. Any other result is
												// skipped.
												Zenlavan.AssetBundleAssetObject abAssetObj = obj as Zenlavan.AssetBundleAssetObject;
												if( null != abAssetObj ){
													this.m_CombineMenu.SetListItemPref(abAssetObj.Asset as UnityEngine.GameObject);
												}
												return null;
											}
						)

						.Add( Zenlavan.ResourceLoader.LoadPrefab( "UI/Menu/Character.assetbundle", "UI_Canvas_POP_Character", uiRoot.parent, true ),
							obj => {
										this.m_PopGo = obj as UnityEngine.GameObject;
										if( null != this.m_PopGo ){
											// A failed popup load leaves the field null and
											// CombineMenu without that popup.
											this.m_CombineMenu.SetPopWindow(this.m_PopGo);
										}

										return null;
									}
						)
						.Add( Zenlavan.ResourceLoader.LoadPrefab( "UI/Menu/Character.assetbundle", "UI_Canvas_POP_Child_Character", uiRoot.parent, true ),
							obj => {
										this.m_ResultPopGo = obj as UnityEngine.GameObject;
										if( null != this.m_ResultPopGo ){
											this.m_CombineMenu.SetResultPop(this.m_ResultPopGo);
										}

										return null;
									}
						)

				)
			).AsStart("Combine Load");
		}

		//-------------------------------------------------
		// 並列実行.
		private System.Object parallelCallback() {
			// 操作可能にする.
			if( null != m_HomeScene ){
				// Runs once the loads finish. It restores the interaction that the Home scene may
				// have disabled.
				m_HomeScene.SetInteractable( true );
			}

			LocalSystem<Scene.NowLoading>.Instance.EndLoading();
			// A failed canvas load leaves m_CombineMenu null, so no menu is set up then.
			if( null == this.m_CombineMenu ){
				return null;
			}
			// The combine window is set before the list is built.
			this.m_CombineMenu.SetCombineWindow();
			this.CreateListView();
			return null;
		}


		//-------------------------------------------------
		protected override void UpdateScene() {

		}

		//-------------------------------------------------
		protected override void DestroyScene() {

			// Only the instantiated canvases are destroyed. The item prefab was never
			// instantiated.
			if( null != this.m_UIMenuAvatarGo ){
				UnityEngine.GameObject.Destroy(this.m_UIMenuAvatarGo);
			}

			if( null != this.m_PopGo ){
				UnityEngine.GameObject.Destroy(this.m_PopGo);
			}

			if( null != this.m_ResultPopGo ){
				UnityEngine.GameObject.Destroy(this.m_ResultPopGo);
			}
		}


		// コールバック系
		//=========================================================
		//-------------------------------------------------
		// メニュー変更
		private System.Object OnChangeMenu( UnityEngine.GameObject target, params object []cbParams ){

			// When CheckMyScene reports true, nothing happens. Otherwise the scene exits with
			// cbParams.
			if( Home.CheckMyScene( this.GetType(), cbParams ) ){
				return null;
			}

			this.Exit(cbParams);
			return null;
		}

		// 「＜」を押した時.
		private System.Object OnBackMenu( UnityEngine.GameObject target, params object []cbParams ){

			// Returns the CharacterMain type to Home's back handler instead of null.
			return typeof(CharacterMain);
		}

		// 「×」を押した時.
		private System.Object OnCancelMenu( UnityEngine.GameObject target, params object []cbParams ){
			return null;
		}

		//-------------------------------------------------
		// メニュー情報のセットアップ&表示.
		private void CreateListView(){
			this.m_CombineMenu.CreateListView();
			// MenuIN is passed as a callback, so the menu plays its IN only when SetupTop calls it
			// back.
			this.m_CombineMenu.SetupTop( () => {
				this.m_CombineMenu.MenuIN();
			} );
		}
	}
}
