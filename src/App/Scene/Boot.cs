using System.Collections;
using UnityEngine;
using Zenlavan;

namespace App.Scene
{
	/// <summary>
	/// The first scene under Root: the loading indicator, the UI root that menus and dialogs go under,
	/// the dialog base, the built-in texts and sound; then the endpoint.
	/// </summary>
	[SLua.DoNotToLua]
	public class Boot : SceneBase
	{
		public const string UI_ROOT = "UIRootMain";

		protected override void StartScene()
		{
			AppDebug.DebugLog.PrintNC("Boot start");
			if (null == LocalSystem<NowLoading>.Instance)
			{
				new GameObject("NowLoading").AddComponent<NowLoading>();
			}
			LocalSystem<NowLoading>.Instance.StartLoadingL();

			var uiMgr = UIManager.GetInstance();
			if (null == uiMgr.GetRootContent(UI_ROOT))
			{
				var root = new GameObject(UI_ROOT, typeof(RectTransform));
				DontDestroyOnLoad(root);
				root.AddComponent<Canvas>();
				var content = new GameObject("Content", typeof(RectTransform));
				content.transform.SetParent(root.transform, false);
				uiMgr.AddRootObject(root, content.transform);
			}
			StartCoroutine(bootCoroutine());
		}

		private IEnumerator bootCoroutine()
		{
			// The resource system: packs, asset bundles and their downloads.
			Singleton<PackFileManager>.GetInstance(true);
			SingletonGO<AssetBundleManager>.GetInstance(true);
			Singleton<DownloadResourceManager>.GetInstance(true);

			// The dialog is built in: it is needed before the title downloads the packs.
			var loader = ResourceLoader.LoadPrefabFromResources("UI/Menu/Common.assetbundle", "UI_Dialog", null, false);
			while (loader.MoveNext()) { yield return null; }
			UIManager.GetInstance().InitDialog(loader.Current as GameObject);

			LocalizeLoader.Initialize();
			var localize = LocalizeLoader.SetupBuiltin();
			while (localize.MoveNext()) { yield return null; }
			SoundLoader.Initialize();
			var sound = SoundLoader.SetupBuiltin();
			while (sound.MoveNext()) { yield return null; }

			// The options kept in the save data become the config in use.
			var config = SingletonGO<SaveDataManager>.Instance.Load<ConfigSave>();
			while (config.MoveNext()) { yield return null; }
			var apply = SingletonGO<ConfigManager>.Instance.ApplyConfig(SingletonGO<SaveDataManager>.Instance.GetData<ConfigSave>(), false);
			while (apply.MoveNext()) { yield return null; }

			// The built-in tips, shown while a long load runs.
			var tips = SingletonGO<TipsManager>.Instance.LoadBuiltInData();
			while (tips.MoveNext()) { yield return null; }
			SingletonGO<TipsManager>.Instance.SetupTipsData();

			AppDebug.DebugLog.PrintNC("Boot end");
			Exit(new EntrySceneController<EndPoint>());
		}
	}
}
