/*
 * Stores the account credentials (app ID, user ID, password, secret code, secure token and code)
 * as strings that start empty, with a member-wise copy.
 */
using UnityEngine;

using System;

namespace Zenlavan.WebAPI
{
	/// <summary>
	/// アカウント情報
	/// </summary>
	[System.Serializable()]
	public sealed class AccountData:ICloneable
	{
		public string app_id = string.Empty;
		public string gameuser_id = string.Empty;
		public string password = string.Empty;
		public string secret_code = string.Empty;

		public string secure_token = string.Empty;
		public string code = string.Empty;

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
