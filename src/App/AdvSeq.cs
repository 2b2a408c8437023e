/*
 * One script step: a sequence type plus named string parameters. The GetParam overloads read a
 * parameter back as a string, int or float.
 */
using System.Collections.Generic;
using UnityEngine;

namespace App
{
	public class AdvSeq
	{
		public AdvDefine.SeqType m_Type;
		public Dictionary<string, string> m_ParamDic = new Dictionary<string, string>();

		public AdvSeq(AdvDefine.SeqType type, Dictionary<string, string> dic)
		{
			m_Type = type;
			m_ParamDic = dic;
		}

		public void GetParam(string id, out string param)
		{
			if(m_ParamDic.ContainsKey(id) == false)
			{
				param = string.Empty;
				return;
			}

			param = m_ParamDic[id];
		}

		public void GetParam(string id, out int param)
		{
			if(m_ParamDic.ContainsKey(id) == false)
			{
				param = 0;
				return;
			}

			// A present but unparsable value such as "abc" still yields 0, because TryParse sets
			// param to 0 when it fails.
			int.TryParse(m_ParamDic[id], out param);
		}

		public void GetParam(string id, out float param)
		{
			if(m_ParamDic.ContainsKey(id) == false)
			{
				param = 0.0f;
				return;
			}

			float.TryParse(m_ParamDic[id], out param);
		}
	}
}
