using System.Collections;
using UnityEngine;
using Zenlavan;

namespace App.Scene
{
	/// <summary>
	/// Result scene after an online battle (EntryParam ResultBaseInfo, Argument the server's
	/// EndBattle result): the ranking of the battle, a player's profile from a ranking row, and
	/// back to Home with the close button.
	/// </summary>
	[SLua.DoNotToLua]
	public class BattleResult : SceneBase
	{
		private ResultBaseInfo m_ResultBaseInfo;
		private WebAPI.API_EndBattle.ResultData m_BattleResultData;
		private GameObject m_UIGo;
		private UIPartsRoot m_UIPartsRoot;
		private BattleResultRanking m_Ranking;
		private UserProfilePop m_UserProfilePop;
		private bool m_IsClose = false;

		protected override void StartScene()
		{
			// A missing EntryParam, or one of another type, gives an empty ResultBaseInfo, so the
			// ranking setup below never reads a null info.
			m_ResultBaseInfo = EntryParam as ResultBaseInfo ?? new ResultBaseInfo();
			// This may be null; only the debug log below reads it.
			m_BattleResultData = Argument as WebAPI.API_EndBattle.ResultData;
			StartCoroutine(startCoroutine());
		}

		private IEnumerator startCoroutine()
		{
			Transform rootMain = UIManager.GetInstance().GetRootContent("UIRootMain");
			EnhancedEnumerator loader = ResourceLoader.LoadPrefab("UI/Menu/BattleResult.assetbundle", "UI_Canvas_BattleResult", rootMain.parent);
			while (loader.MoveNext()) yield return loader.Current;
			// After the loop, Current holds the loaded object. If it is null or not a GameObject,
			// the ranking and the close button are never set up.
			m_UIGo = loader.Current as GameObject;
			if (null != m_UIGo)
			{
				m_UIPartsRoot = m_UIGo.AddComponent<UIPartsRoot>();
				m_Ranking = m_UIGo.GetComponent<BattleResultRanking>();
				if (null != m_Ranking)
				{
					m_Ranking.SetMainScene(this);
					m_Ranking.SetResultInfo(m_ResultBaseInfo.resultInfo, m_ResultBaseInfo);
				}
				GameObject close = m_UIPartsRoot.FindChildGameObject("UI_Layout_BattleRanking/Button_Close");
				if (null != close)
				{
					UIUtil.AddEventHandler(close, OnClose);
				}
			}
			// The profile popup loads even when the result canvas did not, so NowLoading still
			// ends below.
			loader = ResourceLoader.LoadPrefab("UI/Menu/Common.assetbundle", "UI_Canvas_Common_FollowerProfile", rootMain.parent);
			while (loader.MoveNext()) yield return loader.Current;
			GameObject profileGo = loader.Current as GameObject;
			if (null != profileGo)
			{
				m_UserProfilePop = profileGo.AddComponent<UserProfilePop>();
			}
			if (null != m_BattleResultData)
			{
				AppDebug.DebugLog.PrintNC("BattleResult: got {0} (stage {1})", m_BattleResultData.getBtooomPoint, m_BattleResultData.stage);
			}
			if (LocalSystem<NowLoading>.Instance.IsActive())
			{
				LocalSystem<NowLoading>.Instance.EndLoading();
			}
		}

		protected override void DestroyScene()
		{
			if (null != m_UIGo)
			{
				Destroy(m_UIGo);
			}
		}

		private object OnClose(GameObject target, object[] cbParams)
		{
			// The flag is never reset, so a second tap can't start a second Exit while the scene
			// is leaving.
			if (m_IsClose)
			{
				return null;
			}
			m_IsClose = true;
			SoundPlayer.OK();
			Exit(new EntrySceneController<Home>(Home.eFrom.BATTLE));
			return null;
		}

		/// <summary>Shows the profile of a player of the ranking.</summary>
		public void OpenUserProfilePop(UserProfileData profile)
		{
			// Before the profile prefab has loaded, or when it failed to load, a ranking row's
			// request does nothing.
			if (null != m_UserProfilePop)
			{
				m_UserProfilePop.MenuIN(profile);
			}
		}
	}
}
