/*
 * Makes one transform follow another every frame, copying rotation and position between local
 * spaces or between world spaces, with an optional offset and an option to flatten the source's
 * X/Z onto an X/Y plane. The source comes from the inspector, from an object-name lookup in Awake,
 * or, in main-character mode, from a search in the character manager that repeats each frame until
 * it succeeds. The target defaults to this object's own transform.
 */
using UnityEngine;

namespace App
{
    public class TargetParent : MonoBehaviour
    {
        /// <summary>
        /// Object name looked up once in Awake when m_from is unset and isMainChr is off.
        /// </summary>
        public string m_CharName;
        public Transform m_from;
        public Transform m_to;
        public bool isLocal = false;          //引っ付く
        public bool isLocal_FromOnly = false;
        public bool isRev = false;
        public bool isVector2 = false;
        /// <summary>
        /// Stops rotation copying; together with m_noRot_identity the target's world rotation is
        /// reset to identity each frame instead, otherwise its rotation is left untouched.
        /// </summary>
        public bool m_noRot = false;
        public bool m_noRot_identity = false;

        public bool isMainChr = false;
		public Vector3 m_offset = Vector3.zero;

        void Awake()
        {
            // A name that no object has at Awake time leaves m_from unset.
            if (!m_from && !isMainChr && m_CharName != string.Empty)
            {
                GameObject found = GameObject.Find(m_CharName);
                if (found)
                    m_from = found.transform;
            }

            if (!m_to)
                m_to = this.gameObject.transform;
        }

        void getMainChr()
        {
            for (int i = 0; i < LocalSystem<CharacterManager>.Instance.Characters.Count; i++)
            {
                CharacterCore c = LocalSystem<CharacterManager>.Instance.Characters[i];

                // The loop does not stop at a match, so if several characters report as main, the
                // last one in the list is used.
                var isMain = LocalSystem<CharacterManager>.Instance.IsMainChr(c.gameObject);
                if (isMain)
                {
                    m_from = c.transform;
                }
            }
        }
        //位置
        void Update()
        {
            if (isMainChr && m_from == null)
            {
                // Nothing is copied on the frame the search runs; copying starts on the next frame
                // once m_from is set.
                getMainChr();
                return;
            }

            if (isLocal)
            {
                if (!m_noRot)
                    m_to.transform.localRotation = m_from.localRotation;
                else if (m_noRot_identity)
                    m_to.transform.rotation = Quaternion.identity;


                // Flattened mode maps source X/Z to target X/Y with zero Z, e.g. local (3,1,5)
                // with offset (1,0,2) gives (4,7,0); the non-flattened local copy ignores
                // m_offset.
                if (!isVector2)
                    m_to.transform.localPosition = m_from.localPosition;
                else
                    m_to.transform.localPosition = new Vector3(m_from.localPosition.x + m_offset.x, m_from.localPosition.z + m_offset.z, 0f);
            }
            else
            {
                if (!m_noRot)
                {
                    if (!m_from)
                    {
                        m_to.transform.rotation = Quaternion.identity;
                    }
                    else
                    {
                        m_to.transform.rotation = m_from.rotation;
                    }
                }
                else if (m_noRot_identity)
                    m_to.transform.rotation = Quaternion.identity;

                // Reads the source's world position but writes it as the target's local position,
                // so the result is relative to the target's parent.
                if (isLocal_FromOnly)
                {
                    if (!isVector2)
                        m_to.transform.localPosition = m_from.position + m_offset;
                    else
                        m_to.transform.localPosition = new Vector3(m_from.position.x + m_offset.x, m_from.position.z + m_offset.z, 0f);

                }
                else
                {

                    if (!isVector2)
                    {
                        if (!m_from)
                        {
                            // Without a source, the offset alone becomes the world position.
                            m_to.transform.position = m_offset;
                        }
                        else
                        {
                            m_to.transform.position = m_from.position + m_offset;
                        }
                    }
                    else
                        m_to.transform.position = new Vector3(m_from.position.x + m_offset.x, m_from.position.z + m_offset.z, 0f);
                }
            }
        }
    }
}
