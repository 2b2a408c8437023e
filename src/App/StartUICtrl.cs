/*
 * Drives the pre-battle start screen. It fills the stage, mode, battle time, victory condition and
 * mission texts, shows a waiting announcement, plays the intro animations and then destroys the
 * screen. StartUI must be assigned before SetupInfo, which caches the Animator used by the two
 * Play methods and animEndCheck. While matching, a coroutine rewrites the announcement with the
 * connected player count, and SetAnnounceText replaces or stops it. After the game-start animation
 * finishes, both the screen object and this component are destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace App
{
    public class StartUICtrl : MonoBehaviour
    {
        /// <summary>
        /// Children are looked up by path relative to StartUI, so renaming objects in that
        /// hierarchy silently skips the matching text.
        /// </summary>
        private const string TOP_UI_ROOT_PATH = "00_StartWait/TopUI/";

        private GameObject m_StartUI;
        private Animator m_StartUIAnim;
        private Text m_StageNameText;   // ステージ名
        private Text m_BattleModeText;  // バトルモード

        private GameObject m_MissionGo;
        private Text m_MissionText;
        private Text m_VictoryCondition;
        private Text m_MissionOnTimeText;

        private GameObject m_MissionOffGo;
        private Text m_MissionOffTimeText;

        private Text m_AnnounceText;

        private System.Collections.IEnumerator m_AnnounceCoroutine;

        public GameObject StartUI
        {
            set { m_StartUI = value; }
            get { return m_StartUI; }
        }

        public void SetupInfo(string map,bool isTeamBattle,int time)
        {
            // When StartUI is null nothing is set up and the Animator stays unset, so the Play
            // methods need an earlier call with StartUI assigned.
            if (m_StartUI != null)
            {
                m_StartUIAnim = m_StartUI.GetComponent<Animator>();

                // Each child lookup is checked, so a missing object leaves its text untouched
                // instead of stopping the setup.
                Transform mapText = m_StartUI.transform.FindChild(TOP_UI_ROOT_PATH + "Stage/Text_Stage");
                if (mapText != null)
                {
                    m_StageNameText = mapText.GetComponent<Text>();
                    if (m_StageNameText != null)
                    {
                        // マップ名表示
                        m_StageNameText.text = "マップ名　" + map;
                    }
                }

                Transform mode = m_StartUI.transform.FindChild(TOP_UI_ROOT_PATH + "Mode/Text_Mode");
                if (mode != null)
                {
                    m_BattleModeText = mode.GetComponent<Text>();

                    if (isTeamBattle)
                    {
                        // チーム戦
                        m_BattleModeText.text = "チームバトル";
                    }
                    else
                    {
                        // タイマンバトル
                        m_BattleModeText.text = "ソロバトル";
                    }
                }

                // ミッション
                Transform ms = m_StartUI.transform.FindChild(TOP_UI_ROOT_PATH + "Mission");
                if (ms != null)
                {
                    m_MissionGo = ms.gameObject;

                    // バトルタイム
                    Transform mt = m_MissionGo.transform.FindChild("Text_Time");
                    if (mt != null)
                    {
                        m_MissionOnTimeText = mt.GetComponent<Text>();
                        if (m_MissionOnTimeText != null)
                        {
                            m_MissionOnTimeText.text = "バトルタイム " + time + " 秒";
                        }
                    }

                    // 勝利条件
                    Transform vc = m_MissionGo.transform.FindChild("Text_VictoryCondition");
                    if (vc != null)
                    {
                        m_VictoryCondition = vc.GetComponent<Text>();
                        if (m_VictoryCondition != null)
                        {
                            // The chip count needed to win is read from PointManager at setup time
                            // and is not refreshed later.
                            m_VictoryCondition.text = "勝利条件 : " + string.Format("チップを{0}枚先取", LocalSystem<PointManager>.Instance.WinPoint);
                        }
                    }

                    // ミッション
                    Transform m = m_MissionGo.transform.FindChild("Text_Mission");
                    if (m != null)
                    {
                        m_MissionText = m.GetComponent<Text>();
                        if (m_MissionText != null)
                        {
                            m_MissionText.text = "タイムアップ時：チップ枚数、戦闘不能数、Ｃデータ量により順位が決まる";
                        }
                    }
                }


                // ミッションオフ
                Transform mo = m_StartUI.transform.FindChild(TOP_UI_ROOT_PATH + "Mission_Off");
                if (mo != null)
                {
                    m_MissionOffGo = mo.gameObject;
                    // バトルタイム
                    Transform moTime = m_MissionOffGo.transform.FindChild("Text_Time");
                    if (moTime != null)
                    {
                        m_MissionOffTimeText = moTime.GetComponent<Text>();
                        if (m_MissionOffTimeText != null)
                        {
                            m_MissionOffTimeText.text = "バトルタイム " + time + " 秒";
                        }
                    }
                }

                // アナウンス
                Transform announceObj = m_StartUI.transform.FindChild("00_StartWait/Text");
                if (announceObj != null)
                {
                    m_AnnounceText = announceObj.GetComponent<Text>();
                }

                // Starts the looping player-count announcement before the screen is shown.
                SetAnnounceText(StartUICtrl.AnnounceType.MatchingNow);

                // マップ名表示
                m_StartUI.SetActive(true);
            }
        }

        public void PlayBlackOutStartAnim()
        {
            m_StartUIAnim.Play("battleStart_BlackOut_Start_mot");
        }

        public void PlayGameStartAnim()
        {
            m_StartUIAnim.Play("battleStart_mot");
            // The coroutine is started by name, and it ends by destroying this component, so no
            // Play method can be used afterwards.
            StartCoroutine("animEndCheck");
            SoundPlayer.SE("SE_SYS_0010");
        }

        private IEnumerator animEndCheck()
        {
            // The short wait lets the Animator switch to the new state; otherwise the state read
            // below could still be the previous one.
            yield return new WaitForSeconds(0.1f);
            while (true)
            {
                //0 ベースレイヤーのステートを取ってくる
                AnimatorStateInfo info = m_StartUIAnim.GetCurrentAnimatorStateInfo(0);

                if (info.normalizedTime < 1.0f)
                {
                    yield return null;
                }
                else
                {
                    m_StartUIAnim = null;
                    // Destroy(this) removes only this component, so the screen object is destroyed
                    // separately just before it.
                    Destroy(m_StartUI);
                    Destroy(this);  // このスクリプトもdestroyする
                    break;
                }
            }
        }

        public void SetAnnounceText(AnnounceType type)
        {
            string message = string.Empty;

            // コルーチンが動いていたら停止する
            if (m_AnnounceCoroutine != null)
            {
                // Stopping first keeps a single coroutine writing the announcement text.
                StopCoroutine(m_AnnounceCoroutine);
                m_AnnounceCoroutine = null;
            }

            // ChangeRule and NotMatching have no case, so they only stop the count loop and leave
            // the current text as it is.
            switch (type)
            {
            case AnnounceType.MatchingNow:
                {
                    // マッチング中 ◯人が待機中
                    message = Utility.GetText(1600, "MatchingAnnounce1");
                    m_AnnounceCoroutine = UpdateAnnouceText(message);
                    StartCoroutine(m_AnnounceCoroutine);
                }
                break;
            case AnnounceType.SetupWait:
                {
                    // 〜セットアップ待機中
                    message = Utility.GetText(1600, "MatchingAnnounce2");
                    m_AnnounceText.text = message;
                }
                break;
            }
        }

        /// <summary>
        /// Rewrites the text every half second, replacing {0} in str with the current Photon player
        /// count. It runs until SetAnnounceText stops it or this component is destroyed. A null or
        /// empty str ends it at once without touching the text.
        /// </summary>
        private IEnumerator UpdateAnnouceText(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                yield break;
            }
            while (true)
            {
                int cnt = PhotonNetwork.playerList.Length;
                string message = string.Format(str, cnt);
                m_AnnounceText.text = message;
                yield return new WaitForSeconds(0.5f);
            }
        }

        /// <summary>
        /// アナウンス種別
        /// </summary>
        public enum AnnounceType
        {
            MatchingNow,    // マッチング中
            SetupWait,      // セットアップ待機中
            ChangeRule,     // ルール変更しています 
            NotMatching,    // マッチングしませんでした
        }
    }
}
