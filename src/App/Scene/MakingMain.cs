using System.Collections;
using UnityEngine;
using Zenlavan;

namespace App.Scene
{
	/// <summary>
	/// The player's appearance making (Home menu "Button_Making"): loads the making parameters and the making
	/// canvas, hands it to MakingMenu; leaving with unsaved changes asks first, and the model is put back to the
	/// saved appearance.
	/// </summary>
	[SLua.DoNotToLua]
	public class MakingMain : SceneBase
	{
		private Home m_HomeScene = null;
		private GameObject m_UIMenuGo = null;
		private MakingMenu m_MakingMenu = null;

		protected override void StartScene()
		{
			m_HomeScene = _parentScene as Home;
			if (null != m_HomeScene)
			{
				m_HomeScene.SetMenuChangeButtonHandler(OnChangeMenu, this);
				m_HomeScene.SetBackBtnHandler(OnBackMenu, OnCancelMenu, this);
				m_HomeScene.SetMainChrState(HomeChrState.MenuCharactor);
				m_HomeScene.SetCameraTargetMain();
			}

			LocalSystem<NowLoading>.Instance.StartLoadingS();
			Transform root = SingletonGO<UIManager>.GetInstance().GetRootContent("UIRootMain");

			// The first branch is a single empty step. The loading work runs in the second branch,
			// and parallelCallback is handed to the parallelizer.
			CoroutineManager.BeginParallelizer(parallelCallback, true)
				.Add(CoroutineManager.BeginSerializer()
					.Add(() => { return null; })
				)
				.Add(CoroutineManager.BeginSerializer()
					.Add(NowLoading.AddProgressTotal(1))
					.Add(SingletonGO<LocalParamManager>.Instance.LoadData<ChrCreateParam>())
					.Add(NowLoading.EndProgressDelay(1))
					.Add(NowLoading.AddProgressTotal(1))
					.Add(SingletonGO<LocalParamManager>.Instance.LoadData<ChrCreatePartsParam>())
					.Add(NowLoading.EndProgressDelay(1))
					.Add(NowLoading.AddProgressTotal(1))
					.Add(SingletonGO<LocalParamManager>.Instance.LoadData<ChrCreateColorParam>())
					.Add(NowLoading.EndProgressDelay(1))
					.Add(NowLoading.AddProgressTotal(1))
					.Add(SingletonGO<LocalParamManager>.Instance.LoadData<VoiceParam>())
					.Add(NowLoading.EndProgressDelay(1))
					.Add(SingletonGO<UserDataManager>.Instance.GetDataSerializer((uint)E_UD_UPDATE.FLG_APPEARANCE))
					.Add(ResourceLoader.LoadPrefab("UI/Menu/Character.assetbundle", "UI_Canvas_Character_Create", root.parent, true),
						(obj) =>
						{
							m_UIMenuGo = obj as GameObject;
							if (null == m_UIMenuGo)
							{
								// Nothing can be made without the canvas.
								Exit(null);
								// Break stops the rest of the serializer, so MakingMenu is never
								// created and the scene exits with no parameters.
								return new CoroutineManager.Break();
							}
							m_MakingMenu = m_UIMenuGo.AddComponent<MakingMenu>();
							m_MakingMenu.SetParentScene(this);
							return null;
						})
				)
				.AsStart("Making Load");
		}

		private object parallelCallback()
		{
			if (null != m_HomeScene)
			{
				m_HomeScene.SetInteractable(true);
			}
			LocalSystem<NowLoading>.Instance.EndLoading();
			return null;
		}

		protected override void UpdateScene()
		{
		}

		protected override void DestroyScene()
		{
			if (null != m_UIMenuGo)
			{
				GameObject.Destroy(m_UIMenuGo);
			}
		}

		/// <summary>Leaving: with changes not yet saved, asks whether to drop them; the model goes back to the saved appearance.</summary>
		private object OnChangeMenu(GameObject target, object[] cbParams)
		{
			// Pressing this scene's own menu button does nothing.
			if (Home.CheckMyScene(GetType(), cbParams))
			{
				return null;
			}
			CharacterCreate chr = null != m_MakingMenu ? m_MakingMenu.GetChrCreate() : null;
			if (null != chr)
			{
				// The turn given to the model in the making view is undone on every way out.
				chr.gameObject.transform.localRotation = Quaternion.identity;
			}
			// The dialog appears only when MakingMenu reports both IsBreak and CheckDiff;
			// otherwise the scene leaves at once and the model is not reloaded.
			if (null != m_MakingMenu && m_MakingMenu.IsBreak() && m_MakingMenu.CheckDiff())
			{
				CmnDialogUtil.CreateTwoButtonWithTextId(2200, "ConfirmChangeDontSave", 0, "No", 0, "Yes",
					(dlg, cbType, cbprm) =>
					{
						// A 1 in cbprm[0] confirms leaving; any other value, including a null
						// cbprm, stays in the making.
						if (cbprm != null && (int)cbprm[0] == 1)
						{
							SoundPlayer.OK();
							removeHomeCameraAnimBool();
							// Exit runs only after removeChrModel has put the saved appearance
							// back on the model.
							StartCoroutine(removeChrModel(() => Exit(cbParams)));
						}
						else
						{
							SoundPlayer.CANCEL();
						}
						return null;
					});
			}
			else
			{
				removeHomeCameraAnimBool();
				Exit(cbParams);
			}
			return null;
		}

		private object OnBackMenu(GameObject target, object[] cbParams)
		{
			// Back goes to the character menu.
			return typeof(CharacterMain);
		}

		private object OnCancelMenu(GameObject target, object[] cbParams)
		{
			return null;
		}

		/// <summary>The making is over (saved, or nothing to save): back to the character menu.</summary>
		public void CloseScene()
		{
			// The making camera flags are cleared before the menu changes.
			removeHomeCameraAnimBool();
			m_HomeScene.ChangeMenu("Character", null, gameObject);
		}

		/// <summary>Puts the player's model back to the saved appearance; cbEnd runs in every case.</summary>
		private IEnumerator removeChrModel(System.Action cbEnd)
		{
			CharacterCreate chr = m_MakingMenu.GetChrCreate();
			// Without a model there is nothing to restore, but cbEnd still runs so leaving is not
			// blocked.
			if (null == chr)
			{
				if (null != cbEnd) cbEnd();
				yield break;
			}
			LocalSystem<NowLoading>.Instance.StartLoadingS();
			ChrTemplateData temp;
			ChrTemplateData.LoadToUserData(out temp);
			// The model sits on the default layer while it changes and returns to the character
			// layer only once IsChangeEnd is true.
			chr.GetModelCtrl.ChangeLayerDefault();
			chr.SetChrFromChrTemplate(temp, true);
			// This waits one frame at a time under the loading screen until the template is fully
			// applied.
			while (false == chr.GetModelCtrl.IsChangeEnd)
			{
				yield return null;
			}
			LocalSystem<HomeCamera>.Instance.ResetCamPosition();
			chr.GetModelCtrl.ChangeLayerCharacter();
			LocalSystem<NowLoading>.Instance.EndLoading();
			if (null != cbEnd) cbEnd();
		}

		private void removeHomeCameraAnimBool()
		{
			HomeCamera hcam = LocalSystem<HomeCamera>.Instance;
			// All three making camera flags are cleared on every way out.
			hcam.SetAnmBool("MenuChrCreate00", false);
			hcam.SetAnmBool("MenuChrCreate01", false);
			hcam.SetAnmBool("MenuChrCreate02", false);
		}
	}
}
