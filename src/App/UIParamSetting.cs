/*
 * Serializable settings groups edited in the inspector: one holds a UI effect object, a check
 * range defaulting to 0 to 1, and two colours; the other holds a single colour.
 */
using UnityEngine;

namespace App
{
	[System.Serializable]
	public class UIPramSetting
	{
		public GameObject		UIEffect		= null;
		public Vector2			CheckRange		= new Vector2( 0f, 1f );
		public Color			UIColor			= Color.white;
		public Color			UIColorFrame	= Color.white;
	}

	[System.Serializable]
	public class UIPramSettingLife
	{
		public Color			UIColor			= Color.white;
	}
}
