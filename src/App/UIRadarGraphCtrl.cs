/*
 * Shapes a radar graph. Each element model sits on its local Z at its m_GraphPow value times 50.
 * The center object moves to the average element position, and each constraint object is aimed at
 * its target, then turned by a yaw offset. When m_UpdateMove is on, Update sets the positions
 * directly and recomputes every frame. When it is off, paramChange tweens the elements over 0.35
 * seconds, and Update recomputes only when an element's world Z has changed. ExecuteInEditMode
 * makes this run in the editor as well.
 */
using UnityEngine;
using System.Collections.Generic;

namespace App
{
    [ExecuteInEditMode]
    public class UIRadarGraphCtrl : MonoBehaviour
    {

        [System.Serializable]
        public class GraphElementPram
        {
            /// <summary>
            /// m_ElementChengeCheck holds the last world Z seen for the element; Awake sets it to
            /// -1 so the first Update usually sees a change.
            /// </summary>
            public GameObject m_ElementModel;
            public float m_ElementChengeCheck;
            public Animator m_TextAnim;
            /// <summary>
            /// Passed each frame as the text animator's Amount integer.
            /// </summary>
            public int m_UpDownCheck;
        }

        [System.Serializable]
        public class GraphAinConstrain
        {
            public Transform m_SelfTrans;
            public Transform m_TargetTrans;
            public float m_offset;
        }

        public bool m_UpdateMove;
        public List<GraphAinConstrain> m_GraphAinConstrain;
        public List<GraphElementPram> m_GraphElementPram;

        /// <summary>
        /// Unity applies Range to each list element. A value of 1 places an element at local z 50,
        /// and -1 places it at -50.
        /// </summary>
        [Range(-1f, 2f)]
        public List<float> m_GraphPow;
        public Transform m_CenterObj;
        public Transform m_RootObj;
        private bool m_GoCheck;

        [ContextMenu("paramChange")]
        public void paramChange()
        {
            // Does nothing in m_UpdateMove mode, because Update already places the elements
            // directly.
            if (m_UpdateMove)
            {
                return;
            }
            for (int i = 0; i < m_GraphElementPram.Count; i++)
            {
                if (i < m_GraphPow.Count)
                {
                    iTween.MoveTo(m_GraphElementPram[i].m_ElementModel, iTween.Hash("position", new Vector3(0, 0, m_GraphPow[i] * 50), "time", 0.35f , "isLocal" , true , "easeType" , iTween.EaseType.easeInOutQuad));
                }
            }
            // Recomputes once right away; the change check in Update keeps the center and
            // constraints following while the tweens run.
            ConstrainChange();
        }

        void Awake()
        {
            for (int i = 0; i < m_GraphElementPram.Count; i++)
            {
                m_GraphElementPram[i].m_ElementChengeCheck = -1;
            }
        }

        void TextCheck()
        {
            for (int i = 0; i < m_GraphElementPram.Count; i++)
            {
                if (m_GraphElementPram[i].m_TextAnim != null)
                {
                    m_GraphElementPram[i].m_TextAnim.SetInteger("Amount", m_GraphElementPram[i].m_UpDownCheck);
                }
            }
        }

        void ConstrainChange()
        {
            Vector3 posAll = Vector3.zero;
            for (int i = 0; i < m_GraphElementPram.Count; i++)
            {
                if (i < m_GraphPow.Count)
                {
                    if (m_UpdateMove)
                    {
                        m_GraphElementPram[i].m_ElementModel.transform.localPosition = new Vector3(0, 0, m_GraphPow[i] * 50);
                    }
                    // Example: elements at world z 30, 60 and 0 put the center at z 30.
                    posAll += m_GraphElementPram[i].m_ElementModel.transform.position;
                }
            }
            m_CenterObj.position = new Vector3(posAll.x / m_GraphElementPram.Count, posAll.y / m_GraphElementPram.Count, posAll.z / m_GraphElementPram.Count);

            for (int i = 0; i < m_GraphAinConstrain.Count; i++)
            {
                // Aims with Vector3.forward as the up direction, then adds m_offset degrees to the
                // local Y angle.
                m_GraphAinConstrain[i].m_SelfTrans.LookAt(m_GraphAinConstrain[i].m_TargetTrans.transform.position, Vector3.forward);
                m_GraphAinConstrain[i].m_SelfTrans.localRotation = Quaternion.Euler(m_GraphAinConstrain[i].m_SelfTrans.localRotation.eulerAngles.x, m_GraphAinConstrain[i].m_SelfTrans.localRotation.eulerAngles.y + m_GraphAinConstrain[i].m_offset, m_GraphAinConstrain[i].m_SelfTrans.localRotation.eulerAngles.z);
            }
        }

        // Update is called once per frame
        void Update()
        {
            TextCheck();
            if (m_UpdateMove == false)
            {
                m_GoCheck = false;
                for (int i = 0; i < m_GraphElementPram.Count; i++)
                {
                    // An exact float comparison, so any movement in world Z triggers a recompute.
                    if (m_GraphElementPram[i].m_ElementModel.transform.position.z != m_GraphElementPram[i].m_ElementChengeCheck)
                    {
                        m_GraphElementPram[i].m_ElementChengeCheck = m_GraphElementPram[i].m_ElementModel.transform.position.z;
                        m_GoCheck = true;
                    }
                }
                if (m_GoCheck == false)
                {
                    return;
                }
            }
            ConstrainChange();
        }
    }
}
