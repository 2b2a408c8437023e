using System;
using System.Collections.Generic;

namespace App
{
	/// <summary>Names shared by the ADV (visual novel) script data: sequence types, the parameters a sequence keeps, text entries.</summary>
	public static class AdvDefine
	{
		/// <summary>A sequence entry's type, from its "seq" attribute (case ignored); anything unknown is UNDEFINE and is skipped.</summary>
		public enum SeqType
		{
			UNDEFINE = 0,
			LABEL,
		}

		/// <summary>The attributes a sequence entry keeps as its parameters: "name" (a label's name).</summary>
		public static readonly Dictionary<string, SeqType> SeqParamNames = new Dictionary<string, SeqType>
		{
			{ "name", SeqType.LABEL },
		};

		/// <summary>One entry of the text source (a JSON array): its id and its text.</summary>
		[Serializable]
		public class TextSrc
		{
			public string id;
			public string text;
		}
	}
}
