/*
 * Runs the end-of-match result sequence. SetResultUI caches the TimeUp and Finish children and an
 * Animator, ChangeBattleEndText shows one of the two children and records whether time ran out,
 * and SetWinItem caches the win item's WinController. The individual result plays a sound, waits
 * for the GameFlowManager score count, then either ends at once or plays the win item while Update
 * watches for that animation to end. Callers poll IsResultAnmFinish, so SetResultUI must come
 * first and SetWinItem before the winner step.
 */
using UnityEngine;
using System.Collections;

namespace App
{

    public class ResultUICtrl : MonoBehaviour
    {
        private GameObject m_ResultUI = null;
        private GameObject m_TimeUpUI = null;
        private GameObject m_FinishUI = null;
        private GameObject m_WinItemGo = null;
        private WinController m_WinCtrl = null;
        private Animator m_RootAnim;
        private bool m_IsContinue = false;
        private bool m_IsLeaveRoom = false;

        /// <summary>
        /// Set by ChangeBattleEndText and read by both start methods to pick the sound, so that
        /// method must run before a result starts for the sound to match.
        /// </summary>
        private bool m_IsTimeup = false;

        /// <summary>
        /// 終了演出開始フラグ
        /// </summary>
        private bool m_FinishCheckStart = false;
        /// <summary>
        /// 演出終了フラグ
        /// </summary>
        private bool m_IsResultAnmFinish = false;
        /// <summary>
        /// ステージ名
        /// </summary>
        public string StageName { get; set; }

        /// <summary>
        /// リザルトUIを設定する
        /// </summary>
        /// <param name="obj"></param>
        public void SetResultUI ( GameObject obj )
        {
            m_ResultUI = obj;
            // The given UI must have children named TimeUp and Finish, or the .gameObject access
            // throws.
            m_TimeUpUI = m_ResultUI.transform.FindChild ( "TimeUp" ).gameObject;
            m_FinishUI = m_ResultUI.transform.FindChild ( "Finish" ).gameObject;
            // The true argument includes inactive objects, so the Animator is found while the
            // result UI is still hidden.
            m_RootAnim = m_ResultUI.GetComponentInChildren<Animator> ( true );
        }

        /// <summary>
        /// 勝利アイテムゲットを取得する
        /// </summary>
        public GameObject WinItemGo
        {
            get { return m_WinItemGo; }
            set { m_WinItemGo = value; }
        }

        /// <summary>
        /// つづける
        /// </summary>
        public bool IsContinue
        {
            get { return m_IsContinue; }
        }

        /// <summary>
        /// でる
        /// </summary>
        public bool IsLeaveRoom
        {
            get { return m_IsLeaveRoom; }
        }

        /// <summary>
        /// 演出終了
        /// </summary>
        public bool IsResultAnmFinish
        {
            get { return m_IsResultAnmFinish; }
        }

        /// <summary>
        /// ウインアイテム設定
        /// </summary>
        /// <param name="go"></param>
        public void SetWinItem ( GameObject go )
        {
            m_WinItemGo = go;
            // The win item must carry a WinController, because Update and PlayStartAnim use
            // m_WinCtrl with no null check.
            m_WinCtrl = m_WinItemGo.GetComponent<WinController>();
        }

        /// <summary>
        /// Polls only in the window between PlayStartAnim setting m_FinishCheckStart and the finish
        /// flag being set. Neither flag is reset in this class, so the check ends after one result.
        /// </summary>
        void Update()
        {
            // 終了処理開始フラグが立っている && 結果アニメ終了していない場合 
            if ( m_FinishCheckStart && !m_IsResultAnmFinish )
            {
                // WinCtrlアニメ再生終了
                if ( m_WinCtrl.IsAnmFinish )
                {
                    EndResultAnime ( );
                }
            }
        }

        /// <summary>
        /// 個人戦のリザルト
        /// </summary>
        public void StartIndividualMatchResult ()
        {
            // リザルトUIが設定されていなければ何もしない
            if ( null == m_ResultUI ) return;
            // リザルトUI再生
            m_ResultUI.SetActive ( true );

            // Runs on this MonoBehaviour, so disabling or destroying it stops the sequence part
            // way.
            StartCoroutine ( PlayStartAnim ( ) );
        }

        /// <summary>
        /// UIアニメを再生する
        /// </summary>
        /// <returns></returns>
        private IEnumerator PlayStartAnim ( )
        {
            if ( m_IsTimeup )
            {
                SoundPlayer.SE ( "SE_SYS_0012" );
            }
            else
            {
                SoundPlayer.SE ( "SE_SYS_0011" );
            }

            // Fixed two-second pause for the time-up or finish text before counting starts.
            yield return new WaitForSeconds ( 2f );

            // カウントをスタートする
            GameFlowManager.Instance.IsStartScoreCounting = true;

            // カウントが終わるまで待つ
            while ( true )
            {
                // Checked once per frame, and if the flag never turns true this loop waits
                // forever.
                if ( GameFlowManager.Instance.IsFinishScoreCounting )
                {
                    break;
                }
                yield return null;
            }

            // One extra frame after counting ends before the result is read.
            yield return null;

            // 一人で遊んでいる
            if ( GameFlowManager.Instance.IsBattleAlone ( ) )
            {
                // Solo play skips the win item and hides the UI.
                m_ResultUI.SetActive ( false );
                EndResultAnime ( );
                yield break;
            }

            // 勝者の番号を設定する
            int winner = m_WinCtrl.SetupWinItemResultCharacter ( GameFlowManager.Instance.ResultInfoList );

            // 勝者がいない
            if ( winner <= 0 )
            {
                // A winner number of zero or less means no winner, so the sequence ends as it does
                // for solo play.
                m_ResultUI.SetActive ( false );
                EndResultAnime ( );
                yield break;
            }

            // 勝利アイテム
            m_WinItemGo.SetActive ( true );

            // 勝利アイテムの演出を開始する
            m_WinCtrl.WinPlay ( );

            // Half a second after the win item starts, the result UI is hidden. Update then
            // detects the end of the win item's animation.
            yield return new WaitForSeconds ( 0.5f );

            // リザルトUI非表示
            m_ResultUI.SetActive ( false );

            // アニメーションの再生終わりを監視する
            m_FinishCheckStart = true;
        }

        /// <summary>
        /// チームマッチリザルト
        /// </summary>
        public void StartTeamMatchResult ()
        {
            // リザルトUIが設定されていなければ何もしない
            if ( null == m_ResultUI ) return;
            // リザルトUI再生
            m_ResultUI.SetActive ( true );
            // アニメーション再生
            m_RootAnim.Play ( "resultRootTeam_mot" );
            // The team result never sets the finish flag here; m_RootAnim is taken from the result UI
            // in SetResultUI.
            if ( m_IsTimeup )
            {
                SoundPlayer.SE ( "SE_SYS_0012" );
            }
            else
            {
                SoundPlayer.SE ( "SE_SYS_0011" );
            }
        }

        /// <summary>
        /// The only place the finish flag is set, reached from the two early exits and from Update.
        /// </summary>
        private void EndResultAnime ( )
        {
            m_IsResultAnmFinish = true;
        }

        /// <summary>
        /// 勝敗結果を変更する
        /// </summary>
        /// <param name="isTimeUp">タイムアップの有無</param>
        public void ChangeBattleEndText ( bool isTimeUp )
        {
            // Exactly one of the two texts stays active.
            if ( isTimeUp )
            {
                m_TimeUpUI.SetActive ( true );
                m_FinishUI.SetActive ( false );
            }
            else
            {
                m_TimeUpUI.SetActive ( false );
                m_FinishUI.SetActive ( true );
            }

            m_IsTimeup = isTimeUp;
        }
    }
}
