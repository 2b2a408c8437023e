/*
 * Keeps one in-memory save object per concrete type and moves it to and from storage through
 * SaveDataHelper coroutines. Save registers the object, serializes it with BinaryFormatter into
 * bytes, and passes them with the object's version and crypt key to DataSave. Load builds a
 * default T only to learn its file name and key, reads the stored bytes, deserializes them, and
 * registers whichever object it ends up returning. Both directions derive the same storage name
 * from GetFileName, so that value must stay the same for a given type.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Zenlavan;
using AppDebug;
using DebugLog = AppDebug.DebugLog;

namespace App
{
	public class SaveDataManager : SingletonGO<SaveDataManager>
	{
		/// <summary>
		/// Holds at most one non-null entry per exact runtime type, because AddData replaces a
		/// matching entry instead of appending another.
		/// </summary>
		private List<ISaveDataBase> m_SaveDataList = new List<ISaveDataBase>();

		public void ClearAll()
		{
			m_SaveDataList.Clear();
		}
		public bool Contain<T>() where T : class, ISaveDataBase
		{
			var data = GetData<T>();
			return (null != data);
		}

		/// <summary>
		/// Matches on exact runtime type, so a stored subclass is not found when asking for its
		/// base type; callers receive the result of the entry's Clone cast to T, not the stored
		/// reference.
		/// </summary>
		public T GetData<T>() where T : class, ISaveDataBase
		{
			for (var i = 0; i < m_SaveDataList.Count; i++)
			{
				var saveData = m_SaveDataList[i];
				if (saveData == null)
				{
					continue;
				}

				if (saveData.GetType() == typeof(T))
				{
					return saveData.Clone() as T;
				}
			}

			return null;
		}

		/// <summary>
		/// Replaces the first entry of the same runtime type in place, which keeps list order; only
		/// when none matches is the object appended. GetType is called on newData during the scan.
		/// </summary>
		public void AddData<T>(T newData) where T : class, ISaveDataBase
		{
			for (var i = 0; i < m_SaveDataList.Count; i++)
			{
				var saveData = m_SaveDataList[i];
				if (saveData == null)
				{
					continue;
				}

				if (saveData.GetType() == newData.GetType())
				{
					m_SaveDataList[i] = newData;
					return;
				}
			}

			m_SaveDataList.Add(newData);
		}

		public EnhancedEnumerator Save<T>(T data) where T : class, ISaveDataBase, new()
		{
			if (null == data)
			{
				AppDebug.Debug.LogError("Save Data is null");
				// Callers must handle a null return here instead of an enumerator.
				return null;
			}

			// The object is cached before the write starts, so GetData already returns the new
			// value while the write runs and whatever its outcome.
			AddData<T>(data);

			return _Save<T>(data).AsEnhanced();
		}

		public EnhancedEnumerator Save<T>() where T : class, ISaveDataBase, new()
		{
			// Writes a freshly constructed default T, which also replaces any cached T.
			var data = new T();
			AddData<T>(data);

			return _Save<T>(data).AsEnhanced();
		}
		private IEnumerator _Save<T>(T data) where T : class, ISaveDataBase
		{
			using(var memstm = new MemoryStream()){
				if (!CommonUtility.BinaryFormatterSerialize(memstm, data))
				{
					yield return new EndEnumerator(false);
				}

				string filename = GetDataFileName<T>(data);

				// The helper coroutine is pumped by hand, yielding null once per step; its final
				// Current is wrapped as this coroutine's result.
				EnhancedEnumerator coroutine = SaveDataHelper.DataSave(filename, data.GetVersion(), data.GetCryptKey(), memstm.ToArray());
				while (coroutine.MoveNext())
				{
					yield return null;
				}

				yield return new EndEnumerator(coroutine.Current);
			}
		}

		public EnhancedEnumerator Load<T>() where T : class, ISaveDataBase, new()
		{
			return _Load<T>().AsEnhanced();
		}

		private IEnumerator _Load<T>() where T : class, ISaveDataBase, new()
		{
			T loadClass = new T();

			string filename = GetDataFileName<T>(loadClass);

			// The third argument evaluates to 4,194,304.
			EnhancedEnumerator coroutine = SaveDataHelper.DataLoad(filename, loadClass.GetCryptKey(), 4*1024*1024);
			while (coroutine.MoveNext())
			{
				yield return null;
			}

			var container = coroutine.Current as SaveDataHelper.DataContainer;
			// With no container or no bytes, the default T is registered and returned instead, so
			// every path through this coroutine ends with a non-null object.
			if (null == container || null == container.data)
			{
				AddData<T>(loadClass);
				yield return new EndEnumerator(loadClass);
				yield break;
			}

			using(var memstm = new MemoryStream(container.data)){
				var data = CommonUtility.BinaryFormatterDeserialize(memstm) as T;
					// A failed deserialization or a cast to the wrong type takes the same fallback
					// after logging.
					if (null == data)
				{
					DebugLog.PrintErrorZenlavan("Deserialize error");
					AddData<T>(loadClass);
					yield return new EndEnumerator(loadClass);
					yield break;
				}

				AddData<T>(data);
				yield return new EndEnumerator(data);
			}
		}

		/// <summary>
		/// Encodes GetFileName as UTF-16 bytes, passes them to MakeMD5String and prefixes the
		/// literal shown, so the stored name is a hash rather than the readable file name.
		/// </summary>
		static string GetDataFileName<T>(T loadClass) where T : class, ISaveDataBase
		{
			byte[] fileName = Encoding.Unicode.GetBytes(loadClass.GetFileName());
			string fileNameMd5 = CommonUtility.MakeMD5String(fileName);

			return "<doc>/"+ fileNameMd5;
		}
	}
}
