/*
 * Shows the death screen and the tilt-shift blur behind it. Unless the battle is solo,
 * ShowKilledUI fills a panel about the killer (name, rank, style, stage, chips and data) and
 * starts UpdateKillerInfo to refresh rank, chips and data every half second. ShowSelfDeadUI shows
 * the panel for the player's own death. Both turn on the black bars and play the start motion, and
 * HideDeadUI turns off whichever panels were shown, stops the refresh and plays the end motion.
 * Update pushes the public alpha and blur strength to the canvases and to the main camera's blur
 * filter.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace App
{
    public class DeadUICtrl : MonoBehaviour
    {
        /// <summary>
        /// Inspector-assigned references for the killer panel; ShowKilledUI and UpdateKillerInfo
        /// write into these fields.
        /// </summary>
        [System.Serializable]
        public class EnemyDeadUI
        {
            public GameObject m_Parent;
            public Text m_NameText;
            public Image m_Rank;
            public Text m_RankText;
            public Text m_RankTailText;
            public Image m_Style;
            public Text m_ChipCntText;
            public Text m_CDataText;
            public Text m_StageText;
        }


        public List<CanvasGroup> m_ctrlCanvas;
        public NameDPUICtrl m_NameDPUICtrl;

        /// <summary>
        /// Indexed by style in ShowKilledUI; entries 0 to 2 are used, so it needs at least three
        /// sprites.
        /// </summary>
        public Sprite[] styleSprite;

        // 表示開始のためのフィルター透明度
        public float m_CanvasAlpha;
        // 表示開始のためのブラーフィルターの強さ
        public float m_BlurPower;
        // スタート処理中のフラグ
        public bool IsFinishStartAnim { get; set; }
        // ブラーフィルター
        CameraFilterPack_Blur_Tilt_Shift_Hole m_Blur;

        public EnemyDeadUI m_EnemyDeadUI;
        public GameObject m_SelfDeadUI;
        public Animator m_DeadUIAnim;

        public GameObject m_UpDownBlackUI;

        /// <summary>
        /// Record which panels are up, so HideDeadUI only deactivates and stops what was shown.
        /// </summary>
        private bool showEnemyDead, showSelfDead;

        private void Update()
        {
            // Nothing else runs until the main camera carries the blur filter; the lookup is
            // retried every frame.
            if (m_Blur == null)
            {
                getBlur();
                return;
            }
            // Both fields are read every frame. Only values below 1 are written, so once a field
            // reaches 1 or more, the canvases and the blur keep the last value written.
            if (m_CanvasAlpha < 1f)
            {
                for (int i = 0; i < m_ctrlCanvas.Count; ++i)
                {
                    m_ctrlCanvas[i].alpha = m_CanvasAlpha;
                }
            }
            if (m_BlurPower < 1f)
            {
                m_Blur.enabled = true;
                m_Blur.Size = m_BlurPower;
            }
        }
        /// <summary>
        /// Camera.main may be absent for a while; the filter then stays null and Update tries
        /// again.
        /// </summary>
        private void getBlur()
        {
            if (Camera.main)
            {
                m_Blur = Camera.main.gameObject.GetComponent<CameraFilterPack_Blur_Tilt_Shift_Hole>();
            }
        }

        public void ShowKilledUI(CharacterCore killer)
        {
            showEnemyDead = true;

            // In a solo battle the killer panel is skipped, but the bars and the start motion
            // below still play.
            if (!LocalSystem<GameFlowManager>.Instance.IsBattleAlone())
            {
                m_EnemyDeadUI.m_NameText.text = killer.ChrName;

                int rank = LocalSystem<PointManager>.Instance.GetCharaRank(killer.UniqueId);
                // Ranks start at 1, so rank 1 uses sprite 0. The clamp keeps any rank in range:
                // rank 9 with 5 sprites uses the last one, and rank 0 uses the first.
                int rankIdx = Mathf.Clamp(rank - 1, 0, m_NameDPUICtrl.rankingSprite.Length - 1);
                m_EnemyDeadUI.m_Rank.sprite = m_NameDPUICtrl.rankingSprite[rankIdx];
                m_EnemyDeadUI.m_RankText.text = rank.ToString();

                #region 順位
                // Ordinal suffix after the number: 1st, 2nd, 3rd, and "th" for every other rank.
                if (rank == 1)
                {
                    m_EnemyDeadUI.m_RankTailText.text = "st";
                }
                else if (rank == 2)
                {
                    m_EnemyDeadUI.m_RankTailText.text = "nd";
                }
                else if (rank == 3)
                {
                    m_EnemyDeadUI.m_RankTailText.text = "rd";
                }
                else
                {
                    m_EnemyDeadUI.m_RankTailText.text = "th";
                }
                #endregion

                #region Style
                Character chr = killer.gameObject.GetComponent<Character>();
                if (chr)
                {
                    // Deck 1 maps to sprite 2 and deck 2 to sprite 1; deck 3 and any other id map
                    // to sprite 0.
                    int deckId = chr.UserDeckId;
                    switch (deckId)
                    {
                        case 1:
                            m_EnemyDeadUI.m_Style.sprite = styleSprite[2];
                            break;
                        case 2:
                            m_EnemyDeadUI.m_Style.sprite = styleSprite[1];
                            break;
                        case 3:
                            m_EnemyDeadUI.m_Style.sprite = styleSprite[0];
                            break;
                        default:
                            m_EnemyDeadUI.m_Style.sprite = styleSprite[0];
                            break;
                    }
                    // Rich text draws the stage number larger and tinted.
                    m_EnemyDeadUI.m_StageText.text = string.Format("STAGE <size=25><color=#FF7B6CFF>{0}</color></size>", chr.UserStage);
                }
                #endregion

                #region ChipNum
                int chipNum = LocalSystem<PointManager>.Instance.GetDynamicPoint(killer.UniqueId);
                m_EnemyDeadUI.m_ChipCntText.text = string.Format("x <color=#00FF00>{0}</color>", chipNum);
                #endregion

                #region Data
                int dataVal = LocalSystem<PointManager>.Instance.GetDataValue(killer.UniqueId);
                m_EnemyDeadUI.m_CDataText.text = string.Format("x <color=#FFFF00>{0}</color>", dataVal);
                #endregion

                m_EnemyDeadUI.m_Parent.SetActive(true);
                // Refreshes the values that change during the match; name, style and stage stay as
                // set here.
                StartCoroutine(UpdateKillerInfo(killer));
            }
            m_UpDownBlackUI.SetActive(true);
            m_DeadUIAnim.Play("DeadUI_Start_mot");
        }

        public void ShowSelfDeadUI()
        {
            showSelfDead = true;
            m_SelfDeadUI.SetActive(true);
            m_UpDownBlackUI.SetActive(true);
            m_DeadUIAnim.Play("DeadUI_Start_mot");
        }

        public void HideDeadUI()
        {
            if (showEnemyDead)
            {
                // Stops the refresh loop; this ends every coroutine on this component, not only
                // that one.
                StopAllCoroutines();
                m_EnemyDeadUI.m_Parent.SetActive(false);
                showEnemyDead = false;
            }
            if (showSelfDead)
            {
                m_SelfDeadUI.SetActive(false);
                showSelfDead = false;
            }
            m_UpDownBlackUI.SetActive(false);
            // The end motion plays on every call, even if no panel was shown.
            m_DeadUIAnim.Play("DeadUI_end_mot");
        }

        IEnumerator UpdateKillerInfo(CharacterCore killer)
        {
            while (true)
            {
                // Unity's overloaded comparison treats a destroyed killer as null, which ends the
                // loop.
                if (killer == null)
                {
                    yield break;
                }

                int rank = LocalSystem<PointManager>.Instance.GetCharaRank(killer.UniqueId);
                int rankIdx = Mathf.Clamp(rank - 1, 0, m_NameDPUICtrl.rankingSprite.Length - 1);
                m_EnemyDeadUI.m_Rank.sprite = m_NameDPUICtrl.rankingSprite[rankIdx];
                m_EnemyDeadUI.m_RankText.text = rank.ToString();

                #region 順位
                if (rank == 1)
                {
                    m_EnemyDeadUI.m_RankTailText.text = "st";
                }
                else if (rank == 2)
                {
                    m_EnemyDeadUI.m_RankTailText.text = "nd";
                }
                else if (rank == 3)
                {
                    m_EnemyDeadUI.m_RankTailText.text = "rd";
                }
                else
                {
                    m_EnemyDeadUI.m_RankTailText.text = "th";
                }
                #endregion

                #region ChipNum
                int chipNum = LocalSystem<PointManager>.Instance.GetDynamicPoint(killer.UniqueId);
                m_EnemyDeadUI.m_ChipCntText.text = string.Format("x <color=#00FF00>{0}</color>", chipNum);
                #endregion

                #region Data
                int dataVal = LocalSystem<PointManager>.Instance.GetDataValue(killer.UniqueId);
                m_EnemyDeadUI.m_CDataText.text = string.Format("x <color=#FFFF00>{0}</color>", dataVal);
                #endregion

                // Refreshes every half second.
                yield return new WaitForSeconds(0.5f);
            }
        }
    }
}
