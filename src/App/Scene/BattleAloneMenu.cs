/*
 * Shows a single-player battle popup over the hub scene and moves into a battle unless the player
 * cancels. StartScene turns off hub input and menus, shows loading, then queues steps that run one
 * after another: token check, tutorial, popup load and button wiring, offline room creation and
 * the wait for joining, and finally closing. OnClose can stop that chain and close early instead.
 * m_IsCancel is shared by OnClose and the final step, so a cancelled run disconnects and never
 * enters battle.
 */
using UnityEngine;
using uGUI = UnityEngine.UI;
using Zenlavan;
using SLua;
using System.Collections;

namespace App.Scene
{
	///////////////////////////////////////////////////////////////////////////////
	/// <summary>
	/// ひとりでバトルするメニューシーン
	/// </summary>
	[DoNotToLua]
	public class BattleAloneMenu : SceneBase
	{
		private Home m_HomeScene;							///< ハブシーン
		private GameObject m_UIMenuBtAnnounceGo;			///< バトル開始UI.
		private UIPartsRoot m_UIPartsRoot;					///< UIのパーツルート.
		private Animator m_Animator;						///< シーンの演出用アニメ.
		private bool m_IsCancel;							///< キャンセルしたか.
		/// <summary>
		/// Holds the running step chain so OnClose can end it before its remaining steps run.
		/// </summary>
		private EnhancedEnumerator m_Enumerator;

		private MstStage m_MstStage;
		private MatchMaker m_MatchMaker;
		/// <summary>
		/// The same stage key is used to create the offline room and to look up the battle scene.
		/// </summary>
		private string m_StageIndex = "stg001_099";


		/// <summary>
		/// シーン開始時処理
		/// </summary>
		protected override void StartScene () {
			m_HomeScene = _parentScene as Home;
			m_MatchMaker = this.gameObject.AddComponent<MatchMaker>();
			if (null != m_HomeScene)
			{
				// ハブシーンのインタラクティブをオフにしておく
				m_HomeScene.SetInteractable(false);

				// ハブシーンのメニュー表示をオフにしておく
				m_HomeScene.HomeMenuInOut(false);

				m_HomeScene.SetMainChrState(HomeChrState.MenuBattle);
			}

			// アニメをロード中表示にしておく.
			LocalSystem<NowLoading>.Instance.StartLoadingS();

			m_MstStage = MasterDataManager.Instance.GetAccessObject<MstStage>();

			// シーンのセットアップ処理
			UIManager uiManager = SingletonGO<UIManager>.GetInstance();
			Transform uiRootTransform = uiManager.GetRootContent("UIRootMain");

			// Steps added to the serializer run in the order added; nothing runs until the
			// enumerator is started below.
			CoroutineManager.Serializer serializer = CoroutineManager.BeginSerializer();
			if (null != m_HomeScene)
			{
				serializer.Add(CoroutineManager.Coroutine(() => m_HomeScene.CheckTokenTimeOver()));
			}

			serializer.Add(CoroutineManager.Coroutine(() => m_HomeScene.ViewTutorial(TutorialDefine.Kind.HOME_BTLALONE)));
			serializer.Add(ResourceLoader.LoadPrefab("UI/Menu/Home.assetbundle", "UI_Canvas_POP_MenuBattle_Announce", uiRootTransform.parent)
				.Add(obj => {
					m_UIMenuBtAnnounceGo = obj as GameObject;
					if(null==m_UIMenuBtAnnounceGo)
					{
						// When the loaded object is not a GameObject, a Break is returned instead
						// of null.
						return new CoroutineManager.Break();
					}
					// UIパーツ設定
					m_UIPartsRoot = m_UIMenuBtAnnounceGo.AddComponent<UIPartsRoot>();
					Animator animator = m_UIPartsRoot.GetComponentInChildren<Animator>(true);
					if (null != animator)
					{
						m_Animator = animator;
						m_Animator.SetBool("useButton", false);
						m_Animator.SetTrigger("IN");
					}

					GameObject utilityWindow = m_UIPartsRoot.FindChildGameObject("UI_Layout_BattleSetting_Announce/Window/Button_N");
					if(null != utilityWindow)
					{
						// ボタン
						uGUI.Button[] buttons = utilityWindow.GetComponentsInChildren<uGUI.Button>(true);
						// Every Button under Button_N, inactive ones included, calls OnClose.
						UIUtil.AddEventHandler(buttons, OnClose);
					}
					return null;
				}))
				.Add(InitializeOnline())
				.Add(CoroutineManager.Function(() => {
					// Runs only after the close animation; with no stage entry for m_StageIndex,
					// the scene stays "Stage01".
					System.Action cbEnd = () => {
						if (!m_IsCancel)
						{
							string scene = "Stage01";
							StageParam stageParam = m_MstStage.GetStage(m_StageIndex);
							if (stageParam != null) { scene = stageParam.scene; }
							m_HomeScene.EntryBattleAlone(scene); // ひとりで戦う開始
						}
					};
					StartCoroutine(CloseCoroutine(cbEnd));
					return null;
				}));

			m_Enumerator = serializer.GetEnumerator();
			m_Enumerator.AsStart("BattleAloneMenu");
		}


		/// <summary>
		/// シーン更新処理
		/// </summary>
		protected override void UpdateScene () {
		}

		/// <summary>
		/// シーン終了時処理
		/// </summary>
		protected override void DestroyScene () {

			if( null != m_UIMenuBtAnnounceGo ) {
				// The popup is parented outside this scene, so it is destroyed here explicitly.
				GameObject.Destroy( m_UIMenuBtAnnounceGo );
			}
		}

		/// <summary>
		/// 閉じる(キャンセル).
		/// </summary>
		private object OnClose(GameObject target, object[] cbParams)
		{
			// 入室確定後はキャンセル不可にする
			if(m_MatchMaker != null && m_MatchMaker.IsStartJoinRoom)
				return null;

			// Reaching this point means room joining has not started, so cancelling is still
			// allowed.
			SoundPlayer.CANCEL();

			// Ending the chain stops InitializeOnline and the battle-entry step from running.
			m_Enumerator.End();

			// Set before CloseCoroutine so that it disconnects and the entry callback is skipped.
			m_IsCancel = true;
			StartCoroutine(CloseCoroutine());
			return null;
		}

		private IEnumerator CloseCoroutine(System.Action cbEnd = null)
		{
			// UIを閉じアニメーション
			m_Animator.SetTrigger("Out");

			// 閉じアニメーション中なら1フレーム待つ.
			while (true)
			{

				// Layer 0 is checked once; if it is in POP_Out, one frame is yielded and the loop
				// exits.
				AnimatorStateInfo info = m_Animator.GetCurrentAnimatorStateInfo(0);
				if (info.IsName("POP_Out"))
				{
					yield return null;
				}
				break;
			}

			// キャンセルなら通信を切断
			if(m_IsCancel)
			{
				m_MatchMaker.DisconnectPhoton();
			}

			// コールバック Exit より先にしないとだめ
			if (cbEnd != null) { cbEnd(); }

			Exit(null);
		}

		private IEnumerator InitializeOnline()
		{
			ChrTemplateData temp;
			m_HomeScene.GetMainChr().CreateChrTemplate( out temp );

			// Uses the same stage key later used to pick the battle scene.
			m_MatchMaker.CreateOfflineRoom(m_StageIndex);

			// Steps the one-second wait by hand and passes on each value it yields.
			IEnumerator wait = CoroutineManager.WaitForSeconds(1f);
			while (wait.MoveNext())
			{
				yield return wait.Current;
			}

			// Checks once per frame until MatchMaker reports the room as joined.
			while (m_MatchMaker.IsJoinedRoom == false)
			{
				yield return null;
			}
		}
	}
}
