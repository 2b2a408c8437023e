/*
 * Base component that turns a mapped sound-effect index, or a voice index plus a voice id, into a
 * CRI cue and plays it through a CriAtomSource with 3D positioning on. Every failure path returns
 * a new empty SoundPlayBack instead of null.
 */
using UnityEngine;

namespace App
{
public class SoundCtrl : MonoBehaviour
{
    private CriAtomSource m_AtmSrcSE;
    private CriAtomSource m_AtmSrcVoice;

#region SEマッピングデータ取得

    /// <summary>
    /// Created lazily and created again on each request while it reports no data, so a table that
    /// becomes available later is picked up.
    /// </summary>
    private LocalParamGetter<SndMappingParam> m_SndMapper = null;

#endregion

#region SE再生

    /// <summary>
    /// SE再生要求
    /// </summary>
    /// <returns>再生バック</returns>
    public SoundPlayBack ReqSE(string index)
    {
        if (string.IsNullOrEmpty(index)) return new SoundPlayBack();

        if (m_SndMapper == null || !m_SndMapper.HasData)
        {
            m_SndMapper = new LocalParamGetter<SndMappingParam>();
        }

        if (m_SndMapper == null) return new SoundPlayBack();

        if (!m_SndMapper.HasData)
        {
            AppDebug.Debug.LogWarning("ReqSE sndMapper can't get : {0}", index);
            return new SoundPlayBack();
        }

        SndMappingParam dat = m_SndMapper.Get(index);

        if (dat == null)
        {
            AppDebug.Debug.LogWarning("ReqSE index not found : {0}", index);
            return new SoundPlayBack();
        }

        // Both source fields end up holding the same CriAtomSource, because whichever request
        // comes second finds the component the first one got or added.
        if (null == m_AtmSrcSE)
        {
            m_AtmSrcSE = this.gameObject.GetComponent<CriAtomSource>();
            if (null == m_AtmSrcSE)
            {
                m_AtmSrcSE = this.gameObject.AddComponent<CriAtomSource>();
            }
            
            m_AtmSrcSE.use3dPositioning = true;
        }

        return SoundPlayer.Play(dat.cueName, m_AtmSrcSE);
    }

    /// <summary>
    /// Voice再生要求
    /// </summary>
    /// <returns>再生バック</returns>
    public SoundPlayBack ReqVoice(string index, string voiceId)
    {
        if (string.IsNullOrEmpty(index) || string.IsNullOrEmpty(voiceId)) return new SoundPlayBack();

        if (null == m_AtmSrcVoice)
        {
            m_AtmSrcVoice = this.gameObject.GetComponent<CriAtomSource>();
            if (null == m_AtmSrcVoice)
            {
                m_AtmSrcVoice = this.gameObject.AddComponent<CriAtomSource>();
            }
            
            m_AtmSrcVoice.use3dPositioning = true;
        }

        // Voice cues skip the mapping table: voiceId "M_03" with index "12" gives cue "M_03_12".
        string cuename = string.Format("{0}_{1}", voiceId, index);

        return SoundPlayer.Play(cuename, m_AtmSrcVoice);
    }
    
#endregion
}
}
