/*
 * Opens the goods menu under Home. It loads the property canvas from the Other bundle, adds a
 * GoodsMenu component to it and gives it the item prefab. When the load finishes, parallelCallback
 * makes Home interactive, ends the loading screen and, if the menu exists, builds the list, sets
 * up the user section and plays MenuIN. The back and cancel handlers return null.
 */
namespace App.Scene {
	using Zenlavan;

	[SLua.DoNotToLua]
	public class GoodsMain : Zenlavan.SceneBase {

		private Home						m_HomeScene;

		private UnityEngine.GameObject		m_UIMenuPropertyGo;

		private GoodsMenu					m_GoodsMenu;

		//-------------------------------------------------
		protected override void StartScene() {

			// Unlike CombineMain and ExchangeMain, this scene moves neither the camera nor the
			// main character.
			m_HomeScene = this._parentScene as Home;
			if( null != m_HomeScene ){
				m_HomeScene.SetMenuChangeButtonHandler( this.OnChangeMenu, this );
				m_HomeScene.SetBackBtnHandler( this.OnBackMenu, this.OnCancelMenu, this );
			}

			// Paired with EndLoading in parallelCallback.
			LocalSystem<Scene.NowLoading>.Instance.StartLoadingS();

			Zenlavan.UIManager uiMgr = Zenlavan.SingletonGO<Zenlavan.UIManager>.GetInstance();
			UnityEngine.Transform uiRoot = uiMgr.GetRootContent( "UIRootMain" );
			(Zenlavan.CoroutineManager.BeginParallelizer( this.parallelCallback, true )
				.Add(
					Zenlavan.CoroutineManager.BeginSerializer()
						.Add(Zenlavan.ResourceLoader.LoadPrefab( "UI/Menu/Other.assetbundle", "UI_Canvas_Property", uiRoot.parent, true ),
							obj => {
										// メニュー本体.
										this.m_UIMenuPropertyGo = obj as UnityEngine.GameObject;
										// Stops the load when the prefab did not yield a
										// GameObject, which leaves m_GoodsMenu null.
										if( null == this.m_UIMenuPropertyGo ){
											return new Zenlavan.CoroutineManager.Break();
										}
										// The item prefab callback that follows dereferences
										// m_GoodsMenu and relies on this step.
										this.m_GoodsMenu = this.m_UIMenuPropertyGo.AddComponent<GoodsMenu>();
										this.m_GoodsMenu.SetHomeScene( this.m_HomeScene );

										return null;
									}
						)
						.Add(	Zenlavan.ResourceLoader.LoadPrefab("UI/Menu/Other.assetbundle", "UI_Parts_PropertyItem", null, false),
									obj => {
												// A null parent with false returns the prefab asset
												// inside an AssetBundleAssetObject. Any other result
												// is skipped.
												Zenlavan.AssetBundleAssetObject abAssetObj = obj as Zenlavan.AssetBundleAssetObject;
												if( null != abAssetObj ){
													this.m_GoodsMenu.SetListItemPref(abAssetObj.Asset as UnityEngine.GameObject);
												}
												return null;
											}
						)

				)
			).AsStart("Goods Load");

		}

		//-------------------------------------------------
		// 並列実行.
		private System.Object parallelCallback() {
			// 操作可能にする.
			if( null != m_HomeScene ){
				// Runs once loading finishes and re-enables Home's controls.
				m_HomeScene.SetInteractable( true );
			}

			LocalSystem<Scene.NowLoading>.Instance.EndLoading();
			// A failed canvas load leaves m_GoodsMenu null, so no list is built then.
			if( null != this.m_GoodsMenu ){
				this.CreateListView();
			}
			return null;
		}


		//-------------------------------------------------
		protected override void UpdateScene() {

		}

		//-------------------------------------------------
		protected override void DestroyScene() {

			// The item prefab was never instantiated, so only the canvas is destroyed.
			if( null != this.m_UIMenuPropertyGo ){
				UnityEngine.GameObject.Destroy(this.m_UIMenuPropertyGo);
			}

		}


		// コールバック系
		//=========================================================
		//-------------------------------------------------
		// メニュー変更
		private System.Object OnChangeMenu( UnityEngine.GameObject target, params object []cbParams ){

			// When CheckMyScene reports true, nothing happens. Otherwise the scene exits with
			// cbParams.
			if( Scene.Home.CheckMyScene( this.GetType(), cbParams ) ){
				return null;
			}

			this.Exit(cbParams);
			return null;
		}

		// 「＜」を押した時.
		private System.Object OnBackMenu( UnityEngine.GameObject target, params object []cbParams ){

			// Returns null rather than a scene type.
			return null;
		}

		// 「×」を押した時.
		private System.Object OnCancelMenu( UnityEngine.GameObject target, params object []cbParams ){
			return null;
		}

		//-------------------------------------------------
		// メニュー情報のセットアップ&表示.
		private void CreateListView(){
			// Assumes m_GoodsMenu is set, because its only caller checks it. The list is built
			// before SetupUser, and MenuIN runs last.
			this.m_GoodsMenu.CreateListView();
			this.m_GoodsMenu.SetupUser();
			this.m_GoodsMenu.MenuIN();
		}
	}
}
