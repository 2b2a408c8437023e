/*
 * Plays one mapped sound effect once, after a set delay. The timer resets on Start and again each
 * time a pool hands the object out, so a reused object plays it again.
 */
using UnityEngine;

namespace App
{
public class AutoSoundCtrl : SoundCtrl, IPoolItem {
	
	[SerializeField, Tooltip("自動再生SEインデックス")]
	private string m_SEIndex;

	[SerializeField, Tooltip("発生ディレイ")]
	private float m_Delay;

	private float m_Timer;
	private bool m_IsEnd;

	void Start()
	{
		Initialize();
	}
	
	void Update()
	{
		if (m_IsEnd)
		{
			return;
		}
		
		// The check comes before the timer is advanced, so a delay of 0 plays the effect on the
		// first Update.
		if (m_Timer >= m_Delay)
		{
			ReqSE(m_SEIndex);
			m_IsEnd = true;
		}
		
		m_Timer += Time.deltaTime;
	}
	
	void Initialize()
	{
		m_Timer = 0;
		m_IsEnd = false;
	}
	
	public void OnPoolInstantiate()
	{
		Initialize();
	}

	public void OnPoolDestroy()
	{
	}
}
}
