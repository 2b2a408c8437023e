using UnityEngine;
using Zenlavan;

namespace App.Scene
{
	/// <summary>
	/// Home's battle entries: a battle menu names the stage scene, and Home leaves for the battle
	/// scene with the player's character template (its saved appearance), ending the open menu. The
	/// battle comes back to Home with eFrom.BATTLE.
	/// </summary>
	public partial class Home
	{
		/// <summary>The solo battle on the stage scene.</summary>
		public void EntryBattleAlone(string sceneName)
		{
			entryBattle(new EntrySceneController<BattleAlone>(sceneName, mainChrTemplate()));
		}

		/// <summary>The training battle of the joined room on the stage scene.</summary>
		public void EntryBattleTraining(string sceneName)
		{
			entryBattle(new EntrySceneController<BattleTraining>(sceneName, mainChrTemplate()));
		}

		/// <summary>The battle tutorial on the stage scene.</summary>
		public void EntryBattleTutorial(string sceneName)
		{
			entryBattle(new EntrySceneController<BattleTutorial>(sceneName, mainChrTemplate()));
		}

		/// <summary>The player's character on the Home stage: the model loaded at HomeModel/MainPos.</summary>
		public CharacterCreate GetMainChr()
		{
			Transform pos = null != m_HomeModel ? m_HomeModel.transform.Find("MainPos") : null;
			Transform model = null != pos && 0 < pos.childCount ? pos.GetChild(0) : null;
			return null != model ? model.GetComponent<CharacterCreate>() : null;
		}

		private ChrTemplateData mainChrTemplate()
		{
			ChrTemplateData temp;
			ChrTemplateData.LoadToUserData(out temp);
			return temp;
		}

		private void entryBattle(SceneController controller)
		{
			AppDebug.DebugLog.PrintNC("Home -> battle {0}", controller);
			LocalSystem<NowLoading>.Instance.StartLoadingL();
			Exit(controller);
		}
	}
}
