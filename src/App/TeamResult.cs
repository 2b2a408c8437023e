using UnityEngine;
using Zenlavan;

namespace App
{
	/// <summary>
	/// バトル時のチーム結果
	/// </summary>
	public enum TeamResult
	{
		/// <summary>
		/// NONE is 0, so a default-initialized value means unset.
		/// </summary>
		NONE = 0,	// 未設定
		WIN,		// 勝ち
		LOSE,		// 負け
		DRAW		// 引き分け
	}
}
