/*
 * Chooses a sound effect and a jingle from the target case's rarity, and does nothing while no
 * case is assigned.
 */
using UnityEngine;
using AppDebug;

using App;

namespace App
{
public class AnimationEventSountCtrl_RareBranch : MonoBehaviour
{
	public OpenCaseCtrl m_TargetCase;

	public void PlaySE_UnitPacker()
	{
		if (m_TargetCase == null)
		{
			return;
		}
		// Rarity below 4 plays the first effect, and 4 or higher plays the second.
		if (m_TargetCase.m_NowRare < 4)
		{
			SoundPlayer.SE( "SE_VAR_0001" );
		}
		else
		{
			SoundPlayer.SE( "SE_VAR_0002" );
		}
	}

	public void PlayBGM_JINGLE()
	{
		if (m_TargetCase == null)
{
return;
}
		// Rarity 5 plays the first jingle and 3 or 4 plays the second; any other rarity plays no
		// jingle.
		if (m_TargetCase.m_NowRare == 5)
		{
			AppDebug.Debug.Log( "PlayBGM_JINGLE5" );
			SoundPlayer.BGM( "BGM_JINGLE_01" );
		}
		else if (m_TargetCase.m_NowRare == 4 || m_TargetCase.m_NowRare == 3)
		{
			AppDebug.Debug.Log( "PlayBGM_JINGLE4" );
			SoundPlayer.BGM( "BGM_JINGLE_00" );
		}
	}
}
}
