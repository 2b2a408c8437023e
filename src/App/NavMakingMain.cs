/*
 * Runs the navigator character-creation menu within Home. StartScene registers handlers, shows
 * loading and serially loads four parameter tables (create, parts, color, voice) and then the
 * creation canvas, which gets a NavMakingMenu with this scene as parent. A menu switch exits
 * directly, or asks for confirmation when the menu reports IsBreak and unsaved differences. After
 * a confirm, RemoveChrModel restores the navigator model from user data before Exit. Every exit
 * route, and CloseScene, first clears the three MenuChrCreate camera animator bools.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zenlavan;

using SLua;
using App.WebAPI;





namespace App
{
	namespace Scene
	{
		[SLua.DoNotToLua]
		public class NavMakingMain : SceneBase
		{
			private Home 			m_HomeScene 			 = null;
			private GameObject		m_UIMenuCampGo	  		 = null;
			private NavMakingMenu 				m_NavMakingMenu 		 = null;
			
			public NavMakingMain()
			{}

			protected override void StartScene()
			{
				// Instance.
				m_HomeScene = _parentScene as Home;

				if(null != m_HomeScene)
				{
					m_HomeScene.SetMenuChangeButtonHandler(OnChangeMenu, this);
					m_HomeScene.SetBackBtnHandler(OnBackMenu, OnCancelMenu, this);

					m_HomeScene.SetCameraTargetNav();				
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
						// - param.
						.Add(Scene.NowLoading.AddProgressTotal(1))
						.Add(SingletonGO<LocalParamManager>.Instance.LoadData<ChrCreateParam>())
						.Add(Scene.NowLoading.EndProgressDelay(1))
						
						// - parts.
						.Add(Scene.NowLoading.AddProgressTotal(1))
						.Add(SingletonGO<LocalParamManager>.Instance.LoadData<ChrCreatePartsParam>())
						.Add(Scene.NowLoading.EndProgressDelay(1))
						
						// - color.
						.Add(Scene.NowLoading.AddProgressTotal(1))
						.Add(SingletonGO<LocalParamManager>.Instance.LoadData<ChrCreateColorParam>())
						.Add(Scene.NowLoading.EndProgressDelay(1))
						
						// - Voice Param.
						.Add(Scene.NowLoading.AddProgressTotal(1))
						.Add(SingletonGO<LocalParamManager>.Instance.LoadData<VoiceParam>())
						.Add(Scene.NowLoading.EndProgressDelay(1))

						// -
						.Add(ResourceLoader.LoadPrefab("UI/Menu/Character.assetbundle", "UI_Canvas_Character_Create", root.parent, true),
							(obj) =>{
								
								// Menu Object
								m_UIMenuCampGo = obj as GameObject;
								// A failed canvas load exits the scene and also returns the Break
								// marker.
								if( null == m_UIMenuCampGo )
								{
									Exit(null);
									return new CoroutineManager.Break();
								}

								m_NavMakingMenu 	 = m_UIMenuCampGo.AddComponent<NavMakingMenu>();
				
								m_NavMakingMenu.SetParentScene(this);

								return null;})						
					)
					.AsStart("NavMaking Load");
			}


			/// <summary>
			/// Only restores Home interactivity and hides loading; nothing else is built here.
			/// </summary>
			private object parallelCallback()
			{
				if(null != m_HomeScene)
				{
					m_HomeScene.SetInteractable(true);
				}
				
				LocalSystem<Scene.NowLoading>.Instance.EndLoading();
				return null;
			}

			protected override void UpdateScene()
			{
				
			}

			protected override void DestroyScene()
			{
				if(null != m_UIMenuCampGo)
				{
					GameObject.Destroy(m_UIMenuCampGo);
				}
			}

			private object OnChangeMenu(GameObject target, object[] cbParams)
			{
				if(Home.CheckMyScene( GetType(), cbParams ))
				{
					// ignore.
					return null;
				}
				
				
							
				// Change Menu...
				CharacterNav chr = m_NavMakingMenu.GetChrNav();
				if(chr != null)
				{
					chr.gameObject.transform.localRotation = Quaternion.identity;
				}

				// まだ戻れるなら
				if( m_NavMakingMenu.IsBreak() == true 
					&& m_NavMakingMenu.CheckDiff() == true)
				{
					CmnDialogUtil.CreateTwoButtonWithTextId(
					    2200, "ConfirmChangeDontSave", 0, "No", 0, "Yes",
						(dlg, cbType, cbprm) =>
						{ 
							// A first callback param of 1 takes the confirm path: OK sound, camera
							// reset, model restore, then Exit. Anything else, including null
							// params, plays the cancel sound and stays in the menu.
							if(cbprm != null && (int)cbprm[0] == 1 )
							{
								SoundPlayer.OK();

								// カメラアニメ状態戻しておく
								RemoveHomeCameraAnimBool();

								// モデル戻って終了
								StartCoroutine(
									this.RemoveChrModel(
										()=>
										{
											// 終了
											Exit(cbParams);										
										}
									)														
								);
							}
							else
							{
								SoundPlayer.CANCEL();
								return null;
							}
							return null;
						}
					);
				}
				else
				{
					// カメラアニメ状態戻しておく
					RemoveHomeCameraAnimBool();

					// 終了
					Exit(cbParams);
				}
		
				return null;
			}

			private object OnBackMenu(GameObject target, object[] cbParams)
			{
				return typeof( CampMain );
			}
			
			private object OnCancelMenu(GameObject target, object[] cbParams)
			{
				return null;
			}

			/// <summary>
			/// Leaves through Home.ChangeMenu to "Camp" rather than Exit; m_HomeScene must be set.
			/// </summary>
			public void CloseScene()
			{
				RemoveHomeCameraAnimBool();

				m_HomeScene.ChangeMenu("Camp", null, this.gameObject);
			}


			/// <summary>
			/// Rebuilds the navigator from the template stored in user data and waits each frame
			/// for the model change. It then resets the home camera position and calls cbEnd. With
			/// no navigator it calls cbEnd at once, without showing loading.
			/// </summary>
			private IEnumerator RemoveChrModel(System.Action cbEnd)
			{
				CharacterNav chr = m_NavMakingMenu.GetChrNav();
				
				if(chr == null)
				{
					if(cbEnd != null) cbEnd();
					yield break;
				}

				LocalSystem<Scene.NowLoading>.Instance.StartLoadingS();
				ChrTemplateData temp;
				ChrTemplateData.LoadToUserDataNav(out temp);

				// モデル作成中は、カメラえらーはいちおう、レイヤーだけ裏返しとく
				chr.GetModelCtrl.ChangeLayerDefault();		
				chr.SetChrFromChrTemplate(temp, true);

				while( false == chr.GetModelCtrl.IsChangeEnd )
				{
					yield return null;
				}
				
				LocalSystem<HomeCamera>.Instance.ResetCamPosition();
				
				chr.GetModelCtrl.ChangeLayerCharacter();
				LocalSystem<Scene.NowLoading>.Instance.EndLoading();
				
				if(cbEnd != null) cbEnd();
			}


			/// <summary>
			/// Clears the three creation-menu camera animator bools.
			/// </summary>
			private void RemoveHomeCameraAnimBool()
			{
				HomeCamera hcam = LocalSystem<HomeCamera>.Instance;

				hcam.SetAnmBool("MenuChrCreate00", false);
				hcam.SetAnmBool("MenuChrCreate01", false);
				hcam.SetAnmBool("MenuChrCreate02", false);
			}
		}
	}
}
