using System;
using System.Collections.Generic;
using UnityEngine;
using Zenlavan;
using App.WebAPI;

namespace App
{
	/// <summary>
	/// Appearance of one avatar: gender, nine part slots (0 hair, 1 face, 2 top, 3 bottom, 4-8 accessories), scales and colours.
	/// </summary>
	[Serializable]
	public class ChrTemplateData
	{
		public string m_Name;
		public string m_ParamTemp;
		public ChrDefine.eGender m_Gender;

		public string m_Parts1, m_Parts2, m_Parts3, m_Parts4, m_Parts5, m_Parts6, m_Parts7, m_Parts8, m_Parts9;
		public ChrDefine.ePart m_PartsKind1, m_PartsKind2, m_PartsKind3, m_PartsKind4, m_PartsKind5, m_PartsKind6, m_PartsKind7, m_PartsKind8, m_PartsKind9;
		public ChrDefine.ePart m_RemoveParts1, m_RemoveParts2, m_RemoveParts3, m_RemoveParts4, m_RemoveParts5, m_RemoveParts6, m_RemoveParts7, m_RemoveParts8, m_RemoveParts9;

		public float m_Scale = 1f, m_ScaleHead = 1f, m_ScaleBreast = 1f, m_ScaleSpine = 1f, m_ScaleHip = 1f, m_ScaleArms = 1f, m_ScaleLegs = 1f;

		public Color m_ColHair1 = Color.white, m_ColSkin1 = Color.white, m_ColEye1 = Color.white;
		public Color m_ColTop1 = Color.white, m_ColTop2 = Color.white, m_ColBottom1 = Color.white, m_ColBottom2 = Color.white;
		public Color m_ColAcces1_1 = Color.white, m_ColAcces1_2 = Color.white, m_ColAcces2_1 = Color.white, m_ColAcces2_2 = Color.white;
		public Color m_ColAcces3_1 = Color.white, m_ColAcces3_2 = Color.white, m_ColAcces4_1 = Color.white, m_ColAcces4_2 = Color.white;
		public Color m_ColAcces5_1 = Color.white, m_ColAcces5_2 = Color.white;

		/// <summary>The nine part slots as requests, in slot order (empty slots included).</summary>
		public ChrPartsRequest[] GetPartsList()
		{
			string[] names = { m_Parts1, m_Parts2, m_Parts3, m_Parts4, m_Parts5, m_Parts6, m_Parts7, m_Parts8, m_Parts9 };
			ChrDefine.ePart[] kinds = { m_PartsKind1, m_PartsKind2, m_PartsKind3, m_PartsKind4, m_PartsKind5, m_PartsKind6, m_PartsKind7, m_PartsKind8, m_PartsKind9 };
			ChrDefine.ePart[] removes = { m_RemoveParts1, m_RemoveParts2, m_RemoveParts3, m_RemoveParts4, m_RemoveParts5, m_RemoveParts6, m_RemoveParts7, m_RemoveParts8, m_RemoveParts9 };
			var list = new ChrPartsRequest[names.Length];
			for( int i = 0; i < names.Length; ++i )
			{
				// Null names become empty strings. The result always has nine entries, including
				// unused slots.
				list[i] = new ChrPartsRequest { m_Name = names[i] ?? string.Empty, m_Kind = kinds[i], m_RemoveParts = removes[i] };
			}
			return list;
		}

		/// <summary>Number of slots that name a model.</summary>
		public int GetValidPartsNum()
		{
			int n = 0;
			foreach( var p in GetPartsList() )
			{
				if( !string.IsNullOrEmpty( p.m_Name ) ) ++n;
			}
			return n;
		}

		/// <summary>
		/// A slot number outside 0-8 changes nothing.
		/// </summary>
		void SetPart( int no, string name, ChrDefine.ePart kind, ChrDefine.ePart remove )
		{
			switch( no )
			{
			case 0: m_Parts1 = name; m_PartsKind1 = kind; m_RemoveParts1 = remove; break;
			case 1: m_Parts2 = name; m_PartsKind2 = kind; m_RemoveParts2 = remove; break;
			case 2: m_Parts3 = name; m_PartsKind3 = kind; m_RemoveParts3 = remove; break;
			case 3: m_Parts4 = name; m_PartsKind4 = kind; m_RemoveParts4 = remove; break;
			case 4: m_Parts5 = name; m_PartsKind5 = kind; m_RemoveParts5 = remove; break;
			case 5: m_Parts6 = name; m_PartsKind6 = kind; m_RemoveParts6 = remove; break;
			case 6: m_Parts7 = name; m_PartsKind7 = kind; m_RemoveParts7 = remove; break;
			case 7: m_Parts8 = name; m_PartsKind8 = kind; m_RemoveParts8 = remove; break;
			case 8: m_Parts9 = name; m_PartsKind9 = kind; m_RemoveParts9 = remove; break;
			}
		}

		void SetAccesColor( int no, Color c1, Color c2 )
		{
			switch( no )
			{
			case 0: m_ColAcces1_1 = c1; m_ColAcces1_2 = c2; break;
			case 1: m_ColAcces2_1 = c1; m_ColAcces2_2 = c2; break;
			case 2: m_ColAcces3_1 = c1; m_ColAcces3_2 = c2; break;
			case 3: m_ColAcces4_1 = c1; m_ColAcces4_2 = c2; break;
			case 4: m_ColAcces5_1 = c1; m_ColAcces5_2 = c2; break;
			}
		}

		/// <summary>Body settings (gender, hair, face, scales, colours) from the appearance api data.</summary>
		void SetAppearance( ChrDefine.eGender gender, string hair, string face, float[] scales, Color hairCol, Color skinCol, Color eyeCol )
		{
			m_Gender = gender;
			SetPart( 0, hair, ChrDefine.ePart.HAR, ChrDefine.ePart.NON );
			SetPart( 1, face, ChrDefine.ePart.FAC, ChrDefine.ePart.NON );
			// scales needs at least seven values, in the order body, head, breast, spine, hip,
			// arms, legs.
			m_Scale = scales[0]; m_ScaleHead = scales[1]; m_ScaleBreast = scales[2]; m_ScaleSpine = scales[3];
			m_ScaleHip = scales[4]; m_ScaleArms = scales[5]; m_ScaleLegs = scales[6];
			m_ColHair1 = hairCol; m_ColSkin1 = skinCol; m_ColEye1 = eyeCol;
		}

		static void SetAppearance( ChrTemplateData temp, API_GetAppearance.ResultList res )
		{
			var d = null != res ? res.dataList : null;
			// Without appearance data the template keeps its defaults: no parts, scales 1 and
			// white colours.
			if( null == d ) return;
			temp.SetAppearance( d.EGender, d.hairPart, d.facePart,
				new[] { d.bodyScale, d.headScale, d.breastScale, d.spineScale, d.hipScale, d.armsScale, d.legsScale },
				d.HairColor, d.SkinColor, d.EyeColor );
		}

		/// <summary>Worn costumes into slots 2 (top), 3 (bottom) and 4-8 (accessories, in list order), with their colours.</summary>
		void SetCostume( IEnumerable<CostumeData> list )
		{
			if( null == list ) return;
			MstAvatar mst = Singleton<MasterDataManager>.Instance.GetAccessObject<MstAvatar>();
			int acc = 0;
			foreach( var c in list )
			{
				// A costume's own param wins, and the master table is read only when it is absent.
				// Costumes found in neither are skipped.
				AvatarParam p = c.m_MstAvatar ?? (null != mst ? mst.GetAvatarParam( c.masterId ) : null);
				if( null == p ) continue;
				// The model id depends on m_Gender, so SetAppearance has to run before SetCostume,
				// as the loaders do.
				string model = p.GetModelIdFromGender( m_Gender );
				switch( p.EPart )
				{
				case ChrDefine.ePart.TOP:
					// A later TOP or BTM in the list overwrites an earlier one. Part kinds other
					// than TOP, BTM and ACC are ignored.
					SetPart( 2, model, p.EPart, p.ERemoveParts ); m_ColTop1 = p.Color1; m_ColTop2 = p.Color2; break;
				case ChrDefine.ePart.BTM:
					SetPart( 3, model, p.EPart, p.ERemoveParts ); m_ColBottom1 = p.Color1; m_ColBottom2 = p.Color2; break;
				case ChrDefine.ePart.ACC:
					// There are only five accessory slots (4-8). Further accessories are dropped.
					// acc counts only the placed ones.
					if( acc >= 5 ) break;
					SetPart( 4 + acc, model, p.EPart, p.ERemoveParts ); SetAccesColor( acc++, p.Color1, p.Color2 ); break;
				}
			}
		}

		/// <summary>The logged-in user's avatar (UDAppearance + equipped costumes).</summary>
		public static void LoadToUserData( out ChrTemplateData temp )
		{
			// temp is always a new object, even when the user data is missing.
			temp = new ChrTemplateData();
			var udm = SingletonGO<UserDataManager>.Instance;
			var app = udm.GetData<UDAppearance>();
			SetAppearance( temp, null != app ? app.GetAppearance() : null );
			var equip = udm.GetData<UDEquip>();
			temp.SetCostume( null != equip ? equip.GetEquipData() : null );
		}

		/// <summary>The navigator's avatar (UDNavAppearance + UDNavCostume).</summary>
		public static void LoadToUserDataNav( out ChrTemplateData temp )
		{
			temp = new ChrTemplateData();
			var udm = SingletonGO<UserDataManager>.Instance;
			var app = udm.GetData<UDNavAppearance>();
			SetAppearance( temp, null != app ? app.GetNavAppearance() : null );
			var cos = udm.GetData<UDNavCostume>();
			temp.SetCostume( null != cos ? cos.GetNavCostumeList() : null );
		}

		/// <summary>Another user's avatar from his profile.</summary>
		public static void LoadToUserProfileData( out ChrTemplateData temp, UserProfileData profile )
		{
			temp = new ChrTemplateData();
			// profile is read without a null check, unlike the user-data loaders.
			temp.SetAppearance( profile.EGender, profile.hairPart, profile.facePart,
				new[] { profile.bodyScale, profile.headScale, profile.breastScale, profile.spineScale, profile.hipScale, profile.armsScale, profile.legsScale },
				profile.HairColor, profile.SkinColor, profile.EyeColor );
			temp.SetCostume( profile.costume );
		}

		/// <summary>The data as the text sent to the other players (JSON).</summary>
		public static string SetUserCustomCharData( ChrTemplateData temp )
		{
			// JsonUtility writes the public fields by name, so renaming a field changes the text
			// the other players receive.
			return JsonUtility.ToJson( temp );
		}
	}
}
