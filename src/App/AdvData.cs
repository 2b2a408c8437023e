/*
 * Stores a whole visual novel's parsed script: label names map to indices into the sequence list,
 * and text ids map to text entries. Lookups return -1 or null when the key is missing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace App
{
	/// <summary>
	/// ビジュアルノベル全体のデータ
	/// </summary>
	public class AdvData
	{
		private Dictionary<string, int> m_LabelDic = new Dictionary<string, int>();
		private List<AdvSeq> m_SeqList = new List<AdvSeq>();
		private Dictionary<string, AdvText> m_TextDic = new Dictionary<string, AdvText>();

		public AdvData()
		{
		}

		public void SetLabelDic(Dictionary<string, int> dic)
		{
			// Keeps the caller's dictionary reference, so later changes made by the caller show
			// here.
			m_LabelDic = dic;
		}

		public void SetSeqList(List<AdvSeq> list)
		{
			m_SeqList = list;
		}

		public void SetTextDic(Dictionary<string, AdvText> dic)
		{
			m_TextDic = dic;
		}

		public List<AdvSeq> GetSeqList()
		{
			return m_SeqList;
		}

		public int GetLabelIndex(string label)
		{
			if(m_LabelDic.ContainsKey(label) == false)
				return -1;

			return m_LabelDic[label];
		}

		public AdvText GetText(string index)
		{
			if(m_TextDic.ContainsKey(index) == false)
				return null;

			return m_TextDic[index];
		}

		public AdvText GetTextEx(string index, params string[] val)
		{
			if(m_TextDic.ContainsKey(index) == false)
				return null;

			// Placeholders in OrgContent take val in order: "{0} won" with "Aki" gives "Aki won".
			// Too few values throws FormatException.
			string str = string.Format(m_TextDic[index].OrgContent, val);
			return AdvText.Create(str);
		}
	}
}
