/*
 * Opens the exchange menu under Home. It loads the avatar canvas, the item prefab, the result
 * popup and the ticket parts from the Character bundle into an ExchangeMenu component. When
 * loading finishes, parallelCallback makes Home interactive, ends the loading screen and builds
 * the list. It skips the list if the menu was never created. The back button returns CharacterMain
 * to Home.
 */
namespace App.Scene {
	using Zenlavan;

	public class ExchangeMain : Zenlavan.SceneBase {

		private Home						m_HomeScene;

		/// <summary>
		/// This canvas and the result popup are the only instances DestroyScene removes.
		/// </summary>
		private UnityEngine.GameObject		m_UIMenuAvatarGo;
		private ExchangeMenu				m_ExchangeMenu;
		private UnityEngine.GameObject		m_ResultPopGo;

		//-------------------------------------------------
		protected override void StartScene() {

			m_HomeScene = this._parentScene as Home;
			if( null != m_HomeScene ){

				m_HomeScene.SetMenuChangeButtonHandler( this.OnChangeMenu, this );
				m_HomeScene.SetBackBtnHandler( this.OnBackMenu, this.OnCancelMenu, this );
				// Unlike CombineMain, it leaves the main character state unchanged and shows no
				// tutorial.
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
						.Add(Zenlavan.ResourceLoader.LoadPrefab( "UI/Menu/Character.assetbundle", "UI_Canvas_Avatar", uiRoot.parent, true ),
							obj => {
										// メニュー本体.
										this.m_UIMenuAvatarGo = obj as UnityEngine.GameObject;
										if( null == this.m_UIMenuAvatarGo ){
											return new Zenlavan.CoroutineManager.Break();
										}
										// The later load callbacks dereference m_ExchangeMenu, so
										// they rely on this step having set it.
										this.m_ExchangeMenu = this.m_UIMenuAvatarGo.AddComponent<ExchangeMenu>();
										this.m_ExchangeMenu.SetHomeScene( this.m_HomeScene );

										return null;
									}
						)

						.Add(	Zenlavan.ResourceLoader.LoadPrefab("UI/Menu/Character.assetbundle", "UI_Parts_AvatarItem", null, false),
									obj => {
												Zenlavan.AssetBundleAssetObject abAssetObj = obj as Zenlavan.AssetBundleAssetObject;
												if( null != abAssetObj ){
													// A null parent with false yields an
													// AssetBundleAssetObject holding the prefab itself.
													// Any other result is skipped.
													this.m_ExchangeMenu.SetListItemPref(abAssetObj.Asset as UnityEngine.GameObject);
												}
												return null;
											}
						)
						.Add( Zenlavan.ResourceLoader.LoadPrefab( "UI/Menu/Character.assetbundle", "UI_Canvas_POP_Child_Character", uiRoot.parent, true ),
							obj => {
										this.m_ResultPopGo = obj as UnityEngine.GameObject;
										if( null != this.m_ResultPopGo ){
											// A failed load leaves the result popup unset and
											// nothing to destroy.
											this.m_ExchangeMenu.SetupResultPop(this.m_ResultPopGo);
										}

										return null;
									}
						)

						// チケットポップ
						.Add( Zenlavan.ResourceLoader.LoadPrefab("UI/Menu/Character.assetbundle", "UI_Parts_CharacterTicket", null, false),
									obj => {
												Zenlavan.AssetBundleAssetObject inputCodeObj = obj as Zenlavan.AssetBundleAssetObject;
												if( null != inputCodeObj ){
													// The ticket prefab is handed over uninstantiated,
													// and SetTicketWindow is called right after it, so
													// the window is built from these parts.
													this.m_ExchangeMenu.SetTicketParts(inputCodeObj.Asset as UnityEngine.GameObject);
													this.m_ExchangeMenu.SetTicketWindow();
												}
												return null;
											}
						)
				)
			).AsStart("Exchange Load");

		}

		//-------------------------------------------------
		// 並列実行.
		private System.Object parallelCallback() {
			// 操作可能にする.
			if( null != m_HomeScene ){
				m_HomeScene.SetInteractable( true );
			}

			LocalSystem<Scene.NowLoading>.Instance.EndLoading();
			// CreateListView checks for a missing menu itself.
			this.CreateListView();
			return null;
		}


		//-------------------------------------------------
		protected override void UpdateScene() {

		}

		//-------------------------------------------------
		protected override void DestroyScene() {

			// The ticket and item prefabs were not instantiated, so they are not destroyed here.
			if( null != this.m_UIMenuAvatarGo ){
				UnityEngine.GameObject.Destroy(this.m_UIMenuAvatarGo);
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
			// The guard covers a canvas load that returned a Break and created no menu.
			if( null == this.m_ExchangeMenu ){
				return;
			}
			this.m_ExchangeMenu.CreateListView();
			// Unlike CombineMain, SetupTop takes no callback here, and MenuIN is called right
			// after it.
			this.m_ExchangeMenu.SetupTop();
			this.m_ExchangeMenu.MenuIN();
		}
	}
}
