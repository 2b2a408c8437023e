/*
 * Drives a transform from a source's ground position, mapping the source's world X and Z onto X/Y
 * with zero Z, optionally shifted, mirrored and scaled. The source comes from the inspector, an
 * object-name lookup in Awake, the character manager's main character, or a character ID. A
 * coroutine started in OnEnable does the work: it retries finding the source each frame until it
 * succeeds, rechecks the main character when a timer runs out, and then updates every frame in
 * simple mode or every 0.1 seconds otherwise.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace App
{
    public class TargetPos : MonoBehaviour
    {
        public string m_CharName;
        public Transform m_from;
        public Transform m_to;
        public Transform m_getOffset;
        public bool isSimple = false;
        public bool isLocal = false;
        public bool isRev = false;          //逆
        public bool isMainChr = false;
        /// <summary>
        /// Scale applied to the mapped position; at its default of 0 the computed position is the
        /// origin.
        /// </summary>
        public float m_pow = 0f;

        public int m_useChrID = -1;

        private float m_reGetTimer = 2f;
        private WaitForSeconds m_Wait = new WaitForSeconds(0.1f);

        void Awake()
        {
            // The name lookup here also requires an ID other than -1, so a name alone is not
            // enough.
            if (!m_from && !isMainChr && m_useChrID != -1 && m_CharName != string.Empty)
            {
                GameObject found = GameObject.Find(m_CharName);
                if (found)
                    m_from = found.transform;
            }

            if (!m_to)
                m_to = this.gameObject.transform;
        }

        void OnEnable()
        {
            // Stopping before starting keeps a single UpdateProc loop running when the component
            // is enabled again.
            StopCoroutine("UpdateProc");
            StartCoroutine("UpdateProc");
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
                    // No break: with several main characters the last match wins.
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

        //0.1秒ごとに位置情報更新
        IEnumerator UpdateProc()
        {
            while (true)
            {
                if (isMainChr && m_from == null)
                {
                    getMainChr();
                    yield return null;
                    continue;
                }

                if (isMainChr)
                {
                    // The timer drops by one frame's delta per loop pass; when it runs out and the
                    // held source is no longer the main character, the search is repeated.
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
                    yield return null;
                    continue;
                }

                if (m_from == null)
                {
                    yield return null;
                    continue;
                }

                if (isSimple)
                {
                    // Simple mode copies the world position unchanged each frame, skipping the
                    // offset, mirroring and scale.
                    m_to.transform.position = m_from.transform.position;
                    yield return null;
                    continue;
                }

                float tempPow = 1f;
                if (isRev)
                {
                    tempPow = -1f;
                }


                float xpow = 0;
                float zpow = 0;

                if (m_getOffset)
                {
                    xpow = m_from.position.x + m_getOffset.transform.localPosition.x;
                    // The offset object's local Y shifts the source's Z, matching the X/Z to X/Y
                    // mapping below.
                    zpow = m_from.position.z + m_getOffset.transform.localPosition.y;
                }
                else
                {
                    xpow = m_from.position.x;
                    zpow = m_from.position.z;
                }

                // Worked example: source at (10,0,4), offset local (1,2), isRev on and m_pow 0.5
                // give (11,6,0) times -1 times 0.5, i.e. (-5.5,-3,0).
                if (isLocal)
                    m_to.transform.position = new Vector3(xpow, zpow, 0f) * tempPow * m_pow;

                else
                    m_to.transform.localPosition = new Vector3(xpow, zpow, 0f) * tempPow * m_pow;

                yield return m_Wait;
            }
        }
    }
}
