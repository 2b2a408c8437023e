/*
 * Spawns floating point messages from a template under a parent. Each one gets an animation chosen
 * by the point value and text built by message type. Existing windows in m_PointWindow slide down
 * by iTween, and each new window is removed by its own coroutine after about 2.8 seconds.
 * m_PointWindow holds live windows from oldest to newest, and the slide offsets depend on that
 * order.
 */
using UnityEngine;
using System.Text;
using System.Collections;
using System.Collections.Generic;

namespace App
{
    public class ShowPointCtrl : LocalSystem<ShowPointCtrl>
    {
      
        public GameObject m_template;
        public GameObject m_parent;

        public int m_space;
        public float m_space2;

        public enum MsgType
        {
            GetChip,
            GetCData,
            GetItem,
            BimPowerUp,
            StatusRecover,
            AddDamage,
            LostPoint,
            None
        }

        public List<GameObject> m_PointWindow;

        public void ShowPointMessage(string message, int point, MsgType type)
        {
            // ポイント表示
            GameObject go = (GameObject)Instantiate(m_template);
            go.SetActive(true);
            go.transform.SetParent(m_parent.transform);
            go.transform.localPosition = Vector3.zero;
            // Local position is zeroed first so x follows the parent, then world y is set to
            // m_space.
            go.transform.position = new Vector3(go.transform.position.x, m_space, 0);
            go.transform.localScale = Vector3.one;


            const string str = "+";
            var cptmp = go.GetComponent<ShowPointCtrlChild>();
            cptmp.m_Animator.SetBool("isShow", true);

            // The plus sign is kept only for non-negative values. Negative numbers print their own
            // minus, so 10 shows as +10 and -5 as -5.
            var pointstr = str;

         


            // Thresholds: negative plays the minus animation, 50 and up high, 30 to 49 middle, 0
            // to 29 the normal one.
            if (point < 0)
            {
                pointstr = string.Empty;
                cptmp.m_Animator.Play("ShowPointMinusAlpha_mot");
            }
            else if (point >= 50)
            {
                cptmp.m_Animator.Play("ShowPointHighAlpha_mot");
            }
            else if (point >= 30)
            {
                cptmp.m_Animator.Play("ShowPointMiddleAlpha_mot");
            }
            else
            {
                cptmp.m_Animator.Play("showPointAlpha_mot");
            }


            StringBuilder builder = new StringBuilder();
            // LostPoint and None match no case, so their text is empty.
            switch (type)
            {
                case MsgType.GetChip:
                    builder.Append(message);
                    builder.Append(" ");
                    builder.Append(pointstr);
                    builder.Append(point);
                    // Rich-text size tag that draws the unit smaller than the number.
                    builder.Append("<size=18> Chip</size>");
                    break;
                case MsgType.GetCData:
                    builder.Append(message);
                    builder.Append(" ");
                    builder.Append(pointstr);
                    builder.Append(point);
                    builder.Append("<size=18> CData</size>");
                    break;
                case MsgType.GetItem:
                case MsgType.BimPowerUp:
                case MsgType.StatusRecover:
                case MsgType.AddDamage:
                    builder.Append(message);
                    break;
            }

            cptmp.m_text.text = builder.ToString();


            // ウインドウ順番移動
            int latterCount = m_PointWindow.Count;
            foreach (GameObject obj in m_PointWindow)
            {
                // Windows beyond the four newest start hiding but still move and stay in the list
                // until their own coroutine removes them. With six windows, the two oldest hide.
                if (latterCount > 4)
                {
                    obj.GetComponent<ShowPointCtrlChild>().m_Animator.SetBool("isShow", false);

                    iTween.MoveTo(obj, iTween.Hash(
                    "y", m_space - (m_space2 * latterCount),
                    "easeType", "easeOutQuad",
                    "time", 0.3));
                }
                else
                {
                    iTween.MoveTo(obj, iTween.Hash(
                        "y", m_space - (m_space2 * latterCount),
                        "easeType", "easeOutQuad",
                        "time", 0.3));

                }

                latterCount--;
            }

            m_PointWindow.Add(go);
            // Started by name, so it can also be stopped by name.
            StartCoroutine("delCheck", go);
        }


        private IEnumerator delCheck(GameObject go)
        {
            // Shown for 2.5 seconds, then given 0.3 seconds to fade before removal.
            yield return new WaitForSeconds(2.5f);

            // Unity's null check also catches a window that was already destroyed.
            if (go != null)
            {
                 go.GetComponent<ShowPointCtrlChild>().m_Animator.SetBool ( "isShow", false );

                 yield return new WaitForSeconds(0.3f);

                // Removed from the list before Destroy, so later shifts never move a destroyed
                // object.
                m_PointWindow.Remove(go);         
             
                Destroy(go);
            }
        }
    }
}
