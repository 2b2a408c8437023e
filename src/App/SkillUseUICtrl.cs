/*
 * Shows a skill-use banner and keeps it beside the main character on screen. goShowUI fills the
 * banner's texts, icons and colors for a skill type, activates the root and restarts its
 * animation. While the root is active, Update projects the character's position into canvas space
 * each frame and moves the root there. End, reached through the child component, hides the root,
 * which stops the following.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using App;

namespace App
{
    public class SkillUseUICtrl : MonoBehaviour
    {
        //---------------------------------------------------------------------------------
        // UI変数
        [SerializeField] // スキル名テキスト
        public Text m_skillName;

        [SerializeField] // スキルLvテキスト
        public Text m_skillLv;

        [SerializeField] // 「スキルを使った」テキスト
        public Text m_skillTitle;

        [SerializeField] // スキルアイコン画像(透明あり)
        public Image m_skillIcon;

        [SerializeField] // スキルアイコン画像(透明なし)
        public Image m_skillIcon_2;

        [SerializeField] // 背面光画像
        public Image m_BGLight;

        [SerializeField] // アイコン背面光画像
        public Image m_IconLight;

        /// <summary>
        /// All six color lists are indexed by the Type passed to goShowUI, so each needs an entry
        /// for every type used.
        /// </summary>
        [SerializeField]
        public List<Color> m_IconColor;   // スキル種類色

        [SerializeField]
        public List<Color> m_Icon2Color;  // スキル2種類色

        [SerializeField]
        public List<Color> m_BGColor;     // 背面光種類色

        [SerializeField]
        public List<Color> m_IconBGColor; // アイコン背面光種類色

        [SerializeField]
        public List<Color> m_TextColor;   // テキスト種類色

        [SerializeField]
        public List<Color> m_TextOtlineColor; // テキスト縁取り色

        //---------------------------------------------------------------------------------
        // 再生位置計算用
        [Header("Position")]
        [SerializeField] // 位置オフセット
        public Vector3 m_Offset = Vector3.zero;

        [SerializeField] // カメラ参照用
        public Camera m_TargetCamera = null;

        [SerializeField] // 親オブジェクト
        public RectTransform m_Root = null;

        //---------------------------------------------------------------------------------
        // メンバー変数
        Vector3 m_ChrPos = Vector3.zero;            // 座標
        RectTransform m_RectTrans;                  // RectTransform
        CharacterCore m_MainChr;                    // メインキャラクター
        /// <summary>
        /// x is the lowest and y the highest local Y the banner may take.
        /// </summary>
        public Vector2 m_PosYRange;                 // 表示位置Yの範囲

        [ContextMenu("SkillUseTest")]
        //---------------------------------------------------------------------------------
        // スキルを使用表示
        public void goShowUI(string skillName, Image skillIcon, int Type, int Lv)
        {
            // スキル名を記録
            m_skillName.text = skillName;

            // Lv記録
            m_skillLv.text = "<size=23>Lv.</size>" + Lv;

            // アイコン記録
            m_skillIcon.sprite = skillIcon.sprite;
            m_skillIcon_2.sprite = skillIcon.sprite;

            // 色変更
            m_skillName.color = m_TextColor[Type];
            m_skillLv.color = m_TextColor[Type];
            m_skillTitle.color = m_TextColor[Type];

            // Each of the three text objects must carry an Outline component, because its effect
            // color is set directly here.
            m_skillName.GetComponent<Outline>().effectColor = m_TextOtlineColor[Type];
            m_skillLv.GetComponent<Outline>().effectColor = m_TextOtlineColor[Type];
            m_skillTitle.GetComponent<Outline>().effectColor = m_TextOtlineColor[Type];


            m_skillIcon.color = m_IconColor[Type];
            m_skillIcon_2.color = m_Icon2Color[Type];
            m_BGLight.color = m_BGColor[Type];
            m_IconLight.color = m_IconBGColor[Type];


            // UI表示
            m_Root.gameObject.SetActive(true);
            // Playing from normalized time 0 on layer 0 restarts the animation even if a previous
            // banner is still mid-play.
            m_Root.gameObject.GetComponent<Animator>().Play("SkillUse", 0, 0.0f);
        }

        //---------------------------------------------------------------------------------
        // 演出終了
        public void End()
        {
            // Hiding the root also makes Update return early, so the banner stops following the
            // character.
            m_Root.gameObject.SetActive(false);
        }

        //---------------------------------------------------------------------------------
        // 初期化
        void Start()
        {
            m_RectTrans = GetComponent<RectTransform>();
        }

        //---------------------------------------------------------------------------------
        // メインキャラ情報取得
        private void getMainChr()
        {
            GameObject playerChr = CharacterManager.Instance.MainCharacter;
            if (null != playerChr)
            {
                m_MainChr = playerChr.GetComponent<CharacterCore>();
            }
        }
        //---------------------------------------------------------------------------------
        // 更新
        void Update()
        {
            // UI非表示
            if (!m_Root.gameObject.activeSelf)
            {
                return;
            }

            if (null == Camera.main || null == CharacterManager.Instance)
            {
                return;
            }

            // キャラ情報再取得
            if (null == m_MainChr)
            {
                // The character is looked up again each frame until found; once cached it is kept
                // until it reads as null.
                getMainChr();
            }

            if (null == m_MainChr)
            {
                return;
            }

            // UIを追従させる
            m_ChrPos = new Vector3(m_MainChr.transform.position.x, m_MainChr.transform.position.y + m_Offset.y, m_MainChr.transform.position.z);
            // The vertical offset was applied above in world units, while the horizontal offset is
            // added later in canvas units.
            Vector3 screenPos = Vector3.zero;
            // 3Dのワールド座標から2Dのスクリーン座標に変換
            screenPos = Camera.main.WorldToScreenPoint(m_ChrPos);
            Vector2 screenPoint = Vector2.zero;
            // The screen point is converted into this object's RectTransform space using
            // m_TargetCamera, which Unity expects to be null for a screen-space overlay canvas.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(m_RectTrans, screenPos, m_TargetCamera, out screenPoint);

            // Y値を一定値で止める
            screenPoint = new Vector2(screenPoint.x, Mathf.Clamp(screenPoint.y, m_PosYRange.x, m_PosYRange.y));

            // Example: with m_PosYRange (-200, 300), a projected Y of 420 is held at 300.
            m_Root.localPosition = new Vector3(screenPoint.x + m_Offset.x, screenPoint.y, 0.0f);
        }
    }
}
