/*
 * Describes one avatar skill record from master data: raw string and int columns as loaded, plus
 * typed properties for the part, gender, two colors, cost type and hidden-parts columns. Each
 * typed property passes its raw field, a cache field and an init flag by ref to a Utility helper,
 * so the parsed value can be kept in the record itself. GetModelIdFromGender picks one of the two
 * model IDs, and PrimaryKey exposes index as the record's key.
 */
using System;
using UnityEngine;

namespace App
{
	/// <summary>アバタースキルのパラメータ</summary>
	[Serializable]
	public class AvatarParam : Zenlavan.WebAPI.Response.MasterDataRecord
	{
		// ※スキルID
		public string index;
		
		// ※名前
		public string avatarName;

		// ※男モデルID
		public string modelIdM;

		// ※女モデルID
		public string modelIdF;

		// ※パーツ
		public string part;

		// ※性別
		public string gender;

		// ※カラー1
		public string color1;

		// ※カラー2
		public string color2;

		// ※残機増減値
		public int cpDefault;

		// ※スキルアイコンファイル名
		public string uiIconName;

		// オクルージョンテクスチャ左右反転有無
		public int occTexFace;

		// ※コストスキル区分
		public int type;

		// ※スキルレアリティ
		public int rarity;

		// 優先度
		public int priority;

		// 獲得報酬金額Minデフォルト
		public int getMinRt;

		//獲得報酬金額Maxデフォルト
		public int getMaxRt;

		// 交換金額デフォルト
		public int exchangeRt;

		// 移動使用可能フラグ
		public int moveFlag;

		// 頭見え服残留パーツフラグ
		public int lookParts;

		// 頭消し服残留パーツフラグ
		public int invisibleParts;

		// 非表示パーツリスト
		public string removeParts;

		// @#$ ValueType型化 @#$ ImportForValueType ---------------------
		// ※パーツ
		private ChrDefine.ePart m_EPart;
		private bool m_EPartInit = false;
		public ChrDefine.ePart EPart
		{
			get
			{
				return Utility.GetEnumParse( this.part, ref this.m_EPart, ref this.m_EPartInit );
			}
		}
		
		// ※性別
		private ChrDefine.eGender m_EGender;
		private bool m_EGenderInit = false;
		public ChrDefine.eGender EGender
		{
			get
			{
				return Utility.GetEnumParse( this.gender, ref this.m_EGender, ref this.m_EGenderInit );
			}
		}
		
		// ※カラー1
		private Color m_Color1;
		private bool m_Color1Init = false;
		/// <summary>
		/// color1 and color2 are stored as strings and turned into UnityEngine.Color values by the
		/// helper, each with its own cache slot.
		/// </summary>
		public Color Color1
		{
			get
			{
				return Utility.GetColorFromStr( this.color1, ref this.m_Color1, ref this.m_Color1Init );
			}
		}
		
		// ※カラー2
		private Color m_Color2;
		private bool m_Color2Init = false;
		public Color Color2
		{
			get
			{
				return Utility.GetColorFromStr( this.color2, ref this.m_Color2, ref this.m_Color2Init );
			}
		}
		
		// ※コストスキル区分
		private ChrDefine.eAvtType m_EType;
		private bool m_ETypeInit = false;
		public ChrDefine.eAvtType EType
		{
			get
			{
				// Unlike the other typed properties, this one is given the int column type rather
				// than a string, so it goes through an int-taking overload of the helper.
				return Utility.GetEnumParse( this.type, ref this.m_EType, ref this.m_ETypeInit );
			}
		}
		
		// 非表示パーツリスト
		private ChrDefine.ePart m_ERemoveParts;
		private bool m_ERemovePartsInit = false;
		public ChrDefine.ePart ERemoveParts
		{
			get
			{
				return Utility.GetEnumParse( this.removeParts, ref this.m_ERemoveParts, ref this.m_ERemovePartsInit );
			}
		}
		// @#$ ValueType型化 @#$ ------------------------------------------
		
		/// <summary>指定された性別のモデルIDを取得する</summary>
		/// <param name="gender">取得したい性別。</param>
		/// <returns>指定された性別に対応するモデルID。</returns>
		public string GetModelIdFromGender( ChrDefine.eGender gender ) {
			// Only FEMALE selects modelIdF; MALE and every other eGender value fall back to
			// modelIdM.
			if( gender == ChrDefine.eGender.FEMALE ) { return this.modelIdF; }
			return this.modelIdM;
		}

		/// <summary>
		/// 重複しないインデックスを返す.
		/// </summary>
		public override object PrimaryKey { get { return index; } }
	}
}
