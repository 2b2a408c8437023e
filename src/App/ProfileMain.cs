/*
 * Shows the player's own profile popup over Home. StartScene disables Home interaction, then
 * serially fetches the profile for the current player's gameuserId from the server and loads the
 * profile canvas. It attaches UserProfilePop with callbacks for interaction and closing.
 * parallelCallback hides loading and opens the popup with the fetched data. Closing the popup
 * exits the scene.
 */
using UnityEngine;
using UnityEngine.UI;

using Zenlavan;

using SLua;
using App.WebAPI;
using static App.NetworkDefine;

namespace App
{
	namespace Scene
	{
		[SLua.DoNotToLua]
		public class ProfileMain : SceneBase
		{
			private Home				m_HomeScene				 	= null;
			private UIPartsRoot 		m_UIPartsRoot 				= null;
			private GameObject			m_UserProfileGo 			= null;

			private UserProfilePop		m_UserProfilePop			= null;
			private UserProfileData		m_ProfileData				= null;

			public ProfileMain()
			{}

			protected override void StartScene()
			{
				// Instance.
				m_HomeScene = _parentScene as Home;

				if(null != m_HomeScene)
				{
					m_HomeScene.SetMenuChangeButtonHandler(OnChangeMenu, this);
					m_HomeScene.SetBackBtnHandler(OnBackMenu, OnCancelMenu, this);

					m_HomeScene.SetInteractable(false);
				}
				
				LocalSystem<Scene.NowLoading>.Instance.StartLoadingS();
				// Resource Get Start.
				UIManager uim 						= SingletonGO<UIManager>.GetInstance();
				Transform root						= uim.GetRootContent("UIRootMain");


				// Read before the chain starts; its gameuserId selects whose profile is fetched.
				UDPlayerData playerData = SingletonGO<UserDataManager>.Instance.GetData<UDPlayerData>();

				// Resource Get.
				CoroutineManager.BeginParallelizer(parallelCallback, true)
					.Add(
						CoroutineManager.BeginSerializer()
						// -

						.Add(SingletonGO<UserProfileManager>.Instance.GetDataFromServer(playerData.PlayerData.gameuserId, true),
						     
									(obj) => {
											// Becomes null when the result is not a
											// UserProfileData, and is still passed to MenuIN.
											m_ProfileData = obj as UserProfileData;
											return null;
									}
						)

						.Add(ResourceLoader.LoadPrefab("UI/Menu/Common.assetbundle", "UI_Canvas_Common_FollowerProfile", root.parent, true),
							(obj) =>{
								
								// Menu Object
								m_UserProfileGo = obj as GameObject;
								if( null == m_UserProfileGo )
								{
									return new CoroutineManager.Break();
								}

								m_UserProfilePop = m_UserProfileGo.AddComponent<UserProfilePop>();
								m_UserProfilePop.SetMainInteractable( SetInteractable);
								m_UserProfilePop.SetEndCallBack( OnUserProfilePopClose);
								
								return null;})
					)
					.AsStart("CodeIssue Load");
			}


			private object parallelCallback()
			{
				LocalSystem<Scene.NowLoading>.Instance.EndLoading();
				
				// Expects the canvas step to have created m_UserProfilePop.
				OpenUserProfilePop(m_ProfileData);
				return null;
			}

			protected override void UpdateScene()
			{
				
			}


			protected override void DestroyScene()
			{
				if(null != m_UserProfileGo)
				{
					GameObject.Destroy(m_UserProfileGo);
				}
			}

			#region Event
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
				// null は、破壊無し.
				return null;
			}
			
			/// <summary>
			/// Ignored while loading is shown. While the popup is in, returns true and closes it
			/// only if it is interactable. Otherwise returns null.
			/// </summary>
			private object OnCancelMenu(GameObject target, object[] cbParams)
			{
				if(LocalSystem<Scene.NowLoading>.Instance.IsActive())
				{
					return null;
				}
				
				if(null != m_UserProfilePop && true == m_UserProfilePop.IsMenuIn())
				{
					// 動作中は無視.
					if(true == m_UserProfilePop.IsInteractable)
					{
						m_UserProfilePop.MenuOut();
					}
					return true;
				}
				
				return null;
			}
			#endregion

			//--------------------------------
			public void OpenUserProfilePop(UserProfileData profile)
			{
				m_UserProfilePop.MenuIN(profile);
			}

			/// <summary>
			/// isChange is not used; any close exits the scene.
			/// </summary>
			private void OnUserProfilePopClose(bool isChange)
			{
				Exit(null);
			}


			/// <summary>
			/// Handed to the popup so it can toggle Home interaction.
			/// </summary>
			public void SetInteractable(bool b)
			{
				m_HomeScene.SetInteractable(b);
			}
		}
	}
}
