/*
 * Exposes two inspector-assigned text assets as strings. An unassigned asset yields an empty
 * string rather than null, which AdvParser's steps treat as no data.
 */
namespace App
{
    using UnityEngine;

    public class AdvSource : MonoBehaviour
    {
        [SerializeField]
        private TextAsset m_TextSource;

        [SerializeField]
        private TextAsset m_SeqSource;

        public string GetTextSource()
        {
            if (null == m_TextSource)
            {
                return string.Empty;
            }

            return m_TextSource.text;
        }

        public string GetSeqSource()
        {
            if (null == m_SeqSource)
            {
                return string.Empty;
            }

            return m_SeqSource.text;
        }
    }
}
