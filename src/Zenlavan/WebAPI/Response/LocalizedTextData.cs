/*
 * Master data table of localized texts. Lists hold it under its category number, and the entries
 * in textList serve as its records.
 */
namespace Zenlavan.WebAPI.Response
{
	using System;
	using System.Runtime.Serialization;

	/// <summary>
	/// ローカライズテーブル
	/// </summary>
	[Serializable]
	public class LocalizedTextData : MasterDataBase
	{
		public LocalizedTextData()
		{
		}

		[SLua.DoNotToLua]
		public LocalizedTextData(SerializationInfo si, StreamingContext ctx)
			: base(si, ctx)
		{
		}

		public string info;
		public int category;
		public string subcategory;
		public int textNum;
		public LocalizedTextInfo[] textList;

		public override object ListKey
		{
			get 
			{ 
				return this.category; 
			}
		}

		public override MasterDataRecord[] GetRecords()
		{
			// The array is returned as it is. Assigning it to MasterDataRecord[] means
			// LocalizedTextInfo derives from MasterDataRecord.
			return this.textList;
		}
	}
}
