/*
 * Starts the battle tutorial with no popup: after an optional token check it creates an offline
 * tutorial room through a MatchMaker, waits until that room is joined, then exits into the
 * tutorial stage. Entry goes through the parent Home when there is one, and through this scene's
 * own EntryBattle otherwise.
 */
using Zenlavan;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace App.Scene
{
	[SLua.DoNotToLua]
	public class BattleTutorialMenu : SceneBase
	{
		// 親シーン
		private Home m_HomeScene;

        private MatchMaker m_MatchMaker;
        /// <summary>
        /// Stage name passed to CreateTutorialRoom.
        /// </summary>
        private string m_StageName = "stg001_001";

		protected override void StartScene()
		{
			this.m_HomeScene = this._parentScene as Home;

            if (null != this.m_HomeScene)
            {
                this.m_HomeScene.SetInteractable(false);
                this.m_HomeScene.HomeMenuInOut(false);
                this.m_HomeScene.SetMainChrState(HomeChrState.MenuBattle);
            }

            // マッチメイクコンポーネント設定
            this.m_MatchMaker = this.gameObject.AddComponent<MatchMaker>();


            var serializer = CoroutineManager.BeginSerializer();

            // The token check runs only with a Home parent.
            if (null != this.m_HomeScene)
            {
                serializer.Add(CoroutineManager.Coroutine(() =>
                {
                    return this.m_HomeScene.CheckTokenTimeOver();
                }));
            }

            // オフラインルーム作成
            serializer.Add(this.ConnectOfflineRoom())
            .Add(CoroutineManager.Function(() =>
            {
                // Stage01 is the fixed tutorial stage ID passed to either entry path.
                System.Action cbEnd = () =>
                {
                    string stageId = "Stage01";

                    if (null != this.m_HomeScene)
                    {
                        this.m_HomeScene.EntryBattleTutorial(stageId);
                    }
                    else
                    {
                        this.EntryBattle(stageId);
                    }

                    return;
                };

                this.StartCoroutine(this.CloseCoroutine(cbEnd));

                return null;
            }))
            .AsStart($"{nameof(BattleTutorialMenu)}");
        }

        /// <summary>
        /// No out animation here; the callback runs before Exit.
        /// </summary>
        private IEnumerator CloseCoroutine(System.Action cbEnd = null)
        {
   
            cbEnd?.Invoke();

            this.Exit();

            yield break;
        }

        private IEnumerator ConnectOfflineRoom()
        {
            this.m_MatchMaker.CreateTutorialRoom(m_StageName);

            // Waits with no error check until IsJoinedRoom is true.
            while (!this.m_MatchMaker.IsJoinedRoom)
            {
                yield return null;
            }

            yield break;
        }

        /// <summary>
        /// Entry used without Home: shows the long loading screen, loads the character template
        /// from user data and exits into a BattleTutorial scene for the given stage.
        /// </summary>
        private void EntryBattle(string name)
        {
            // ロード開始
            LocalSystem<NowLoading>.Instance.StartLoadingL();

            ChrTemplateData mainChrtemp = new ChrTemplateData();
            ChrTemplateData.LoadToUserData(out mainChrtemp);

            CoroutineManager
            .BeginSerializer()
            .Add(() =>
            {
                this.Exit(
                    new EntrySceneController<BattleTutorial>(
                        name,
                        mainChrtemp
                    )
                );

                return null;
            })
            .AsStart("EntryBattleTutorial");
        }
	}
}
