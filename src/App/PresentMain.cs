/*
 * Runs the present costume menu under Home, putting a PresentMenu component on the avatar canvas.
 * StartScene sets the main character state and the camera target. It then loads four prefabs in
 * order: the canvas, the list-item template, and two popup canvases handed to the menu as pop
 * window and result pop. parallelCallback hides loading and builds the list. DestroyScene removes
 * the canvas and both popups, each loaded as its own object under the UI root's parent.
 */
using UnityEngine;

using Zenlavan;

using SLua;
using App.WebAPI;







namespace App
{
	namespace Scene
	{
		public class PresentMain : SceneBase
		{
			private Home					m_HomeScene				 = null;
			private GameObject				m_UIMenuAvatarGo 	  	 = null;
			private PresentMenu				m_PresentMenu 			 = null;

			private GameObject				m_PopGo	 			 	 = null;
			private GameObject				m_ResultPopGo		 	 = null;

			public PresentMain()
			{}

			protected override void StartScene()
			{
				// Instance.
				m_HomeScene = _parentScene as Home;

				if(null != m_HomeScene)
				{
					m_HomeScene.SetMenuChangeButtonHandler(OnChangeMenu, this);
					m_HomeScene.SetBackBtnHandler(OnBackMenu, OnCancelMenu, this);

					m_HomeScene.SetMainChrState(HomeChrState.MenuCostume);
					m_HomeScene.SetCameraTargetMain();
				}

				LocalSystem<Scene.NowLoading>.Instance.StartLoadingS();
				// Resource Get Start.
				UIManager uim 						= SingletonGO<UIManager>.GetInstance();
				Transform root						= uim.GetRootContent("UIRootMain");


				// Resource Get.
				CoroutineManager.BeginParallelizer(parallelCallback, true)
					.Add(
						CoroutineManager.BeginSerializer()
							.Add(()=>{return null;})
					)
					.Add(
						CoroutineManager.BeginSerializer()
						
						// -
						.Add(ResourceLoader.LoadPrefab("UI/Menu/Character.assetbundle", "UI_Canvas_Avatar", root.parent, true),
							(obj) =>{
								
								// Menu Object
								m_UIMenuAvatarGo = obj as GameObject;
								if( null == m_UIMenuAvatarGo )
								{
									// Later steps call m_PresentMenu, which stays null after a
									// failed canvas load.
									return new CoroutineManager.Break();
								}

								m_PresentMenu = m_UIMenuAvatarGo.AddComponent<PresentMenu>();
								m_PresentMenu.SetHomeScene(m_HomeScene);
								
								return null;})
						
						.Add(ResourceLoader.LoadPrefab("UI/Menu/Character.assetbundle", "UI_Parts_AvatarItem", null, false),
						     
								(obj) =>{
									AssetBundleAssetObject abAsset = obj as AssetBundleAssetObject;

									if( null != abAsset )
									{
										m_PresentMenu.SetListItemPref( abAsset.Asset as GameObject );
									}

									return null;
						})

						.Add(ResourceLoader.LoadPrefab("UI/Menu/Character.assetbundle", "UI_Canvas_POP_Character", root.parent, true),
							(obj) =>{
								
								// Menu Object
								
								m_PopGo = obj as GameObject;
								// A failed popup load just leaves that popup unset on the menu.
								if(m_PopGo != null)
								{
									m_PresentMenu.SetPopWindow(m_PopGo);
								}						
								return null;})
					
						.Add(ResourceLoader.LoadPrefab("UI/Menu/Character.assetbundle", "UI_Canvas_POP_Child_Character", root.parent, true),
								(obj) =>{
										
											
											// Menu Object
											
											m_ResultPopGo = obj as GameObject;
											if(m_ResultPopGo != null)
											{
												m_PresentMenu.SetResultPop(m_ResultPopGo);
											}						
											return null;
									})

					)
					.AsStart("PresentCostume Load");
			}

	

			/// <summary>
			/// Re-enables Home, hides loading, then builds the list.
			/// </summary>
			private object parallelCallback()
			{	
				if(null != m_HomeScene)
				{
					m_HomeScene.SetInteractable(true);
				}

				LocalSystem<Scene.NowLoading>.Instance.EndLoading();
		
				CreateListView();

				return null;
			}

			protected override void UpdateScene()
			{
				
			}


			protected override void DestroyScene()
			{
				if(null != m_UIMenuAvatarGo)
				{
					GameObject.Destroy(m_UIMenuAvatarGo);
				}

				if(null != m_PopGo)
				{
					GameObject.Destroy(m_PopGo);
				}

				if(null != m_ResultPopGo)
				{
					GameObject.Destroy(m_ResultPopGo);
				}
			}

			#region EventListener
			/// <summary>
			/// A menu switch exits with no save or confirmation step.
			/// </summary>
			private object OnChangeMenu(GameObject target, object[] cbParams)
			{
				if(Home.CheckMyScene( GetType(), cbParams ))
				{
					// ignore.
					return null;
				}
				
				Exit(cbParams);
				return null;
			}

			private object OnBackMenu(GameObject target, object[] cbParams)
			{
				// Back answers with the CharacterMain type for Home to act on.
				return typeof( CharacterMain );
			}
			
			private object OnCancelMenu(GameObject target, object[] cbParams)
			{
				return null;
			}
			#endregion


			private void CreateListView()
			{
				// Null when the canvas load failed.
				if( null == m_PresentMenu )
				{
					return;
				}
				m_PresentMenu.CreateListView();

				m_PresentMenu.SetupTop();
				m_PresentMenu.MenuIN();
			}
		}
	}
}
