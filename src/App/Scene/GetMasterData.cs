/*
 * Loads the master data and then requests it, one callback after the other, while the loading
 * indicator is shown, and then exits with the entry parameter the scene was given.
 */
using UnityEngine;
using SLua;
using Zenlavan;

namespace App.Scene
{
	/// <summary>
	/// マスターデータ取得
	/// </summary>
	[SLua.DoNotToLua]
	public class GetMasterData : SceneBase
	{
		protected override void StartScene()
		{
			LocalSystem<NowLoading>.Instance.StartLoadingL();
			App.AppMasterDataManager.Instance.Initialize();
			App.AppMasterDataManager.Instance.Load(this.LoadComplete);
		}

		protected override void UpdateScene()
		{
		}

		private object LoadComplete()
		{
			AppDebug.DebugLog.PrintNC("LoadComplete");
            // The request is made only after Load reports that it is done.
            App.AppMasterDataManager.Instance.Request(this.RequestComplete);
			return null;
		}
		
		private object RequestComplete()
		{
			AppDebug.DebugLog.PrintNC("RequestComplete");
			this.Exit(this.EntryParam);
			return null;
		}
	}
}
