/*
 * Displays the main character's C-data gauge as a rounded number and an image fill, and shows a
 * conversion hint once the gauge is full. Update acquires its dependencies one per frame,
 * returning after each one. It first waits for an initialized TimeManager, then the current main
 * character, its score controller and its battle parameters, and only then reads the gauge. When
 * the main character changes, the character and score controller are fetched again.
 */
using UnityEngine;
using UnityEngine.UI;

namespace App
{
    public class SurvivalTimeUICtrl : MonoBehaviour
    {
        public Image m_fillImage;
        public Image m_convfillImage;
        private TimeManager m_TimeManager;
        private Character m_MainChr;
        private ScoreCtrl m_Score;//スコアコントローラ情報

        //---------------------------------------------------------------------------------
        public GameObject m_convertOkObj;              // ゲージMAX以上で変換できることを教えるオブジェクト
        public Animator m_convertOkEft;                // ゲージMAX以上で変換できることを教えるエフェクト

        public Color m_PointOn_color;
        public Color m_PointOff_color;

        //---------------------------------------------------------------------------------
        public Text m_CDataAmount;              // Cデータ
        private int m_CurrentCdata = 0;         // 現在Cデータ
        /// <summary>
        /// Last fill written to the Image, kept so that redundant writes can be skipped.
        /// </summary>
        private float m_CurrentCdataFill = 0.0f;// Cデータゲージ量

        public int DebugChipCount;
        public int DebugCDataCount;

        private void getTimeManager()
        {
            m_TimeManager = LocalSystem<TimeManager>.Instance;
        }

        private void getMainChr()
        {
            GameObject playerChr = CharacterManager.Instance.MainCharacter;
            if (null != playerChr)
            {
                m_MainChr = playerChr.GetComponent<Character>();
            }
        }

        private void getScoreCtrl()
        {
            GameObject playerChr = CharacterManager.Instance.MainCharacter;
            if (null != playerChr)
            {
                // Reads from the cached m_MainChr, which Update has already confirmed before
                // calling this.
                m_Score = m_MainChr.scoreCtrl;
            }
        }

        //---------------------------------------------------------------------------------
        // 初期化
        void Awake()
        {
            // Cデータ量
            m_CDataAmount.text = "0";
            // Both references must be assigned, because Awake writes to them directly.
            m_fillImage.fillAmount = 0.0f;
        }

        //---------------------------------------------------------------------------------
        // 更新
        void Update()
        {
            if (null == LocalSystem<TimeManager>.Instance || !LocalSystem<TimeManager>.Instance.IsInit)
            {
                return;
            }

            if (null == m_TimeManager)
            {
                getTimeManager();
                return;
            }

            // Unity's null check also catches a destroyed character. Clearing m_Score makes the
            // score controller be fetched again for the new character.
            if ( !m_MainChr || m_MainChr.gameObject != CharacterManager.Instance.MainCharacter)
            {
                m_Score = null;
                getMainChr();
                return;
            }

            if (null == m_Score)
            {
                getScoreCtrl();
                return;
            }

            if (null == m_MainChr.GetBattleParam())
            {
                return;
            }
            if (null != m_fillImage)
            {
                // CDATA更新
                float score = m_Score.m_Info.DataGauge;

                // The text changes only when the rounded value does, so 41.2 and 41.4 both show 41
                // without rebuilding the string.
                int rScore = Mathf.RoundToInt(score);

                if (m_CurrentCdata != rScore)
                {
                    m_CurrentCdata = rScore;
                    m_CDataAmount.text = string.Format("{0}", m_CurrentCdata);
                }

                // Cデータゲージ量変更
                float amount = score / (float)m_MainChr.GetBattleParam().cdataGaugeMax;

                // Example: a gauge of 45 with cdataGaugeMax 60 gives 0.75. Changes smaller than
                // 0.0001 are not written.
                if (Mathf.Abs(amount - m_CurrentCdataFill) > 0.0001f)
                {
                    m_CurrentCdataFill = amount;
                    m_fillImage.fillAmount = amount;
                }

                //-------------------------------------
                if (amount < 1.0f)
                {
                    // ゲージMAX以上で変換できることを教えるオブジェクト無効
                    if (m_convertOkObj.activeSelf)
                    {
                        // Acts only while the hint is active, so hiding happens once each time the
                        // gauge drops below full.
                        m_convertOkEft.SetBool("isAction", false);
                        m_convertOkObj.SetActive(false);
                    }
                }
                else
                {
                    // ゲージMAX以上で変換できることを教えるオブジェクト有効
                    if (!m_convertOkObj.activeSelf)
                    {
                        // The hint is shown once the fill reaches 1.0 and hidden below that; on
                        // show the object is activated before its Animator bool is set, and on
                        // hide the bool is cleared first.
                        m_convertOkObj.SetActive(true);
                        m_convertOkEft.SetBool("isAction", true);

                    }
                }
            }
        }
    }
}
