using UnityEngine;
using Zenlavan;

namespace App
{
	/// <summary>
	/// The battle's cache (BattleCacheSave): what a battle in progress must keep if the app stops
	/// (battle id, room, chips held, awards, illegal-value count). Loaded when the battle starts,
	/// saved on each Save call and cleared when the battle ended normally.
	/// </summary>
	public class BattleCacheManager : LocalSystem<BattleCacheManager>
	{
		private BattleCacheSave m_Cache = new BattleCacheSave();

		public BattleCacheSave Cache { get { return m_Cache; } }

		protected override void Awake()
		{
			base.Awake();
			BattleCacheSave saved = SingletonGO<SaveDataManager>.GetInstance().GetData<BattleCacheSave>();
			if (null != saved)
			{
				m_Cache = saved;
			}
		}

		/// <summary>Writes the cache.</summary>
		public void Save()
		{
			SingletonGO<SaveDataManager>.GetInstance().AddData(m_Cache);
			SingletonGO<SaveDataManager>.GetInstance().Save<BattleCacheSave>().AsStart("BattleCacheSave");
		}

		/// <summary>The battle ended normally: nothing is kept.</summary>
		public void Clear()
		{
			m_Cache = new BattleCacheSave();
			Save();
		}
	}
}
