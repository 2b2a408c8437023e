using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenlavan;
using App.Scene;

namespace App
{
	/// <summary>
	/// The navigator's costume menu (UI_Canvas_Avatar under NavAvatarMain): a list of the navigator's costumes of
	/// one part (tabs top / bottom / accessory); a tap on a costume puts it on (an accessory worn is taken off
	/// again). The changes are kept here; NavAvatarMain sends them on leaving.
	/// </summary>
	public class NavAvatarMenu : CostumeWearMenuBase
	{
		CharacterNav m_Chr = null;

		/// <summary>The worn costume of each part: (int)ChrDefine.ePart -> costumeId, as chosen here.</summary>
		public Dictionary<int, int> m_EquipCostumeDic = new Dictionary<int, int>();
		/// <summary>The worn costumes when the menu opened.</summary>
		public Dictionary<int, int> m_BaseEquipCostumeDic = new Dictionary<int, int>();

		protected override string ListViewName { get { return "NavAvatarListView"; } }
		protected override Dictionary<int, int> WornDic { get { return m_EquipCostumeDic; } }

		/// <summary>The navigator's model on the Home stage (HomeModel/NavPos).</summary>
		public CharacterNav GetChrNav()
		{
			if (null == m_Chr) { m_Chr = Home.FindStageModel<CharacterNav>("NavPos"); }
			return m_Chr;
		}

		/// <summary>Reads the navigator's worn costumes (the base to compare with on leaving).</summary>
		void Start()
		{
			StartCoroutine(readEquip());
		}

		IEnumerator readEquip()
		{
			var serializer = SingletonGO<UserDataManager>.Instance.GetDataSerializer((uint)(E_UD_UPDATE.FLG_NAV_EQUIP | E_UD_UPDATE.FLG_NAV_COSTUME)).GetEnumerator();
			while (serializer.MoveNext()) { yield return serializer.Current; }
			UDNavEquip equip = SingletonGO<UserDataManager>.Instance.GetData<UDNavEquip>();
			readWorn(null != equip ? equip.GetNavEquipData() : null, m_BaseEquipCostumeDic);
			GetChrNav();
			// The list shown before the costumes were read is listed again.
			ChrDefine.ePart part = m_CurrentPart;
			m_CurrentPart = ChrDefine.ePart.NON;
			if (ChrDefine.ePart.NON != part) { SetupPart(part); }
		}

		/// <summary>Shows the tops.</summary>
		public void SetupTop()
		{
			SetupPart(ChrDefine.ePart.TOP);
		}

		/// <summary>The navigator's costumes of this part.</summary>
		protected override List<CostumeData> GetCostumes(ChrDefine.ePart part)
		{
			UDNavCostume costume = SingletonGO<UserDataManager>.Instance.GetData<UDNavCostume>();
			return null != costume ? costume.GetNavCostumeData(part) : null;
		}
	}
}
