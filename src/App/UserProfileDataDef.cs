#pragma warning disable 1591

using System;
using Zenlavan;
using Zenlavan.WebAPI;
using UnityEngine;

namespace App
{
	[Serializable]
	public class UserProfileData
	{
		public string      gameuserId;

		public ulong		userUid;

		public int         stage;

		// 最終ログイン日時
		public DateTimePHP lastLogin;

		public string      nickname;

		// プレイヤーランク/無視
		public int         level;

		public int			btooomPoint;

		public int			watchNum;

		public uint			battleNum;

		public int			rank; // コインランク
		
		public int			prevRank;

		public int			maxRank; // 称号

		public string      gender;    //- ジェンダー      （"M" Or "F"）
		public string      hairColor; //- 髪の色
		public string      skinColor; //- 肌色
		public string      eyeColor;  //- 瞳の色
		/// <summary>
		/// Both parts default to an empty string rather than null when the data omits them.
		/// </summary>
		public string      hairPart = string.Empty;  //- 髪型
		public string      facePart = string.Empty;  //- 顔の表情
		public string      voice;     //- ボイスセレクト
									  // キャラクター構成要素
		public float       bodyScale = 1F;         //- 全体の大きさ
		public float       headScale = 1F;         //- 頭
		public float       breastScale = 1F;       //- 胸
		public float       spineScale = 1F;        //- 背骨
		public float       hipScale = 1F;          //- お尻
		public float       armsScale = 1F;         //- 腕
		public float       legsScale = 1F;         //- 足

		public int         sumCp;

		public int         relation;                        // // 0: 友達, 1: フォロワー, 2: フォロー

		// 装備
		public CostumeData[] costume;

		// ユニット
		public ProfileUnitList skillUnit;

		// 報酬
		public ProfileAwardData[] awardList;

		/// <summary>
		/// UserProfileManager.AddData stamps this field when caching, and Contain compares it
		/// against a one-minute timeout.
		/// </summary>
		public DateTime	   m_UpdateTime;


		private ChrDefine.eGender m_EGender;
		private bool m_EGenderInit;
		/// <summary>
		/// The cached enum and its init flag are passed by ref so the helper can store the parsed
		/// result between calls.
		/// </summary>
		public ChrDefine.eGender EGender{ get{
				return Utility.GetEnumParse<ChrDefine.eGender>(gender, ref m_EGender, ref m_EGenderInit);
			}}

		private UnityEngine.Color m_HairColor;
		private bool m_HairColorInit;

		/// <summary>
		/// Each colour is parsed from its string the same way, with its own cache field and flag.
		/// </summary>
		public Color HairColor
		{
			get
			{
				return Utility.GetColorFromStr(hairColor, ref m_HairColor, ref m_HairColorInit);
			}
		}

		private Color m_SkinColor;
		private bool m_SkinColorInit;
		public Color SkinColor
		{
			get
			{
				return Utility.GetColorFromStr(skinColor, ref m_SkinColor, ref m_SkinColorInit);
			}
		}

		private Color m_EyeColor;
		private bool m_EyeColorInit;
		public Color EyeColor
		{
			get
			{
				return Utility.GetColorFromStr(eyeColor, ref m_EyeColor, ref m_EyeColorInit);
			}
		}
	}

	[Serializable]
	public class ProfileUnitList
	{
		public ProfileUnitData[] skillRole0;
		public ProfileUnitData[] skillRole1;
		public ProfileUnitData[] skillRole2;
		public ProfileUnitData[] skillRole3;
	}

	[Serializable]
	public class ProfileUnitData
	{
		public string masterId;
		public int level;
	}

	[Serializable]
	public class ProfileAwardData
	{
		public int	awardId;
		public int	count;
	}
}
#pragma warning restore 1591
