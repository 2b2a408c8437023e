using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Zenlavan;
using Zenlavan.WebAPI;
using App.WebAPI;

namespace App.Scene
{
	/// <summary>
	/// Terms of use: asked again only when the server's policy is newer than the agreed date (PolicyDateSave). Then the title.
	/// </summary>
	[SLua.DoNotToLua]
	public class AgreePolicy : SceneBase
	{
		protected override void StartScene()
		{
			AppDebug.DebugLog.PrintNC("AgreePolicy start");
			StartCoroutine(agreeCoroutine());
		}

		private IEnumerator agreeCoroutine()
		{
			LocalSystem<NowLoading>.Instance.StartLoadingS();

			API_GetPolicyInfo.ResultList policy = null;
			var api = new API_GetPolicyInfo((info, code, result) => { policy = result; }, null);
			var coroutine = api.CallCoroutine();
			while (coroutine.MoveNext()) { yield return null; }
			// Without policy info the coroutine ends here, before any scene change.
			if (null == policy) { yield break; }

			var saveMgr = SingletonGO<SaveDataManager>.Instance;
			coroutine = saveMgr.Load<PolicyDateSave>();
			while (coroutine.MoveNext()) { yield return null; }
			var saved = coroutine.Current as PolicyDateSave ?? new PolicyDateSave();

			DateTime newest = DateTime.MinValue;
			string url = string.Empty;
			// The newest dated entry gives the date and the page. Undated entries are skipped, and
			// on a tie the first one is kept.
			foreach (var data in policy.dataList ?? new API_GetPolicyInfo.ResultData[0])
			{
				if (null == data.updateDate) { continue; }
				DateTime date = data.updateDate.Parse();
				if (newest < date) { newest = date; url = data.url; }
			}

			// The comparison is strict, so a policy with the agreed date is not asked again.
			if (saved.update_date < newest)
			{
				LocalSystem<NowLoading>.Instance.EndLoading();
				AppDebug.DebugLog.PrintNC("AgreePolicy dialog {0}", newest);
				// Detail opens the terms page and asks again; Agree goes on.
				int button = 0;
				while (1 != button)
				{
					// -1 means waiting for an answer. A callback parameter that is not an int
					// counts as Detail (0).
					button = -1;
					CmnDialogUtil.CreateTwoButtonWithTextId(0, "Policy_Message", 0, "Policy_Detail", 0, "Policy_Agree", (dlg, cbType, cbParams) =>
					{
						if (DialogBase.CallbackType.Action != cbType) { return null; }
						SoundPlayer.OK();
						button = (null != cbParams && 0 < cbParams.Length && cbParams[0] is int) ? (int)cbParams[0] : 0;
						return null;
					});
					while (0 > button) { yield return null; }
					// Detail opens the page only when it has an address, then the dialog is shown
					// again.
					if (1 != button && !string.IsNullOrEmpty(url)) { Application.OpenURL(url); }
				}

				// The date is saved only after Agree.
				saved.update_date = newest;
				coroutine = saveMgr.Save(saved);
				while (coroutine.MoveNext()) { yield return null; }
				LocalSystem<NowLoading>.Instance.StartLoadingS();
			}
			AppDebug.DebugLog.PrintNC("AgreePolicy agreed {0}", saved.update_date);
			LocalSystem<NowLoading>.Instance.EndLoading();
			Exit(new EntrySceneController<Title>());
		}
	}
}
