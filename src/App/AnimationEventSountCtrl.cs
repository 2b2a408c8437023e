/*
 * Plays a sound effect chosen by index from m_QueID and keeps its playback handle, which StopSE
 * later stops.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace App
{
public class AnimationEventSountCtrl : MonoBehaviour {

	public List<string> m_QueID;
	private SoundPlayBack m_SoundPlayBack;

	public void PlaySE(int ID)
	{
		m_SoundPlayBack = SoundPlayer.SE(m_QueID[ ID ]);
	}

	public void StopSE()
	{
		m_SoundPlayBack.Stop();
	}
}
}
