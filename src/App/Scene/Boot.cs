using System.Collections;
using UnityEngine;
using Zenlavan;

namespace App.Scene
{
	/// <summary>
	/// The first scene under Root: the loading indicator, the UI root that menus and dialogs go under,
	/// the dialog base, the built-in texts; then the endpoint.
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
				var root = new GameObject(UI_ROOT);
				DontDestroyOnLoad(root);
				root.AddComponent<Canvas>();
				var content = new GameObject("Content");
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

			var loader = ResourceLoader.LoadPrefab("UI/Menu/Common.assetbundle", "UI_Dialog", null, false);
			while (loader.MoveNext()) { yield return null; }
			var assetObject = loader.Current as AssetBundleAssetObject;
			var dialogPrefab = null != assetObject ? assetObject.Asset as GameObject : loader.Current as GameObject;
			UIManager.GetInstance().InitDialog(dialogPrefab);

			LocalizeLoader.Initialize();
			var localize = LocalizeLoader.SetupBuiltin();
			while (localize.MoveNext()) { yield return null; }

			AppDebug.DebugLog.PrintNC("Boot end");
			Exit(new EntrySceneController<EndPoint>());
		}
	}
}
