using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zenlavan;
using App.Scene;

namespace App
{
	/// <summary>
	/// The player's costume menu (UI_Canvas_Avatar under AvatarMain): a list of the owned costumes of one part
	/// (tabs top / bottom / accessory); a tap on a costume wears it (an accessory worn is taken off again), the
	/// lock button locks the selected costume. The changes are kept here; AvatarMain sends them on leaving.
	/// </summary>
	public class AvatarMenu : CostumeWearMenuBase
	{
		/// <summary>The lock status AvatarMain sends to LockCostume.</summary>
		public const int LOCK_STATUS = 3;

		CharacterCreate m_Chr = null;
		Text m_StatusLock = null;

		/// <summary>The worn costume of each part: (int)ChrDefine.ePart -> costumeId, as chosen here.</summary>
		public Dictionary<int, int> EquipCostumeDic { get; private set; }
		/// <summary>The worn costumes when the menu opened.</summary>
		public Dictionary<int, int> BaseEquipCostumeDic { get; private set; }
		/// <summary>The lock status of each owned costume: costumeId -> status, as chosen here.</summary>
		public Dictionary<int, int> CostumeLockDic { get; private set; }
		/// <summary>The lock statuses when the menu opened.</summary>
		public Dictionary<int, int> BaseCostumeLockDic { get; private set; }

		public AvatarMenu()
		{
			EquipCostumeDic = new Dictionary<int, int>();
			BaseEquipCostumeDic = new Dictionary<int, int>();
			CostumeLockDic = new Dictionary<int, int>();
			BaseCostumeLockDic = new Dictionary<int, int>();
		}

		protected override string ListViewName { get { return "AvatarListView"; } }
		protected override Dictionary<int, int> WornDic { get { return EquipCostumeDic; } }

		/// <summary>The player's model on the Home stage (HomeModel/MainPos).</summary>
		public CharacterCreate GetChrCreate()
		{
			if (null == m_Chr) { m_Chr = Home.FindStageModel<CharacterCreate>("MainPos"); }
			return m_Chr;
		}

		protected override void Awake()
		{
			base.Awake();
			GameObject go = m_UIPartsRoot.FindChildGameObject(LAYOUT + "/Status/Button_Lock");
			if (null != go)
			{
				go.GetComponent<Button>();
				UIUtil.AddEventHandler(go, OnLockButton);
			}
			m_StatusLock = m_UIPartsRoot.FindComponent<Text>(LAYOUT + "/Status/Button_Lock/Text");
		}

		void Start()
		{
			StartCoroutine(setup());
		}

		/// <summary>Reads the worn and owned costumes, then shows the tops.</summary>
		IEnumerator setup()
		{
			var serializer = SingletonGO<UserDataManager>.Instance.GetDataSerializer((uint)(UserDataManager.Type.EQUIP | UserDataManager.Type.COSTUME)).GetEnumerator();
			while (serializer.MoveNext()) { yield return serializer.Current; }

			UDEquip equip = SingletonGO<UserDataManager>.Instance.GetData<UDEquip>();
			readWorn(null != equip ? equip.GetEquipData() : null, BaseEquipCostumeDic);
			CostumeLockDic.Clear();
			BaseCostumeLockDic.Clear();
			UDCostume costume = SingletonGO<UserDataManager>.Instance.GetData<UDCostume>();
			if (null != costume)
			{
				foreach (CostumeData data in costume.GetCostumeList())
				{
					CostumeLockDic[data.costumeId] = data.status;
					BaseCostumeLockDic[data.costumeId] = data.status;
				}
			}
			GetChrCreate();
			CreateListView();
			MenuIN();
			SetupPart(ChrDefine.ePart.TOP);
		}

		/// <summary>A row's worn and lock marks.</summary>
		protected override void updateMarks(ListItem item, CostumeData data)
		{
			base.updateMarks(item, data);
			setMark(item, "Fade/Icon_Lock", isLocked(data.costumeId));
		}

		bool isLocked(int costumeId)
		{
			int status;
			return CostumeLockDic.TryGetValue(costumeId, out status) && status == LOCK_STATUS;
		}

		/// <summary>Locks the selected costume, or takes a lock set here off again.</summary>
		object OnLockButton(GameObject target, object[] cbParams)
		{
			if (m_SelectCostumeId < 0 || !CostumeLockDic.ContainsKey(m_SelectCostumeId)) { return null; }
			SoundPlayer.OK();
			int baseStatus = BaseCostumeLockDic[m_SelectCostumeId];
			CostumeLockDic[m_SelectCostumeId] = isLocked(m_SelectCostumeId) ? (baseStatus == LOCK_STATUS ? 0 : baseStatus) : LOCK_STATUS;
			updateItems();
			UDCostume costume = SingletonGO<UserDataManager>.Instance.GetData<UDCostume>();
			setStatus(null != costume ? costume.GetCostumeFromCostumeId(m_SelectCostumeId) : null);
			return null;
		}

		/// <summary>The status shows this costume's name and lock (null: none).</summary>
		protected override void setStatus(CostumeData data)
		{
			base.setStatus(data);
			if (null != m_StatusLock) { m_StatusLock.text = null == data ? string.Empty : (isLocked(data.costumeId) ? "LOCK" : "UNLOCK"); }
		}
	}
}
