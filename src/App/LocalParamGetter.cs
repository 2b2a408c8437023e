using System.Collections;
using System.Collections.Generic;
using Zenlavan;

namespace App
{
	/// <summary>
	/// Reads one table already loaded by LocalParamManager.LoadData&lt;TData&gt;(): rows by index, or all rows.
	/// </summary>
	public class LocalParamGetter<TData> : IEnumerable<TData> where TData : LocalParamBase
	{
		readonly Dictionary<string, LocalParamBase> m_Data;

		public LocalParamGetter()
		{
			m_Data = SingletonGO<LocalParamManager>.GetInstance().GetData<TData>() ?? new Dictionary<string, LocalParamBase>();
		}

		/// <summary>The table was loaded and has rows.</summary>
		public bool HasData { get { return 0 < m_Data.Count; } }

		/// <summary>The row with this index, or null.</summary>
		public TData Get(string index)
		{
			LocalParamBase row;
			return null != index && m_Data.TryGetValue(index, out row) ? row as TData : null;
		}

		public IEnumerator<TData> GetEnumerator()
		{
			foreach (var row in m_Data.Values) yield return row as TData;
		}

		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}
}
