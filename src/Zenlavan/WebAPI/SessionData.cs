/*
 * Stores the session IDs and session key as strings that start empty, with a member-wise copy.
 */
using UnityEngine;

using System;

namespace Zenlavan.WebAPI
{
	/// <summary>
	/// セッション情報
	/// </summary>
	[System.Serializable()]
	public sealed class SessionData:ICloneable
	{
		public string session_id = string.Empty;
		public string session_id2 = string.Empty;
		public string session_key = string.Empty;

		#region ICloneable
		/// <summary>
		/// 複製取得
		/// </summary>
		public object Clone()
		{
			// All fields are strings, so this shallow copy shares no state that can change.
			return this.MemberwiseClone();
		}
		#endregion
	}
}
