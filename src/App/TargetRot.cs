/*
 * Turns a transform to mirror a source's heading, reading the source's Y or Z Euler angle in local
 * or world space and always applying it as a rotation about Z. Small changes are throttled so
 * minor jitter does not rotate the target every frame, while large turns apply at once. The source
 * is found by name, main character or character ID and is retried each frame until found. A debug
 * switch can lock the rotation to identity based on a UI reference and the config manager, and a
 * separate mode simply makes the target look at the source.
 */
using UnityEngine;
using Zenlavan;

namespace App
{
    public class TargetRot : MonoBehaviour
    {
        /// <summary>
        /// Minimum seconds between applied changes smaller than ANG_LIMIT degrees.
        /// </summary>
        private const float INTERVAL = 0.05f;
        /// <summary>
        /// Changes of this many degrees or more bypass the INTERVAL wait.
        /// </summary>
        private const float ANG_LIMIT = 5f;
        public string m_CharName;
        public Transform m_from;
        public Transform m_to;
        public bool isLocal = false;          // ローカル座標に合わせる
        public bool isRev = false;          //逆
        public bool isMainChr = false;
        public bool useZ = false;
        public bool m_ZRotationOnly = false;//Zだけ向く


        public bool isDebugRotStop = false;


        //デバッグ側からだけ止める為に
        public Transform m_rotateMapPram;
        public MapImageSelect m_UIRotParam;

        //振り向き防止
        private float m_targetRotation = 0f;
        private float m_IntervalCount = 0f;
        /// <summary>
        /// Last angle applied to the target, compared against each new reading to decide whether to
        /// update.
        /// </summary>
        private float m_CurrentAng = 0f;

        private float angle;

        public int m_useChrID = -1;

        private float m_reGetTimer = 2f;

        void Start()
        {
            // Only runs the name lookup when an ID other than -1 is also set; with an ID of -1,
            // Update falls back to getName each frame while m_from is empty.
            if (!m_from && !isMainChr && m_useChrID != -1 && m_CharName != string.Empty && GameObject.Find(m_CharName))
                m_from = GameObject.Find(m_CharName).transform;

            if (!m_to)
                m_to = this.gameObject.transform;
        }

        void getMainChr()
        {
            if (null == LocalSystem<CharacterManager>.Instance) { return; }

            for (int i = 0; i < LocalSystem<CharacterManager>.Instance.Characters.Count; i++)
            {
                CharacterCore c = LocalSystem<CharacterManager>.Instance.Characters[i];
                if (null == c) { continue; }
                var isMain = LocalSystem<CharacterManager>.Instance.IsMainChr(c.gameObject);
                if (isMain)
                {
                    m_from = c.transform;
                }
            }
        }


        //IDからキャラクター指定
        public void getIDChr()
        {
            if (null == LocalSystem<CharacterManager>.Instance)
            {
                return;
            }

            if (LocalSystem<CharacterManager>.Instance.GetCharacter(m_useChrID) != null)
            {
                m_from = LocalSystem<CharacterManager>.Instance.GetCharacter(m_useChrID).gameObject.transform;
            }
        }

        void getName()
        {
            if (m_CharName != string.Empty)
                if (GameObject.Find(m_CharName) != null)
                    m_from = GameObject.Find(m_CharName).transform;
        }

        //回転
        void Update()
        {
            // Look-at mode skips every other step, including source acquisition and the debug
            // lock, and keeps the last rotation while the source is inactive.
            if (m_ZRotationOnly)
            {
                if (m_from.gameObject.activeSelf)
                {
                    m_to.transform.LookAt(m_from, Vector3.up);
                }
                return;
            }

            // With the debug lock on, a missing m_UIRotParam resets world rotation, and a config
            // manager reporting map rotation off resets local rotation; in either case nothing
            // else runs that frame.
            if (isDebugRotStop)
            {
                //デバッグ参照系切れたら止める
                if (m_UIRotParam == null)
                {
                    m_to.transform.rotation = Quaternion.identity;
                    return;
                }
                else
                {
                    if (null != SingletonGO<ConfigManager>.Instance)
                        if (!SingletonGO<ConfigManager>.Instance.IsMapRotate())
                        {

                            m_to.transform.localRotation = Quaternion.identity;
                            return;
                        }
                }
            }

            if (isMainChr && m_from == null)
            {
                getMainChr();
                return;
            }

            if (isMainChr)
            {
                // When the timer runs out, the held source is checked and replaced if it is no
                // longer the main character.
                m_reGetTimer -= Time.deltaTime;
                if (m_reGetTimer < 0f)
                {
                    if (!LocalSystem<CharacterManager>.Instance.IsMainChr(m_from.gameObject))
                    {
                        getMainChr();
                    }
                    m_reGetTimer = 2f;
                }
            }
            else if (m_useChrID != -1 && m_from == null)
            {
                getIDChr();
                return;
            }
            else if (m_from == null)
            {
                // Name lookup is the last fallback, used only when neither main-character nor ID
                // mode applies.
                getName();
                return;
            }

            // isRev negates the read angle, e.g. 30 becomes -30.
            float tempPow = 1f;
            if (isRev)
            {
                tempPow = -1f;
            }


            if (isLocal)
            {
                if (useZ)
                {
                    // Mathf.DeltaAngle wraps across 0/360, so current 358 and new 2 count as a
                    // 4-degree change rather than 356.
                    float Ang = m_from.localRotation.eulerAngles.z * tempPow;

                    float delta_angle = Mathf.Abs(Mathf.DeltaAngle(m_CurrentAng, Ang));
                    if (delta_angle < 0.0001f)
                    {
                        return;
                    }

                    // The counter accumulates only while the angle differs; e.g. current 10 and
                    // new 12 (delta 2) waits until 0.05 s have accumulated, while new 20 (delta
                    // 10) is applied on this frame.
                    m_IntervalCount += Time.deltaTime;
                    if (delta_angle < ANG_LIMIT)
                    {
                        if (m_IntervalCount < INTERVAL)
                        {
                            return;
                        }
                        m_IntervalCount = 0f;
                    }

                    m_CurrentAng = Ang;

                    m_to.transform.localRotation = Quaternion.Euler(0, 0, Ang);
                }
                else
                {
                    // The Y heading is written as a Z rotation, the same as in the useZ case.
                    float Ang = m_from.localRotation.eulerAngles.y * tempPow;

                    float delta_angle = Mathf.Abs(Mathf.DeltaAngle(m_CurrentAng, Ang));
                    if (delta_angle < 0.0001f)
                    {
                        return;
                    }

                    m_IntervalCount += Time.deltaTime;
                    if (delta_angle < ANG_LIMIT)
                    {
                        if (m_IntervalCount < INTERVAL)
                        {
                            return;
                        }
                        m_IntervalCount = 0f;
                    }

                    m_CurrentAng = Ang;

                    m_to.transform.localRotation = Quaternion.Euler(0, 0, Ang);
                }
            }
            else
            {
                // The world-space branches repeat the local logic but read and write world
                // rotation.
                if (useZ)
                {
                    float Ang = m_from.rotation.eulerAngles.z * tempPow;

                    float delta_angle = Mathf.Abs(Mathf.DeltaAngle(m_CurrentAng, Ang));
                    if (delta_angle < 0.0001f)
                    {
                        return;
                    }

                    m_IntervalCount += Time.deltaTime;
                    if (delta_angle < ANG_LIMIT)
                    {
                        if (m_IntervalCount < INTERVAL)
                        {
                            return;
                        }
                        m_IntervalCount = 0f;
                    }

                    m_CurrentAng = Ang;

                    m_to.transform.rotation = Quaternion.Euler(0, 0, Ang);
                }
                else
                {
                    float Ang = m_from.rotation.eulerAngles.y * tempPow;

                    float delta_angle = Mathf.Abs(Mathf.DeltaAngle(m_CurrentAng, Ang));
                    if (delta_angle < 0.0001f)
                    {
                        return;
                    }

                    m_IntervalCount += Time.deltaTime;
                    if (delta_angle < ANG_LIMIT)
                    {
                        if (m_IntervalCount < INTERVAL)
                        {
                            return;
                        }
                        m_IntervalCount = 0f;
                    }

                    m_CurrentAng = Ang;

                    m_to.transform.rotation = Quaternion.Euler(0, 0, Ang);
                }
            }
        }
    }
}
