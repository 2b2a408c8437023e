/*
 * Builds a shuffled rotation of tip entries for display and forwards start and end requests to a
 * registered TipsView. LoadBuiltInData reads a JSON text asset from Resources, converts it to a
 * TipsParam array on a JobManager task and stores the result as built-in tips; SetTipsParam
 * supplies a second source. SetupTipsData must run after both to merge and shuffle them. Each
 * GetTips call then returns the next entry, wrapping back to the start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Zenlavan;

namespace App
{
	public class TipsManager : SingletonGO<TipsManager>
	{
		/// <summary>
		/// Resources folder and asset name read by _LoadBuiltInData.
		/// </summary>
		private const string BI_PATH = "BITips";
		private const string BI_FILE = "BITipsParam";

		/// <summary>
		/// Optional second source enumerated by SetupTipsData; while it is null, only built-in tips
		/// are shown.
		/// </summary>
		private LocalParamGetter<TipsParam> m_TipsParamRes = null;

		// ビルトイン TIPSデータ
		private List<TipsParam> m_BuiltInTipsList = new List<TipsParam>();

		// 表示用TIPS
		private List<TipsParam> m_DispTipsList = new List<TipsParam>();
		/// <summary>
		/// Next position read by GetTips; the modulo keeps it below the list count, and a rebuild
		/// resets it to 0.
		/// </summary>
		private int             m_DispTipsIndex = 0;

		private TipsView m_TipsView = null;

		#region Public functions
		/*  public functions   */
		public void SetTipsView(TipsView tipsView)
		{
			// The view is what StartTips and EndTips forward to; until it is set they do nothing.
			m_TipsView = tipsView;
		}

		/// <summary>
		/// The view reference is kept, so StartTips and EndTips still reach it after a clear.
		/// </summary>
		public void ClearAll()
		{
			// ビルトインTIPSデータ削除
			m_BuiltInTipsList.Clear();

			m_TipsParamRes = null;

			// Tipsデータ削除
			m_DispTipsList.Clear();

			m_DispTipsIndex = 0;
		}
		/// <summary>
		/// Tipsパラメータ設定
		/// </summary>
		/// <param name="res">Res.</param>
		public void SetTipsParam(LocalParamGetter<TipsParam> res)
		{
			m_TipsParamRes = res;
		}

		public TipsParam GetTips()
		{
			// Returns null until SetupTipsData has produced at least one entry, which also keeps
			// the modulo below from dividing by zero.
			if(m_DispTipsList.Count == 0)
			{
				return null;
			}

			TipsParam tipsParam = m_DispTipsList[m_DispTipsIndex];

			// Wraps round: with 3 entries and index 2, the third entry is returned and the index
			// becomes (2+1)%3 = 0.
			m_DispTipsIndex = (m_DispTipsIndex + 1) % m_DispTipsList.Count;

			return tipsParam;
		}

		/// <summary>
		/// TIPデータの表示用リスト作成
		/// </summary>
		public void SetupTipsData()
		{
			m_DispTipsList.Clear();
			// Resetting here keeps the index in range when the rebuilt list is shorter than the
			// previous one.
			m_DispTipsIndex = 0;

			// ビルトインTIPSは無条件に表示用リストへ
			if(m_BuiltInTipsList.Count > 0)
			{
				m_DispTipsList.AddRange(m_BuiltInTipsList);
			}

			// assetbundleからの読み込みTIPSも無条件に表示用リストへ
			if(m_TipsParamRes != null)
			{
				foreach(var tipsParam in m_TipsParamRes)
				{
					m_DispTipsList.Add(tipsParam);
				}
			}

			// シャッフル
			for(int i=0,iMax = m_DispTipsList.Count;i<iMax;i++)
			{
				var tips = m_DispTipsList[i];
				// Each slot swaps with a random slot anywhere in the list; Random.Range with int
				// bounds excludes the maximum, so randIndex is always between 0 and Count-1.
				int randIndex = UnityEngine.Random.Range(0,m_DispTipsList.Count);
				m_DispTipsList[i] = m_DispTipsList[randIndex];
				m_DispTipsList[randIndex] = tips;
			}
		}

		/// <summary>
		/// ビルトインTIPSデータ読み込み
		/// </summary>
		/// <returns>The built in data.</returns>
		public EnhancedEnumerator LoadBuiltInData()
		{
			return _LoadBuiltInData().AsEnhanced();
		}

		/// <summary>
		/// ビルトインTIPSデータ読み込み
		/// </summary>
		/// <returns>The built in data.</returns>
		private IEnumerator _LoadBuiltInData()
		{
			// リソースからjsonファイル読み込み
			{
				EnhancedEnumerator coroutine = ResourceLoader.LoadAssetFromResources<TextAsset>(BI_PATH, BI_FILE);
				while (coroutine.MoveNext())
				{
					// Each intermediate Current from the loader is passed up to the outer caller.
					yield return coroutine.Current;
				}

				TextAsset data = coroutine.Current as TextAsset;
				
				// A missing asset logs and stops without touching the existing built-in list.
				if (null == data)
				{
					AppDebug.Debug.LogError("{0} not found", BI_FILE);
					yield break;
				}
				
				// JSON から ビルトインTIPSデータへ変換
				JobManager.TaskJsonToObject task = Singleton<JobManager>.GetInstance(true).AddCreateTaskJsonToObject(typeof(TipsParam[]), data.text);
				if(task == null)
				{
					AppDebug.Debug.LogError("{0} can't create task", BI_FILE);
					yield break;
				}
				
				while(!task.IsCompleted)
				{
					yield return new CriticalEnumerator();
				}
				
				TipsParam[] listData = task.Object as TipsParam[];
				// A null result keeps the previous built-in tips; otherwise they are replaced
				// wholesale. SetupTipsData must run again for the change to reach the display
				// list.
				if(listData != null)
				{
					m_BuiltInTipsList.Clear();
					m_BuiltInTipsList.AddRange(listData);
				}
			}
		}

		public static void StartTips()
		{
			// Does nothing when the singleton or its view is not set, so callers need no checks.
			if(null != Instance && null != Instance.m_TipsView)
			{
				Instance.m_TipsView.StartTips();
			}
		}

		public static void EndTips()
		{
			if(null != Instance && null != Instance.m_TipsView)
			{
				Instance.m_TipsView.EndTips();
			}
		}
		#endregion
	}
}
