using System.Collections.Generic;
using UnityEngine.UI;

namespace App
{
	/// <summary>
	/// The costume menus that dress a model (AvatarMenu, NavAvatarMenu): a tab lists its part, a tap on a costume
	/// selects it and puts it on (an accessory worn is taken off again), the status shows the selected costume's
	/// name. The worn costumes chosen here are in WornDic; the scene sends them on leaving.
	/// </summary>
	public abstract class CostumeWearMenuBase : CostumeListMenuBase
	{
		/// <summary>The selected costume, -1 for none.</summary>
		protected int m_SelectCostumeId = -1;
		Text m_StatusName = null;

		/// <summary>The worn costume of each part as chosen here: (int)ChrDefine.ePart -> costumeId.</summary>
		protected abstract Dictionary<int, int> WornDic { get; }

		protected override void Awake()
		{
			base.Awake();
			m_StatusName = m_UIPartsRoot.FindComponent<Text>(LAYOUT + "/Status/Text_Name");
		}

		/// <summary>Lists the costumes of this part.</summary>
		public void SetupPart(ChrDefine.ePart part)
		{
			m_SelectCostumeId = -1;
			setStatus(null);
			listCostumes(part);
		}

		protected override void OnSelectTab(ChrDefine.ePart part)
		{
			SetupPart(part);
		}

		/// <summary>A row's worn mark.</summary>
		protected override void updateMarks(ListItem item, CostumeData data)
		{
			setMark(item, "Fade/Icon_E", isWorn(data));
		}

		/// <summary>A tap on a row selects and puts on the costume; a worn accessory is taken off.</summary>
		protected override void OnSelectCostume(CostumeData data)
		{
			SoundPlayer.OK();
			m_SelectCostumeId = data.costumeId;
			ChrDefine.ePart part = partOf(data);
			if (!isWorn(data))
			{
				WornDic[(int)part] = data.costumeId;
			}
			else if (ChrDefine.ePart.ACC == part)
			{
				// Only an accessory can be left off; a top or bottom is always worn.
				WornDic.Remove((int)part);
			}
			updateItems();
			setStatus(data);
		}

		/// <summary>The status shows this costume (null: none).</summary>
		protected virtual void setStatus(CostumeData data)
		{
			if (null != m_StatusName) { m_StatusName.text = null == data ? string.Empty : nameOf(data); }
		}

		/// <summary>Whether this costume is the worn one of its part.</summary>
		protected bool isWorn(CostumeData data)
		{
			int equipId;
			return WornDic.TryGetValue((int)partOf(data), out equipId) && equipId == data.costumeId;
		}

		/// <summary>Fills WornDic and baseDic with the worn costumes read from the user data.</summary>
		protected void readWorn(List<CostumeData> worn, Dictionary<int, int> baseDic)
		{
			WornDic.Clear();
			baseDic.Clear();
			if (null == worn) { return; }
			foreach (CostumeData data in worn)
			{
				WornDic[(int)partOf(data)] = data.costumeId;
				baseDic[(int)partOf(data)] = data.costumeId;
			}
		}

		static ChrDefine.ePart partOf(CostumeData data)
		{
			ChrDefine.ePart part;
			return System.Enum.TryParse(data.part, true, out part) ? part : ChrDefine.ePart.NON;
		}
	}
}
