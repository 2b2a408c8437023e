using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using App;
using Zenlavan;

namespace App.Scene
{
	[SLua.DoNotToLua]
	public class ChrCustom : SceneBase
	{
		private AssetBundleHandleBase sceneHandle;

		private readonly static string m_SceneName = "MenuOld";

		private bool isCloseScene;

		private string m_ChangeName;
		private object[] m_AppearanceData;

		private bool m_IsChangeGender;
		private ChrDefine.eGender m_CurrentGender;

		private List<Camera> m_UICameras = new List<Camera>();

		protected override void StartScene()
		{
			// Loading screen stays up until the last step of the serializer ends it; a Break in an
			// earlier step skips that step, so the screen is only closed on full success.
			LocalSystem<NowLoading>.Instance.StartLoadingL();
			GetUICamera();

			CoroutineExtensions.AsStartBG(
				CoroutineManager.BeginSerializer()
				.Add(
					ResourceLoader.LoadAssetBundlePPF("bg/" + m_SceneName + ".assetbundle"),
					(handle) =>
					{
						// A null or wrongly typed handle stops the chain before LoadSceneAsync
						// would dereference sceneHandle.
						sceneHandle = handle as AssetBundleHandleBase;
						if (sceneHandle == null)
						{
							AppDebug.Debug.LogError("シーンがありません!");
							return new CoroutineManager.Break();
						}
						return null;
					}
				)
				.Add(
					CoroutineManager.Coroutine(() =>
					{
						// UI cameras found in StartScene are turned off while the menu scene is
						// loaded and turned back on in CloseScene.
						EnableUICamera(false);

						return sceneHandle.LoadSceneAsync(m_SceneName, true);
					},
					(obj) =>
					{
						sceneHandle.UnloadAssets();
						var settingScene = UnityEngine.SceneManagement.SceneManager.GetSceneByName(m_SceneName);
						// GetSceneByName returns an invalid scene with an empty name when nothing
						// matched, so a name mismatch means the load failed.
						if (settingScene.name != m_SceneName)
						{
							AppDebug.Debug.LogError("シーンがロード出来ません!, {0}", m_SceneName);
							return new CoroutineManager.Break();
						}
						// The loaded scene is made active so objects created afterwards belong to
						// it.
						UnityEngine.SceneManagement.SceneManager.SetActiveScene(settingScene);

						RemappingShaders(settingScene);

						return null;
					}
					)
				)
				.Add(
					CoroutineManager.Function(() =>
					{
						AppDebug.Debug.Log("================================== End ChrCustom Scene Load");

						LocalSystem<NowLoading>.Instance.EndLoading();
						return null;
					}
					)
				),
                "ChrCustom Load"
		);
		}

		protected override void UpdateScene()
		{
		}

		protected override void DestroyScene()
		{
		}

		#region Public Methods

		[ContextMenu("MoveMainMenu")]
		public void MoveMainMenu()
		{
			// Guards against a second press starting CloseScene twice while the first run is still
			// yielding.
			if (isCloseScene) { return; }
			isCloseScene = true;
			StartCoroutine(CloseScene());
		}

		public void SetChangeName(string name)
		{
			// Null or empty names are ignored, so a blank name keeps the earlier value and no
			// nickname request is sent.
			if (string.IsNullOrEmpty(name)) { return; }

			m_ChangeName = name;
		}
		#endregion

		private IEnumerator CloseScene()
		{
			// Order matters: the scene is unloaded and the UI cameras re-enabled before any server
			// call, under a loading screen that Exit leaves up.
			sceneHandle = null;
			UnityEngine.SceneManagement.SceneManager.UnloadScene(m_SceneName);
			LocalSystem<NowLoading>.Instance.StartLoadingL();
			EnableUICamera(true);
			yield return null;

			// Appearance is always sent, even when m_AppearanceData was never set, in which case
			// null is passed through.
			var it = SetAppearance(m_AppearanceData);
        	while (it.MoveNext()) yield return it.Current;

        	// ゲンダ変更していたら服を変更
        	if (m_IsChangeGender)
        	{
        		// Gender id sent to SetCostume: 1 for Male, 2 for any other value.
        		var gender = 1;
        		var top = string.Empty;
	        	var btm = string.Empty;

	        	var udCosData = SingletonGO<UserDataManager>.Instance.GetData<UDCostume>();
    			var topList = udCosData.GetCostumeData(ChrDefine.ePart.TOP);
                if (topList != null)
				{
					for (var i = 0; i < topList.Count; i++)
					{
						// The last list entry whose index matches wins; if none matches, top stays
						// empty and no costume is set.
						if (topList[i].m_MstAvatar.index == "ava_TOPb00_0000")
						{
							top = topList[i].costumeId.ToString();
						}
					}
				}
    			var btmList = udCosData.GetCostumeData(ChrDefine.ePart.BTM);
                if (btmList != null)
				{
					for (var i = 0; i < btmList.Count; i++)
					{
						if (btmList[i].m_MstAvatar.index == "ava_BTMb00_0000")
						{
							btm = btmList[i].costumeId.ToString();
						}
					}
				}

	        	if (m_CurrentGender != ChrDefine.eGender.MALE) { gender = 2; }

	        	// Both parts are needed; the pair is sent as one string, e.g. top 12 and btm 34
	        	// become "12*34".
	        	if (!string.IsNullOrEmpty(top) && !string.IsNullOrEmpty(btm))
	        	{
		        	it = SetCostume(top + "*" + btm, gender);
		        	while (it.MoveNext()) yield return it.Current;

		        	// データ取りなおす
					var serializer = SingletonGO<UserDataManager>.Instance.GetDataSerializer(
						32u,
						false
						);
					// Pulls the data for flag 32 again so the costume list reflects the server
					// change before Home is entered.
					var eenum = serializer.GetEnumerator();
					while(eenum.MoveNext()) { yield return eenum.Current; }
				}
        	}

        	// ニックネームを変更する
        	if (!string.IsNullOrEmpty(m_ChangeName))
			{
				var api = new WebAPI.API_ChangeNickName(
					m_ChangeName,
					ApiChangeNickNameCBComplete,
					ApiChangeNickNameCBError
					);
				var coroutine = api.CallCoroutine();
				while (coroutine.MoveNext()) yield return coroutine.Current;
			}

			// アセットアンロード
			var coroutineWk = ResourceUtility.SafeUnloadUnusedAssets();
			// Unused assets are released only after all server calls have finished and before the
			// scene switch.
			while(coroutineWk.MoveNext()) { yield return coroutineWk.Current; }

        	Exit(new EntrySceneController<Scene.Home>());
		}

		private void ApiChangeNickNameCBComplete(string result_info, int result_code, App.WebAPI.API_ChangeNickName.ResultList result)
		{
			// Marks flag 1 for refresh after a successful nickname change.
			SingletonGO<UserDataManager>.Instance.SetNeedUpdateF(
				1u
				);
		}
		private EnhancedEnumerator ApiChangeNickNameCBError(string result_info, int result_code)
		{
			// These two codes return a no-op enumerator instead of null, so the flow keeps going
			// without changing the name.
			switch (result_info)
			{
			case "same_nickname":
			case "negative_word":
                return EnhancedEnumerator.NOP();
            }
			return null;
		}

		void RemappingShaders(UnityEngine.SceneManagement.Scene scene)
		{
		}

		void GetUICamera()
		{
			var cams = Camera.allCameras;
			foreach(var c in cams)
			{
				// Any camera whose culling mask includes the UI layer counts, even if it also
				// renders other layers.
				if ((c.cullingMask & ObjectLayerMask.UI) != 0)
				{
					m_UICameras.Add(c);
				}
			}
		}

		void EnableUICamera(bool b)
		{
			for (int i=0; i<m_UICameras.Count; ++i)
			{
				var cam = m_UICameras[i];
				// Cameras destroyed since GetUICamera ran are skipped.
				if (null == cam) { continue; }
				cam.enabled = b;
			}
		}

		public void SetAppearanceData(object[] data)
		{
			m_AppearanceData = data;
		}
		public IEnumerator SetAppearance(object[] data)
		{
			var api = new WebAPI.API_SetAppearanceData(
				owner_id:1,
				data:data,
				cbComplete:ApiSetAppearanceCBComplete,
				cbError:ApiSetAppearanceCBError
				);
			var coroutine = api.CallCoroutine();
			while (coroutine.MoveNext()) yield return coroutine.Current;
		}
		private void ApiSetAppearanceCBComplete(string result_info, int result_code, WebAPI.API_SetAppearanceData.ResultList result)
		{
			// Marks flag 16 for refresh after the appearance is saved.
			SingletonGO<UserDataManager>.Instance.SetNeedUpdateF(
				16u
				);
		}
		private EnhancedEnumerator ApiSetAppearanceCBError(string result_info, int result_code)
		{
			// エラー時の処理は各自でやってもらう
			// 今後変更するかもしれないので、ここへの迂回は残しておく
			return null;
		}

		public IEnumerator SetCostume(string costumeIds, int gender)
		{
			var api = new WebAPI.API_SetCostume(
				costume_ids:costumeIds,
				owner_id:gender,
				cbComplete:ApiSetCostumeCBComplete,
				cbError:ApiSetCostumeCBError
				);
			var coroutine = api.CallCoroutine();
			while (coroutine.MoveNext()) yield return coroutine.Current;
		}
		private void ApiSetCostumeCBComplete(string result_info, int result_code, WebAPI.API_SetCostume.ResultList result)
		{
			// Marks flags 64 and 32 for refresh after the costume is saved.
			SingletonGO<UserDataManager>.Instance.SetNeedUpdateF(
				64u
				);
			SingletonGO<UserDataManager>.Instance.SetNeedUpdateF(
				32u
				);
		}
		private EnhancedEnumerator ApiSetCostumeCBError(string result_info, int result_code)
		{
			// エラー時の処理は各自でやってもらう
			// 今後変更するかもしれないので、ここへの迂回は残しておく
			return null;
		}

		public void SetGender(bool b, ChrDefine.eGender gender)
		{
			// b tells CloseScene whether to reset clothes; gender is what that reset uses.
			m_IsChangeGender = b;
			m_CurrentGender = gender;
		}
	}
}
