/*
 * Runs the avatar costume menu inside the Home scene. StartScene registers menu-change, back and
 * cancel handlers with the parent Home and shows the loading screen. It then loads the avatar
 * canvas and the list-item prefab in sequence, and parallelCallback hides loading and builds the
 * list. On a menu switch, SetCostumeCoroutine compares the menu's equipped costumes with its
 * baseline dictionary. Only when they differ does it send them to the server, refresh user data
 * and rebuild the navigator model before Exit. Every later step uses the NavAvatarMenu created
 * during loading.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using Zenlavan;

using SLua;
using App.WebAPI;









namespace App
{
	namespace Scene
	{
		[SLua.DoNotToLua]
		public class NavAvatarMain : SceneBase
		{
			/// <summary>
			/// Parent scene cast from _parentScene; stays null under any other parent, and then no
			/// Home handlers are registered.
			/// </summary>
			private Home 				m_HomeScene 					 = null;
			private GameObject	m_UIMenuAvatarGo 			 = null;
			private NavAvatarMenu 				m_NavAvatarMenu 				 = null;

			public NavAvatarMain()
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


				// Stays up until parallelCallback, given to the parallelizer below, calls
				// EndLoading.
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
							(obj) =>
							{
								
								// Menu Object
								m_UIMenuAvatarGo = obj as GameObject;
								// A failed canvas load leaves m_NavAvatarMenu null and returns a
								// Break marker instead of null.
								if( null == m_UIMenuAvatarGo )
								{
									return new CoroutineManager.Break();
								}
								m_NavAvatarMenu = m_UIMenuAvatarGo.AddComponent<NavAvatarMenu>();
								m_NavAvatarMenu.SetHomeScene(m_HomeScene);

								return null;})
						
						.Add(ResourceLoader.LoadPrefab("UI/Menu/Character.assetbundle", "UI_Parts_AvatarItem", null, false),
						     
								(obj) =>
								{
									// This prefab is loaded with no parent and false, and arrives
									// as an AssetBundleAssetObject wrapper; its Asset becomes the
									// template for list items.
									AssetBundleAssetObject abAsset = obj as AssetBundleAssetObject;

									if( null != abAsset )
									{
										m_NavAvatarMenu.SetListItemPref( abAsset.Asset as GameObject );
									}

									return null;
								}
							)				
					)
					.AsStart("NavAvatar Load");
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
			}

			private object OnChangeMenu(GameObject target, object[] cbParams)
			{
				// Selecting this same menu again does nothing.
				if(Home.CheckMyScene( GetType(), cbParams ))
				{
					// ignore.
					return null;
				}
				

				// Change Menu...
				CharacterNav chr = m_NavAvatarMenu.GetChrNav();
				if(chr != null)
				{
					// Clears any rotation given to the navigator model in this menu before
					// leaving.
					chr.gameObject.transform.localRotation = Quaternion.identity;
				}

				StartCoroutine( SetCostumeCoroutine(cbParams) );

				return null;
			}

			#region SetCoustume
			/// <summary>
			/// Exit runs at the end on every path, whether or not anything was sent. The equipped
			/// IDs are joined with "*" in dictionary value order; for example, values 101 and 205
			/// give "101*205".
			/// </summary>
			private IEnumerator SetCostumeCoroutine(object[] cbParams)
			{
				if(true == CheckDiff() )
				{
					StringBuilder costumeSb = new StringBuilder();

					int cnt = 0;
					foreach(int costumeId in m_NavAvatarMenu.m_EquipCostumeDic.Values)
					{
						if(cnt != 0 ) costumeSb.Append("*");
						costumeSb.Append( costumeId.ToString());
						cnt++;
					}





					// With no equipped costumes the string stays empty, and nothing is sent even
					// when CheckDiff found a difference.
					if(costumeSb.Length > 0)
					{
						LocalSystem<Scene.NowLoading>.Instance.StartLoadingS();

						// costume情報書き換え
						IEnumerator setCoroutine = SetCostume(costumeSb.ToString());
						// Stepping the inner enumerator by hand and yielding Current runs it
						// inside this coroutine, so Exit waits for it.
						while(setCoroutine.MoveNext())
						{
							yield return setCoroutine.Current;
						}
					
						EnhancedEnumerator dataCoroutine = SingletonGO<UserDataManager>.Instance.GetDataSerializer( 256u, false).GetEnumerator();
						while(dataCoroutine.MoveNext())
						{
							yield return dataCoroutine.Current;
						}
					}
				}

				Exit(cbParams);
			}



			/// <summary>
			/// Reports a difference on unequal counts, on a key missing from the baseline, or on a
			/// differing value. Example: base {0:10, 1:20} against equip {0:10, 1:21} returns true
			/// at key 1. Equal counts with every key matching means the dictionaries are identical.
			/// </summary>
			private bool CheckDiff()
			{
				if( m_NavAvatarMenu.m_EquipCostumeDic.Count != m_NavAvatarMenu.m_BaseEquipCostumeDic.Count)
				{
					return true;
				}
				
				Dictionary<int, int>.Enumerator enRefCos =  m_NavAvatarMenu.m_EquipCostumeDic.GetEnumerator();

				while(enRefCos.MoveNext())
				{
					if( false == m_NavAvatarMenu.m_BaseEquipCostumeDic.ContainsKey(enRefCos.Current.Key) )
					{
						return true;
					}
					else
					{
						if(m_NavAvatarMenu.m_BaseEquipCostumeDic[enRefCos.Current.Key] != enRefCos.Current.Value)
						{
							return true;
						}
					}
				}

				return false;
			}
			#endregion

			/// <summary>
			/// Back answers with the CampMain type for the parent Home to act on.
			/// </summary>
			private object OnBackMenu(GameObject target, object[] cbParams)
			{
				return typeof( CampMain );
			}
			
			private object OnCancelMenu(GameObject target, object[] cbParams)
			{
				return null;
			}


			/// <summary>
			/// Null when the canvas load failed.
			/// </summary>
			private void CreateListView()
			{
				if( null == m_NavAvatarMenu )
				{
					return;
				}
				m_NavAvatarMenu.CreateListView();

				m_NavAvatarMenu.SetupTop();
				m_NavAvatarMenu.MenuIN();
			}



			/// <summary>
			/// Sends the "*"-joined IDs through API_SetCostume and runs the user-data serializer.
			/// It then rebuilds the navigator from the template stored in user data. It ends the
			/// loading screen that SetCostumeCoroutine started.
			/// </summary>
			public IEnumerator SetCostume(string costumeIds)
			{
				API_SetCostume api = new API_SetCostume(costumeIds, 2, ApiSetCostumeCBComplete, ApiSetCostumeCBError);

				EnhancedEnumerator apiCoroutine = api.CallCoroutine(false);
				while(apiCoroutine.MoveNext())
				{
					yield return apiCoroutine.Current;
				}

				EnhancedEnumerator dataCoroutine = SingletonGO<UserDataManager>.Instance.GetDataSerializer( 256u, false).GetEnumerator();
				while(dataCoroutine.MoveNext())
				{
					yield return dataCoroutine.Current;
				}

				CharacterNav chr = m_NavAvatarMenu.GetChrNav();
				ChrTemplateData temp;
				ChrTemplateData.LoadToUserDataNav(out temp);

				// モデル作成中は、カメラえらーはいちおう、レイヤーだけ裏返しとく
				chr.GetModelCtrl.ChangeLayerDefault();		
				chr.SetChrFromChrTemplate(temp, true);

				// Polls once per frame until the model controller reports the change finished,
				// then restores the character layer.
				while( false == chr.GetModelCtrl.IsChangeEnd )
				{
					yield return null;
				}	
				chr.GetModelCtrl.ChangeLayerCharacter();
				LocalSystem<Scene.NowLoading>.Instance.EndLoading();
			}

			/// <summary>
			/// On success marks two user-data flags, 512u and 256u, as needing update.
			/// </summary>
			private void ApiSetCostumeCBComplete(string result_info, int result_code, API_SetCostume.ResultList result)
			{
				// response.
				SingletonGO<UserDataManager>.Instance.SetNeedUpdateF(512u);
				SingletonGO<UserDataManager>.Instance.SetNeedUpdateF(256u);
			}

			/// <summary>
			/// Only result code 200003 opens a dialog (text group 1800, key SetCostumeError_00)
			/// whose button callback does nothing; any other code returns null.
			/// </summary>
			private EnhancedEnumerator ApiSetCostumeCBError(string result_info, int result_code)
			{
				switch(result_code)
				{
				case 200003:
					return (CmnDialogUtil.CreateMsgWithTextIdCoroutine(1800, "SetCostumeError_00", (dlg, cbType, cbprm) =>{return null;} ));
				}

				return null;
			}
		}
	}
}
