/*
 * Wraps version JSON, with guarded indexers that return null instead of failing when the data is
 * missing, of the wrong shape, or lacks the index or key. OrthodoxVersionInfo reads an array as
 * client, data and server versions at positions 0, 1 and 2.
 */
using UnityEngine;

using System;

using LitJson;

namespace Zenlavan.WebAPI
{
	/// <summary>
	/// ClientVersion, DataVersion, ServerVersion Information
	/// </summary>
	public class VersionInfo : ICloneable
	{
		/// <summary>
		/// ctor
		/// </summary>
		public VersionInfo(JsonData jd)
		{
			this._info = jd;
		}

		protected JsonData _info;

		/// <summary>
		/// Get value
		/// </summary>
		public JsonData this[int index]
		{
			get
			{
				// For ["1.0","20","3"], index 1 gives "20", while index 3 or -1 gives null; a JSON
				// object also gives null here.
				if (this._info == null || !this._info.IsArray || index < 0 || this._info.Count <= index)
				{
					return null;
				}
				return this._info[index];
			}
		}

		/// <summary>
		/// Get value
		/// </summary>
		public JsonData this[string prop_name]
		{
			get
			{
				var dic = this._info as System.Collections.IDictionary;
				// The null check comes first, so the cast result is used only when _info is set; a
				// missing key gives null instead of throwing.
				if (this._info == null || !_info.IsObject || !dic.Contains(prop_name)) {
					return null;
				}
				return this._info[prop_name];
			}
		}

		#region ICloneable
		/// <summary>
		/// Informationの複製取得
		/// </summary>
		public object Clone()
		{
			// Shallow copy: the clone shares the same JsonData instance.
			return this.MemberwiseClone();
		}
		#endregion
	}

	/// <summary>
	/// Orthodox(production) version information
	/// </summary>
	public class OrthodoxVersionInfo  :VersionInfo
	{
		/// <summary>
		/// ctor
		/// </summary>
		public OrthodoxVersionInfo(JsonData jd) : base(jd) { }

		/// <summary>
		/// Each version reads its array slot as text through JsonData.ToString, or null when the
		/// slot is missing.
		/// </summary>
		public string ClientVersion { get { return this.GetValue(0); } }

		public string DataVersion { get { return this.GetValue(1); } }

		public string ServerVersion { get { return this.GetValue(2); } }

		public string GetValue(int index)
		{
			JsonData value = this[index];
			return value != null ? value.ToString() : null;
		}
	}
}
