/*
 * Serializable data record for one avatar item: display values, two colors, slot, equip, gender
 * and hide-part categories; it holds no logic.
 */
using UnityEngine;
using System;

namespace App
{
	[System.Serializable]
	public class CheckAvater
	{
		public GameObject m_SetAvater;
		public bool m_isNew;
		public string m_Name;
		public int m_StarCount;
		public int m_CP;
		public ChrDefine.ePart m_Part;
		public Color m_Color1;
		public Color m_Color2;
		/// <summary>
		/// Unity saves enum fields by numeric value, so reordering members changes stored data.
		/// </summary>
		public enum ItemSetType{
			Hair,
			Head,
			Neck,
			Top,
			LArm,
			RArm,
			LWaist,
			RWaist,
			Bottom,
			Back,
			Frag,
		}
		public ItemSetType m_ItemSetType;
		public enum EquipType{
			Top,
			Bottom,
			Acc,
		}
		public EquipType m_EquipType;
		public enum GenderType
		{
			CmnMale,
			CmnFemale,
			Male,
			Female,
		}
		public GenderType m_GenderType;
		public enum HidePartType
		{
			None,
			Head,
			Top,
			Bottom,
		}
		public HidePartType m_HidePartType;
		/// <summary>
		/// Starts null until assigned; readers must handle null.
		/// </summary>
		public Texture2D m_LoadedTex = null;
		public int m_Level = 0;
	}
}
