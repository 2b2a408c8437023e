/*
 * Loads lists of parameter records from JSON text assets and indexes them by key. LoadData loads
 * one asset bundle once and reads the text asset named after the record type. It converts that
 * text on a job and caches the resulting dictionary per type for GetData. LoadBuiltInData does the
 * same from built-in resources but hands the dictionary back through EndEnumerator instead of
 * caching it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Zenlavan;
using AppDebug;

namespace App
{
	public class LocalParamBase
	{
		/// <summary>
		/// The key a record is stored under; when it is empty, the record's position in the list is
		/// used.
		/// </summary>
		public string index;
	}

	public class LocalParamManager : SingletonGO<LocalParamManager>
	{
		/// <summary>
		/// Loaded once and reused for every record type.
		/// </summary>
		AssetBundleHandleBase m_ABHandle;
		Dictionary<Type,Dictionary<string,LocalParamBase>>	m_DataList = new Dictionary<Type, Dictionary<string, LocalParamBase>>();
	
		public void	ClearAll()
		{
			m_DataList.Clear();
			m_ABHandle = null;
		}

		/// <summary>
		/// Returns null with a warning until LoadData has finished for TData.
		/// </summary>
		public Dictionary<string,LocalParamBase> GetData<TData>() where TData : LocalParamBase
		{
			Type type = typeof(TData);
			if( false == m_DataList.ContainsKey(type) )
			{
				Debug.LogWarning("GetData : data not found, " + type.Name);
				return null;
			}
			return m_DataList[type];
		}

		private	EnhancedEnumerator	LoadAssetBundle()
		{
			return _LoadAssetBundle().AsEnhanced();
		}

		private IEnumerator _LoadAssetBundle()
		{
			if( null != m_ABHandle )
			{
				yield break;
			}

			//読み替えはここ
			EnhancedEnumerator coroutine = ResourceLoader.LoadAssetBundlePPF("localparam/data.assetbundle");
			while(coroutine.MoveNext()) yield return coroutine.Current;

			m_ABHandle = coroutine.Current as AssetBundleHandleBase;
			if( null == m_ABHandle )
			{
				Debug.LogError("localparam/data.assetbundle not found");
				yield break;
			}
		}

		public EnhancedEnumerator LoadData<TData>() where TData : LocalParamBase
		{
			return this._LoadData<TData>().AsEnhanced();
		}

		private IEnumerator _LoadData<TData>() where TData : LocalParamBase
		{
			Type type = typeof(TData);

			// Types already loaded are skipped. A failed load leaves no entry, so GetData keeps
			// returning null and a later LoadData call tries again.
			if( false == m_DataList.ContainsKey(type))
			{
				//全部のローカルパラメータのあるアセットバンドルをロード
				EnhancedEnumerator coroutine = LoadAssetBundle();
				while(coroutine.MoveNext()) yield return coroutine.Current;

				Debug.Log("LocalParamLoad : {0}", type.Name);
		
				// The text asset in the bundle has to be named exactly like the record type.
				coroutine = m_ABHandle.LoadAssetAsync<UnityEngine.TextAsset>(type.Name);
				while(coroutine.MoveNext()) yield return coroutine.Current;

				AssetBundleAssetObject assetObj = coroutine.Current as AssetBundleAssetObject;
				if( null == assetObj )
				{
					Debug.LogError("{0} not found", type.Name);
					yield break;
				}

				UnityEngine.TextAsset asset = assetObj.Asset as UnityEngine.TextAsset;
				if( null == asset )
				{
					Debug.LogError("{0} not found", type.Name);
					yield break;
				}

				// The JSON text is parsed as an array of TData on the job manager.
				var task = JobManager.GetInstance(true).AddCreateTaskJsonToObject( typeof(TData[]) , asset.text );
				if( null == task )
				{
					Debug.LogError("{0} can't create task", type.Name);
					yield break;
				}

				while( false == task.IsCompleted )
				{
					yield return new CriticalEnumerator();
				}

				TData[] listData = task.Object as TData[];
				uint	count = 0;
				Dictionary<string,LocalParamBase> dict = new Dictionary<string, LocalParamBase>();
				for (int i = 0; i < listData.Length; ++i)
				{
					TData prm = listData[i];

					// The position counter moves on for every record, keyed or not: records
					// [{index:"a"}, {}, {}] get the keys "a", "1" and "2". A repeated key
					// overwrites the earlier record.
					string index = count.ToString();
					++count;
					if( false == String.IsNullOrEmpty(prm.index))
					{
						index = prm.index;
					}
					dict[index] = prm;
				}
				m_DataList[type] = dict;
			}
		}


		/// <summary>
		/// ローカルパラメータの読み込み
		/// リソース上の平文データ限定
		/// </summary>
		/// <param name="path"></param>
		/// <param name="assetName"></param>
		/// <returns></returns>
		public static EnhancedEnumerator LoadBuiltInData<TData>(string path, string assetName) where TData : LocalParamBase
		{
			return _LoadBuiltInData<TData>(path, assetName).AsEnhanced();
		}

		private static IEnumerator _LoadBuiltInData<TData>(string path, string assetName) where TData : LocalParamBase
		{
			EnhancedEnumerator coroutine = ResourceLoader.LoadAssetFromResources<UnityEngine.TextAsset>(path, assetName);
			while(coroutine.MoveNext()) yield return coroutine.Current;

			UnityEngine.TextAsset asset = coroutine.Current as UnityEngine.TextAsset;
			if (null == asset)
			{
				Debug.LogError("{0} not found", assetName);
				// A null EndEnumerator value marks failure to callers of LoadBuiltInData.
				yield return new EndEnumerator( null );
				yield break;
			}

			var task = JobManager.GetInstance(true).AddCreateTaskJsonToObject(typeof(TData[]), asset.text);
			if (null == task)
			{
				Debug.LogError("{0} can't create task", assetName);
				yield return new EndEnumerator(null);
				yield break;
			}

			while (false == task.IsCompleted)
			{
				yield return new CriticalEnumerator();
			}

			TData[] listData = task.Object as TData[];
			uint count = 0;
			Dictionary<string, LocalParamBase> dict = new Dictionary<string, LocalParamBase>();
			for (int i = 0; i < listData.Length; ++i)
			{
				TData prm = listData[i];

				string index = count.ToString();
				++count;
				if (false == String.IsNullOrEmpty(prm.index))
				{
					index = prm.index;
				}
				dict[index] = prm;
			}

			// Unlike _LoadData, nothing is cached here; the caller keeps the returned dictionary.
			yield return new EndEnumerator(dict);
		}
	}
}
