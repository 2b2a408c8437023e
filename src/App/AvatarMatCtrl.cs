/*
 * Recolors an avatar by sorting its child renderers' materials into kinds and writing a table of
 * 17 colors into their shader properties. ResetMaterialData matches each renderer to a character
 * part by the number in its name. It then sorts the matching materials into hair, skin, eye, top,
 * bottom, face skin and up to five accessory slots. Colors arrive through SetupFromChrTempData or
 * ColorData and reach the materials only when Apply runs; SetupForChrTempData and CheckDiff copy
 * the table back to a template or compare against it. Awake must run first because every color
 * write uses the property IDs it caches.
 */
using UnityEngine;
using System.Collections.Generic;

namespace App
{
public class AvatarMatCtrl : MonoBehaviour
{
	#region メンバ変数
	/// <summary>
	/// Material groups by kind. This class never removes entries, so an accessory slot stays bound
	/// to the part number it first received across resets.
	/// </summary>
	private Dictionary<eMatKind, Data> m_MatData = new Dictionary<eMatKind, Data>();

	/// <summary>
	/// Starts with all 17 color kinds set to white, so Apply and the template methods can index
	/// every key without a missing-key exception.
	/// </summary>
	private Dictionary<eColorKind, Color> m_ColorData = new Dictionary<eColorKind, Color>()
	{
		{eColorKind.HAIR_1, Color.white },
		{eColorKind.SKIN_1, Color.white },
		{eColorKind.EYE_1, Color.white },
		{eColorKind.TOP_1, Color.white },
		{eColorKind.TOP_2, Color.white },
		{eColorKind.BOTTOM_1, Color.white },
		{eColorKind.BOTTOM_2, Color.white },
		{eColorKind.ACCES_1_1, Color.white },
		{eColorKind.ACCES_1_2, Color.white },
		{eColorKind.ACCES_2_1, Color.white },
		{eColorKind.ACCES_2_2, Color.white },
		{eColorKind.ACCES_3_1, Color.white },
		{eColorKind.ACCES_3_2, Color.white },
		{eColorKind.ACCES_4_1, Color.white },
		{eColorKind.ACCES_4_2, Color.white },
		{eColorKind.ACCES_5_1, Color.white },
		{eColorKind.ACCES_5_2, Color.white },
	};

	/// <summary>
	/// Extra textures of the face part, replaced by reference with that part's ExtTextures;
	/// ApplyOccFace picks one by m_OccTexFace.
	/// </summary>
	private List<Texture2D> m_FaceExtTextures = new List<Texture2D>();

	private int m_OccTexFace = 0;

	// Shader Property
	private int _Color;
	/// <summary>
	/// Two-tone properties: clothing and accessory colors ending in _1 go to _colorA, and those
	/// ending in _2 go to _colorB.
	/// </summary>
	private int _colorA;
	private int _colorB;
	private int _OcclusionMap;
	#endregion
	#region プロパティ

	/// <summary>
	/// マテリアルの情報.
	/// </summary>
	public Dictionary<eMatKind, Data> MatData { get{ return m_MatData; } }
	/// <summary>
	/// カラーの情報.
	/// </summary>
	public Dictionary<eColorKind, Color> ColorData { get { return m_ColorData; } }

	/// <summary>
	/// オクルージョンに設定するテクスチャのインデックス.
	/// </summary>
	public int OccTexFace
	{ 
		get { return m_OccTexFace; } 
		set { m_OccTexFace = value; } 
	}
	#endregion
	#region メソッド

	void Awake()
	{
		// IDs are looked up once; until Awake runs, they are all zero.
		_Color = Shader.PropertyToID("_Color");
		_colorA = Shader.PropertyToID("_colorA");
		_colorB = Shader.PropertyToID("_colorB");
		_OcclusionMap = Shader.PropertyToID("_OcclusionMap");
	}

	/// <summary>
	/// マテリアルデータのリセット.
	/// </summary>
	/// <param name="chrParts">コンポーネントを当てているキャラのパーツ</param>
	public void ResetMaterialData(List<ChrParts> chrParts)
	{
		// リセット.
		foreach(var mat in m_MatData)
		{
			// Only the lists are cleared; keys and part numbers survive, and AddMaterialData
			// relies on them to route accessory materials back to the same slots.
			if(mat.Value == null)
			{
				continue;
			}
			if(mat.Value.mMaterials == null)
			{
				continue;
			}
			mat.Value.mMaterials.Clear();
		}

		// パーツ単位の情報を取得する.
		var renderers = GetComponentsInChildren<Renderer>();
		for(int j = 0; j < chrParts.Count; j++)
		{
			var parts = chrParts[j];

			// Parts with no model name are skipped and contribute no materials.
			if(string.IsNullOrEmpty(parts.LoadModelName))
			{
				continue;
			}

			if(parts.PartKind == ChrDefine.ePart.FAC)
			{
				// The face part's extra textures are kept for the occlusion map set in
				// ApplyOccFace.
				m_FaceExtTextures = parts.ExtTextures;
			}

			// ChrModelCtrLにて　パーツ番号を振っているのでその番号によって格納する.
			for (int i = 0; i < renderers.Length; i++)
			{
				var renderer = renderers[i];
				// Renderer.materials returns this renderer's own material instances, so the colors
				// written later change this avatar only.
				if (renderer.materials == null)
				{
					continue;
				}

				// Group 1 is parsed as the renderer's part number, and only renderers whose number
				// equals this part's No are taken.
				var match = ChrModelCtrl.PART_REGEX.Match(renderer.name);
				if (match != null && match.Groups.Count > 1)
				{
					int no = int.Parse(match.Groups[1].Value);

					if(no != parts.No)
					{
						continue;
					}

					for (int k = 0; k < renderer.materials.Length; k++){
						var mat = renderer.materials[k];
						// Every material on a matching renderer is classified with the part's
						// number, which only the accessory slots use.
						SetMaterialDatabase(mat, parts, parts.No);
					}
				}
			}
		}
	}
	/// <summary>
	/// マテリアルを情報をデータベースに格納する.
	/// </summary>
	/// <param name="mat"></param>
	/// <param name="parts"></param>
	/// <param name="no"></param>
	private void SetMaterialDatabase(Material mat, ChrParts parts, int no)
	{
		// The order of tests decides the kind: a name containing _hair_ is hair even on an
		// accessory part, and other accessory materials never reach the skin, eye or cloth checks.
		// A skin material of the face part lands in both SKIN and FACE_SKIN. Cloth names without
		// TOP or BTM, and names matching nothing, are ignored.
		if(mat.name.Contains("_hair_"))
		{
			AddMaterialData(eMatKind.HAIR, mat);
		}
		else if(parts.PartKind == ChrDefine.ePart.ACC)
		{
			// Slots 1 to 5 are tried in turn, and a material goes into the first slot that is
			// empty or already bound to this part number. For example, with parts 3 and 7, part 3
			// takes ACCES1 and part 7 takes ACCES2, because ACCES1 rejects 7. A sixth distinct
			// accessory part finds no slot and is dropped.
			if(AddMaterialData(eMatKind.ACCES1, mat, no))
			{
				return;
			}
			else if(AddMaterialData(eMatKind.ACCES2, mat, no))
			{
				return;
			}
			else if(AddMaterialData(eMatKind.ACCES3, mat, no))
			{
				return;
			}
			else if(AddMaterialData(eMatKind.ACCES4, mat, no))
			{
				return;
			}
			else if(AddMaterialData(eMatKind.ACCES5, mat, no))
			{
				return;
			}
		}
		else if(mat.name.Contains("_skin_"))
		{
			AddMaterialData(eMatKind.SKIN, mat);
			if(parts.PartKind == ChrDefine.ePart.FAC)
			{
				AddMaterialData(eMatKind.FACE_SKIN, mat);
			}
		}
		else if(mat.name.Contains("_eye_"))
		{
			AddMaterialData(eMatKind.EYE, mat);
		}
		else if(mat.name.Contains("_cloth_"))
		{
			if(mat.name.Contains("TOP"))
			{
				AddMaterialData(eMatKind.TOP, mat);
			}
			else if(mat.name.Contains("BTM"))
			{
				AddMaterialData(eMatKind.BOTTOM, mat);
			}
		}
	}

	/// <summary>
	/// データに格納する.
	/// </summary>
	/// <param name="kind"></param>
	/// <param name="mat"></param>
	/// <param name="no"></param>
	private bool AddMaterialData(eMatKind kind, Material mat, int no = -1)
	{
		// Returns true when the material was stored. Non-accessory kinds use the default number
		// -1, so they always match and keep collecting; an accessory kind accepts only the number
		// it was created with.
		if(m_MatData.ContainsKey(kind))
		{
			if(m_MatData[kind].mNo == no)
			{
				m_MatData[kind].mMaterials.Add(mat);
				return true;
			}
			return false;
		}
		else
		{
			m_MatData[kind] = new Data(){
				mMaterials = new List<Material>(){mat},
				mNo = no,
			};
			return true;
		}
	}

	/// <summary>
	/// カラーをアタッチする.
	/// </summary>
	public void Apply()
	{
		// Colors are applied in enum order. This matters for a material lacking _colorA and
		// _colorB: both its _1 and _2 colors fall back to _Color, and the _2 color, written later,
		// wins. Occlusion is set last.
		ApplyColorByMaterial(eColorKind.HAIR_1, m_ColorData[eColorKind.HAIR_1]);
		ApplyColorByMaterial(eColorKind.SKIN_1, m_ColorData[eColorKind.SKIN_1]);
		ApplyColorByMaterial(eColorKind.EYE_1, m_ColorData[eColorKind.EYE_1]);
		ApplyColorByMaterial(eColorKind.TOP_1, m_ColorData[eColorKind.TOP_1]);
		ApplyColorByMaterial(eColorKind.TOP_2, m_ColorData[eColorKind.TOP_2]);
		ApplyColorByMaterial(eColorKind.BOTTOM_1, m_ColorData[eColorKind.BOTTOM_1]);
		ApplyColorByMaterial(eColorKind.BOTTOM_2, m_ColorData[eColorKind.BOTTOM_2]);
		ApplyColorByMaterial(eColorKind.ACCES_1_1, m_ColorData[eColorKind.ACCES_1_1]);
		ApplyColorByMaterial(eColorKind.ACCES_1_2, m_ColorData[eColorKind.ACCES_1_2]);
		ApplyColorByMaterial(eColorKind.ACCES_2_1, m_ColorData[eColorKind.ACCES_2_1]);
		ApplyColorByMaterial(eColorKind.ACCES_2_2, m_ColorData[eColorKind.ACCES_2_2]);
		ApplyColorByMaterial(eColorKind.ACCES_3_1, m_ColorData[eColorKind.ACCES_3_1]);
		ApplyColorByMaterial(eColorKind.ACCES_3_2, m_ColorData[eColorKind.ACCES_3_2]);
		ApplyColorByMaterial(eColorKind.ACCES_4_1, m_ColorData[eColorKind.ACCES_4_1]);
		ApplyColorByMaterial(eColorKind.ACCES_4_2, m_ColorData[eColorKind.ACCES_4_2]);
		ApplyColorByMaterial(eColorKind.ACCES_5_1, m_ColorData[eColorKind.ACCES_5_1]);
		ApplyColorByMaterial(eColorKind.ACCES_5_2, m_ColorData[eColorKind.ACCES_5_2]);


		ApplyOccFace();
	}

	/// <summary>
	/// Appliを実行する.
	/// </summary>
	/// <param name="colorKind">オブジェクトの情報</param>
	/// <param name="color">適用させる色</param>
	private void ApplyColorByMaterial(eColorKind colorKind, Color color)
	{
		switch(colorKind)
		{
		case eColorKind.HAIR_1:
			SetMaterialColor(eMatKind.HAIR, color, _Color);
			break;
		case eColorKind.SKIN_1:
			SetMaterialColor(eMatKind.SKIN, color, _Color);
			break;
		case eColorKind.EYE_1:
			SetMaterialColor(eMatKind.EYE, color, _Color);
			break;
		case eColorKind.TOP_1:
			SetMaterialColor(eMatKind.TOP, color, _colorA);
			break;
		case eColorKind.TOP_2:
			SetMaterialColor(eMatKind.TOP, color, _colorB);
			break;
		case eColorKind.BOTTOM_1:
			SetMaterialColor(eMatKind.BOTTOM, color, _colorA);
			break;
		case eColorKind.BOTTOM_2:
			SetMaterialColor(eMatKind.BOTTOM, color, _colorB);
			break;
		case eColorKind.ACCES_1_1:
			SetMaterialColor(eMatKind.ACCES1, color, _colorA);
			break;
		case eColorKind.ACCES_1_2:
			SetMaterialColor(eMatKind.ACCES1, color, _colorB);
			break;
		case eColorKind.ACCES_2_1:
			SetMaterialColor(eMatKind.ACCES2, color, _colorA);
			break;
		case eColorKind.ACCES_2_2:
			SetMaterialColor(eMatKind.ACCES2, color, _colorB);
			break;
		case eColorKind.ACCES_3_1:
			SetMaterialColor(eMatKind.ACCES3, color, _colorA);
			break;
		case eColorKind.ACCES_3_2:
			SetMaterialColor(eMatKind.ACCES3, color, _colorB);
			break;
		case eColorKind.ACCES_4_1:
			SetMaterialColor(eMatKind.ACCES4, color, _colorA);
			break;
		case eColorKind.ACCES_4_2:
			SetMaterialColor(eMatKind.ACCES4, color, _colorB);
			break;
		case eColorKind.ACCES_5_1:
			SetMaterialColor(eMatKind.ACCES5, color, _colorA);
			break;
		case eColorKind.ACCES_5_2:
			SetMaterialColor(eMatKind.ACCES5, color, _colorB);
			break;
		}
	}

	/// <summary>
	/// マテリアルに色を適用する.
	/// </summary>
	/// <param name="kind">マテリアルの種類</param>
	/// <param name="color">適用色</param>
	/// <param name="propNameId">適用するプロパティのID</param>
	private void SetMaterialColor(eMatKind kind, Color color, int propNameId)
	{
		// A kind with no collected materials is skipped silently.
		if(!m_MatData.ContainsKey(kind))  return;


		for(int i = 0; i < m_MatData[kind].mMaterials.Count; i++)
		{
			var mat = m_MatData[kind].mMaterials[i];
			// Excluded materials are left untouched; materials without the requested property get
			// the color on _Color instead.
			if(!CheckUseProp(mat, propNameId))
			{
				continue;
			}

			if(mat.HasProperty(propNameId))
			{
				mat.SetColor(propNameId, color);
			}
			else
			{
				mat.SetColor(_Color, color);
			}
		}
	}

	/// <summary>
	/// プロパティが使用できるかどうか.
	/// </summary>
	/// <param name="mat"></param>
	/// <param name="propNameId"></param>
	/// <returns></returns>
	private bool CheckUseProp(Material mat, int propNameId)
	{
		// _NA_ in the name blocks _colorA, and _NB_ blocks _colorB. A name containing both is
		// tested for _NA_ only, so only _colorA is blocked. Writes to _Color are never blocked.
		// For example, TOP_2 skips a material named with _NB_, but TOP_1 still applies to it.
		if(mat.name.Contains("_NA_"))
		{
			if(propNameId == _colorA)
			{
				return false;
			}
		}
		else if(mat.name.Contains("_NB_"))
		{
			if(propNameId == _colorB)
			{
				return false;
			}
		}

		return true;
	}

	private void ApplyOccFace()
	{
		// Nothing happens unless m_OccTexFace is within the face texture list, face skin materials
		// were collected and the chosen texture is not null. With 3 textures, for example, index 3
		// does nothing.
		if(m_FaceExtTextures.Count == 0)  return;
		if(m_FaceExtTextures.Count <= m_OccTexFace) return;
		if(!m_MatData.ContainsKey(eMatKind.FACE_SKIN))  return;

		var tex = m_FaceExtTextures[m_OccTexFace];

		if(null == tex) return;

		var data = m_MatData[eMatKind.FACE_SKIN];
		for(int i = 0; i < data.mMaterials.Count; i++)
		{
			var mat = data.mMaterials[i];
			mat.SetTexture(_OcclusionMap, tex);
		}
	}

	/// <summary>
	/// TemplateDataからAvatarMatCtrlに情報を入力していく.
	/// </summary>
	/// <param name="temp"></param>
	public void SetupFromChrTempData(ChrTemplateData temp)
	{
		// Overwrites all 17 colors; the materials change only on the next Apply.
		m_ColorData[eColorKind.HAIR_1] = temp.m_ColHair1;
		m_ColorData[eColorKind.SKIN_1] = temp.m_ColSkin1;
		m_ColorData[eColorKind.EYE_1] = temp.m_ColEye1;
		m_ColorData[eColorKind.TOP_1] = temp.m_ColTop1;
		m_ColorData[eColorKind.TOP_2] = temp.m_ColTop2;
		m_ColorData[eColorKind.BOTTOM_1] = temp.m_ColBottom1;
		m_ColorData[eColorKind.BOTTOM_2] = temp.m_ColBottom2;
		m_ColorData[eColorKind.ACCES_1_1] = temp.m_ColAcces1_1;
		m_ColorData[eColorKind.ACCES_1_2] = temp.m_ColAcces1_2;
		m_ColorData[eColorKind.ACCES_2_1] = temp.m_ColAcces2_1;
		m_ColorData[eColorKind.ACCES_2_2] = temp.m_ColAcces2_2;
		m_ColorData[eColorKind.ACCES_3_1] = temp.m_ColAcces3_1;
		m_ColorData[eColorKind.ACCES_3_2] = temp.m_ColAcces3_2;
		m_ColorData[eColorKind.ACCES_4_1] = temp.m_ColAcces4_1;
		m_ColorData[eColorKind.ACCES_4_2] = temp.m_ColAcces4_2;
		m_ColorData[eColorKind.ACCES_5_1] = temp.m_ColAcces5_1;
		m_ColorData[eColorKind.ACCES_5_2] = temp.m_ColAcces5_2;
	}

	/// <summary>
	/// AvatarMatCtrlからTemplateDataに情報を入力していく.
	/// </summary>
	/// <param name="temp"></param>
	public void SetupForChrTempData(ref ChrTemplateData temp)
	{
		// Copies all 17 colors into the template passed by reference.
		temp.m_ColHair1 = m_ColorData[eColorKind.HAIR_1];
		temp.m_ColSkin1 = m_ColorData[eColorKind.SKIN_1];
		temp.m_ColEye1 = m_ColorData[eColorKind.EYE_1];
		temp.m_ColTop1 = m_ColorData[eColorKind.TOP_1];
		temp.m_ColTop2 = m_ColorData[eColorKind.TOP_2];
		temp.m_ColBottom1 = m_ColorData[eColorKind.BOTTOM_1];
		temp.m_ColBottom2 = m_ColorData[eColorKind.BOTTOM_2];
		temp.m_ColAcces1_1 = m_ColorData[eColorKind.ACCES_1_1];
		temp.m_ColAcces1_2 = m_ColorData[eColorKind.ACCES_1_2];
		temp.m_ColAcces2_1 = m_ColorData[eColorKind.ACCES_2_1];
		temp.m_ColAcces2_2 = m_ColorData[eColorKind.ACCES_2_2];
		temp.m_ColAcces3_1 = m_ColorData[eColorKind.ACCES_3_1];
		temp.m_ColAcces3_2 = m_ColorData[eColorKind.ACCES_3_2];
		temp.m_ColAcces4_1 = m_ColorData[eColorKind.ACCES_4_1];
		temp.m_ColAcces4_2 = m_ColorData[eColorKind.ACCES_4_2];
		temp.m_ColAcces5_1 = m_ColorData[eColorKind.ACCES_5_1];
		temp.m_ColAcces5_2 = m_ColorData[eColorKind.ACCES_5_2];
	}

	/// <summary>
	/// TemplateDataとカラーに差分があるかどうか.
	/// </summary>
	/// <param name="temp"></param>
	public bool CheckDiff(ChrTemplateData temp)
	{
		// Returns true at the first of the 17 colors that differs, checked in enum order, and
		// false only when all of them match.
		if(m_ColorData[eColorKind.HAIR_1] != temp.m_ColHair1)
		{
			return true;
		}
		if(m_ColorData[eColorKind.SKIN_1] != temp.m_ColSkin1)
		{
			return true;
		}
		if(m_ColorData[eColorKind.EYE_1] != temp.m_ColEye1)
		{
			return true;
		}
		if(m_ColorData[eColorKind.TOP_1] != temp.m_ColTop1)
		{
			return true;
		}
		if(m_ColorData[eColorKind.TOP_2] != temp.m_ColTop2)
		{
			return true;
		}
		if(m_ColorData[eColorKind.BOTTOM_1] != temp.m_ColBottom1)
		{
			return true;
		}
		
		if(m_ColorData[eColorKind.BOTTOM_2] != temp.m_ColBottom2)
		{
			return true;
		}
		
		if(m_ColorData[eColorKind.ACCES_1_1] != temp.m_ColAcces1_1)
		{
			return true;
		}
		
		if(m_ColorData[eColorKind.ACCES_1_2] != temp.m_ColAcces1_2)
		{
			return true;
		}

		if(m_ColorData[eColorKind.ACCES_2_1] != temp.m_ColAcces2_1)
		{
			return true;
		}
		if(m_ColorData[eColorKind.ACCES_2_2] != temp.m_ColAcces2_2)
		{
			return true;
		}
		if(m_ColorData[eColorKind.ACCES_3_1] != temp.m_ColAcces3_1)
		{
			return true;
		}
		if(m_ColorData[eColorKind.ACCES_3_2] != temp.m_ColAcces3_2)
		{
			return true;
		}
		if(m_ColorData[eColorKind.ACCES_4_1] != temp.m_ColAcces4_1)
		{
			return true;
		}
		if(m_ColorData[eColorKind.ACCES_4_2] != temp.m_ColAcces4_2)
		{
			return true;
		}
		if(m_ColorData[eColorKind.ACCES_5_1] != temp.m_ColAcces5_1)
		{
			return true;
		}
		if(m_ColorData[eColorKind.ACCES_5_2] != temp.m_ColAcces5_2)
		{
			return true;
		}

		return false;

	}
	#endregion
	/// <summary>
	/// 色の種類.
	/// </summary>
	public enum eColorKind
	{
		HAIR_1,
		SKIN_1,
		EYE_1,
		TOP_1,
		TOP_2,
		BOTTOM_1,
		BOTTOM_2,
		ACCES_1_1,
		ACCES_1_2,
		ACCES_2_1,
		ACCES_2_2,
		ACCES_3_1,
		ACCES_3_2,
		ACCES_4_1,
		ACCES_4_2,
		ACCES_5_1,
		ACCES_5_2,
	}

	/// <summary>
	/// マテリアルの種類.
	/// </summary>
	public enum eMatKind
	{
		HAIR,
		SKIN,
		EYE,
		TOP,
		BOTTOM,
		ACCES1,
		ACCES2,
		ACCES3,
		ACCES4,
		ACCES5,
		/// <summary>
		/// Holds only the face part's skin materials, which are also in SKIN; ApplyOccFace sets the
		/// occlusion map on these.
		/// </summary>
		FACE_SKIN,
	}

	/// <summary>
	/// マテリアルの情報.
	/// </summary>
	public class Data
	{
		/// <summary>
		/// mNo is the part number an accessory slot is bound to, or -1 for kinds not bound to a
		/// part.
		/// </summary>
		public List<Material> mMaterials;
		public int mNo = -1;
	}

}
}
