/*
 * Shows the option popup over Home. StartScene loads the option canvas and attaches UIPartsRoot.
 * It fires the "IN" animator trigger, wires the close buttons and hooks graphic-level changes to
 * Home's shadow distance. parallelCallback then makes sure a config cache exists. Closing runs
 * CloseCoroutine, which plays "Out", saves the config behind the loading screen, waits for the
 * save and exits. Back and cancel return null, and a menu change exits without saving.
 */
using UnityEngine;
using UnityEngine.UI;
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
		public class OptionMain : SceneBase
		{
			private Home			m_HomeScene			 = null;
			private GameObject	m_UIMenuOptionGo 	 = null;

			private UIPartsRoot 	m_UIPartsRoot 		 = null;
			private Animator		m_Animator 			 = null;

			public OptionMain()
			{}

			protected override void StartScene()
			{
				// Instance.
				m_HomeScene = _parentScene as Home;

				if(null != m_HomeScene)
				{
					m_HomeScene.SetMenuChangeButtonHandler(OnChangeMenu, this);
					m_HomeScene.SetBackBtnHandler(OnBackMenu, OnCancelMenu, this);
				}
				
				LocalSystem<Scene.NowLoading>.Instance.StartLoadingS();
				// Resource Get Start.
				UIManager uim 						= SingletonGO<UIManager>.GetInstance();
				Transform root						= uim.GetRootContent("UIRootMain");


				// Resource Get.
				CoroutineManager.BeginParallelizer(parallelCallback, true)
					.Add(
						CoroutineManager.BeginSerializer()
						// -
						.Add(ResourceLoader.LoadPrefab("UI/Menu/Home.assetbundle", "UI_Canvas_Option", root.parent, true),
							(obj) =>
							{
								
								// Menu Object
								m_UIMenuOptionGo = obj as GameObject;
								if( null == m_UIMenuOptionGo )
								{
									return new CoroutineManager.Break();
								}

								m_UIPartsRoot = m_UIMenuOptionGo.AddComponent<UIPartsRoot>();

								// UIPattern Pattern層から、Animatorを引いてくる.
								Animator anim = m_UIPartsRoot.GetComponentInChildren<Animator>(true);
								if( null != anim )
								{
									m_Animator = anim;
									m_Animator.SetTrigger("IN");
								}
								
								// 　「閉じる」ボタンのイベント登録
								GameObject closeButtonRoot = m_UIPartsRoot.FindChildGameObject("UI_Layout_POP_Option/Window/Button_N");
								if( null != closeButtonRoot)
								{
									// Every Button under the close node, inactive ones included,
									// gets OnClose.
									Button[] buttons = closeButtonRoot.GetComponentsInChildren<Button>(true);
									
									UIUtil.AddEventHandler(buttons, OnClose);
								}

								if(null != m_HomeScene)
								{
									OptionSetting setui = m_UIPartsRoot.FindComponent<OptionSetting>("UI_Layout_POP_Option/Window/SettingRoot");
									if(null != setui)
									{
										// Set only when the parent is Home, since the callback
										// calls m_HomeScene.
										setui.SetCBGraphicLevelChange(()=>
										                              {
											m_HomeScene.ChangeHomeShadowDistance();
										}
										);
									}
								}
			
								return null;})
					)
					.AsStart("Option Load");
			}


			private object parallelCallback()
			{
				if(null != m_HomeScene)
				{
					m_HomeScene.SetInteractable(true);
				}

				// Config.
				ConfigSave cfg =SingletonGO<ConfigManager>.Instance.Cache;

				// A missing cache is replaced with the result of ResetCache.
				if(cfg == null)
				{
					AppDebug.Debug.Log("Config Not Found?, so create data...");
					cfg = SingletonGO<ConfigManager>.Instance.ResetCache();
				}

				LocalSystem<Scene.NowLoading>.Instance.EndLoading();
				return null;
			}

			protected override void UpdateScene()
			{
				
			}

			protected override void DestroyScene()
			{
				if(null != m_UIMenuOptionGo)
				{
					GameObject.Destroy(m_UIMenuOptionGo);
				}
			}

			private void ApplyNowData()
			{
				ConfigSave cfg =SingletonGO<ConfigManager>.Instance.Cache;
			}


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
				return null;
			}
			
			private object OnCancelMenu(GameObject target, object[] cbParams)
			{
				return null;
			}

			private object OnClose(GameObject target, object[] cbParams)
			{
				// Closing through this button always saves, passing true.
				StartCoroutine(
					CloseCoroutine(true));
				SoundPlayer.OK();
				return null;
			}

			private IEnumerator CloseCoroutine(bool isSave = false)
			{
				m_Animator.SetTrigger("Out");

				// 保存.
				if(isSave)
				{
					AppDebug.Debug.Log("Save Option Data");


					LocalSystem<Scene.NowLoading>.Instance.StartLoadingS();
					
					ApplyNowData();
										
					SingletonGO<ConfigManager>.Instance.Save();

					// Polls IsMoveSave each frame, so the loading screen stays until saving
					// finishes.
					while(SingletonGO<ConfigManager>.Instance.IsMoveSave)
					{
						yield return null;
					}
										
					LocalSystem<Scene.NowLoading>.Instance.EndLoading();
				}


				// The loop runs once: if layer 0 is in POP_Out it yields a single frame, then
				// breaks and exits.
				while(true)
				{
					AnimatorStateInfo info = m_Animator.GetCurrentAnimatorStateInfo(0);
			
					if(info.IsName("POP_Out"))
					{
						yield return null;
					}
					break;
				}
				
				Exit(null);
				yield break;
			}
		}
	}
}
