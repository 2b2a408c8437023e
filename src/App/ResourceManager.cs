using System.Collections;
using UnityEngine;
using Zenlavan;

namespace App
{
	/// <summary>
	/// The battle's resources: loads the battle's parameter tables, then the prefabs the battle makes
	/// copies of (the player character "ChrPref", each bullet model and its dummy, each NPC model,
	/// the tutorial's mannequin and the field item) into the object pools; IsInitialized tells the battle systems they can start. BattleRootDestroy removes the
	/// battle's objects when the scene is left.
	/// </summary>
	public class ResourceManager : LocalSystem<ResourceManager>
	{
		/// <summary>Bundle of the battle's prefabs.</summary>
		public string m_BundleId = "battle/cmn.assetbundle";
		/// <summary>Name (and pool key) of the player character prefab.</summary>
		public string m_ChrPrefabName = "ChrPref";
		public int m_ChrPoolSize = 8;
		public int m_BimPoolSize = 8;
		public int m_NpcPoolSize = 4;
		/// <summary>Name (and pool key) of the tutorial's mannequin prefab.</summary>
		public string m_MannequinPrefabName = "ChrMannequinPref";
		/// <summary>Name (and pool key) of the field item prefab (ItemManager's field items).</summary>
		public string m_FieldItemPrefabName = "FieldItem_01";
		public int m_FieldItemPoolSize = 8;

		private const string LOCALPARAM_BUNDLE = "localparam/data.assetbundle";

		public bool IsInitialized { get; private set; }

		private void Start()
		{
			StartCoroutine(Load());
		}

		private IEnumerator Load()
		{
			// The tables come from the local parameter bundle; without it they stay empty.
			EnhancedEnumerator bundle = ResourceLoader.LoadAssetBundlePPF(LOCALPARAM_BUNDLE);
			while (bundle.MoveNext()) yield return bundle.Current;
			bool hasTables = null != bundle.Current as AssetBundleHandleBase;
			if (!hasTables)
			{
				AppDebug.Debug.LogWarning("ResourceManager: " + LOCALPARAM_BUNDLE + " not found; the battle tables stay empty");
			}
			LocalParamManager param = SingletonGO<LocalParamManager>.GetInstance();
			EnhancedEnumerator[] tables = !hasTables ? new EnhancedEnumerator[0] : new EnhancedEnumerator[]
			{
				param.LoadData<BattleParam>(),
				param.LoadData<BattleAloneParam>(),
				param.LoadData<AttackParam>(),
				param.LoadData<PerRAttackParam>(),
				param.LoadData<BimParam>(),
				param.LoadData<SkillParam>(),
				param.LoadData<ConditionParam>(),
				param.LoadData<EffectiveParam>(),
				param.LoadData<EffectiveRangeParam>(),
				param.LoadData<StaminaActionParam>(),
				param.LoadData<ReliefGoodsParam>(),
				param.LoadData<FieldItemParam>(),
				param.LoadData<BattleItemParam>(),
				param.LoadData<NpcParam>(),
				param.LoadData<EventMessageParam>(),
				param.LoadData<PracticeMsgParam>(),
				param.LoadData<EftMappingParam>(),
				param.LoadData<SndMappingParam>(),
			};
			foreach (EnhancedEnumerator table in tables)
			{
				while (table.MoveNext()) yield return table.Current;
			}

			PoolManager pool = LocalSystem<PoolManager>.Instance;
			if (null == pool)
			{
				pool = gameObject.AddComponent<PoolManager>();
			}
			IEnumerator load = LoadPool(pool, m_ChrPrefabName, m_ChrPrefabName, m_ChrPoolSize);
			while (load.MoveNext()) yield return load.Current;
			foreach (BimParam bim in new LocalParamGetter<BimParam>())
			{
				if (null == bim || string.IsNullOrEmpty(bim.modelName))
				{
					continue;
				}
				load = LoadPool(pool, bim.modelName, bim.modelName, m_BimPoolSize);
				while (load.MoveNext()) yield return load.Current;
				load = LoadPool(pool, bim.modelName + "_dummy", bim.modelName + "_dummy", 1);
				while (load.MoveNext()) yield return load.Current;
			}

			// The NPCs of the solo battle, and the tutorial's mannequin.
			foreach (NpcParam npc in new LocalParamGetter<NpcParam>())
			{
				if (null == npc || string.IsNullOrEmpty(npc.model))
				{
					continue;
				}
				load = LoadPool(pool, npc.model, npc.model, m_NpcPoolSize);
				while (load.MoveNext()) yield return load.Current;
			}
			load = LoadPool(pool, m_MannequinPrefabName, m_MannequinPrefabName, 1);
			while (load.MoveNext()) yield return load.Current;
			load = LoadPool(pool, m_FieldItemPrefabName, m_FieldItemPrefabName, m_FieldItemPoolSize);
			while (load.MoveNext()) yield return load.Current;

			IsInitialized = true;
			AppDebug.DebugLog.PrintNC("ResourceManager initialized");
		}

		private IEnumerator LoadPool(PoolManager pool, string prefabName, string key, int capacity)
		{
			if (pool.Contains(key))
			{
				yield break;
			}
			EnhancedEnumerator loader = ResourceLoader.LoadPrefab(m_BundleId, prefabName, null, false);
			while (loader.MoveNext()) yield return loader.Current;
			AssetBundleAssetObject asset = loader.Current as AssetBundleAssetObject;
			GameObject prefab = null != asset ? asset.Asset as GameObject : null;
			pool.CreatePool(prefab, key, 0, capacity, false, false);
		}

		/// <summary>Removes the battle's objects: the pools and the battle systems themselves.</summary>
		public void BattleRootDestroy()
		{
			if (null != LocalSystem<PoolManager>.Instance)
			{
				LocalSystem<PoolManager>.Instance.Clear();
			}
			Destroy(transform.root.gameObject);
		}
	}
}
