/*
 * A serializable holder for a list of environment settings, created empty rather than null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Settings
{
	/// <summary>
	/// 環境クラス
	/// </summary>
	[Serializable]
	public class Environments
	{
		[Tooltip("環境セッティングリスト")]
		public List<EnvironmentSetting> List = new List<EnvironmentSetting>();
	}
}
