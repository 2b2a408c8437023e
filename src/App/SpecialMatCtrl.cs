/*
 * Swaps the character's rendering between normal, override and lower-detail shader states.
 * ChangeMat fills every material slot of every MaterialCtrl renderer with one serialized override
 * material and enlarges skinned-mesh bounds, saving the old bounds. ReverseMat rebuilds the slots
 * from MaterialCtrl's original materials and puts the saved bounds back. When no override is
 * active, Update switches the original materials' shaders between listed variants by camera
 * distance. A dead owner or OnDestroy restores the override, and OnDestroy also restores the high
 * LOD.
 */
using UnityEngine;
using System.Collections.Generic;

namespace App
{
	[RequireComponent(typeof(CharacterCore))]
	[RequireComponent(typeof(MaterialCtrl))]
	public class SpecialMatCtrl : MonoBehaviour
	{
		public enum eType
		{
			NONE = 0,
			Detected,
			Killer,
		}

		public enum eLod
		{
			High = 0,
			Low,
		}

		CharacterCore m_Owner = null;
		MaterialCtrl m_MaterialCtrl = null;

		private Dictionary<Renderer, Bounds> m_OrgBounds = new Dictionary<Renderer, Bounds>();

		[SerializeField]
		private Material m_DetectionMat = null;
		[SerializeField]
		private Material m_KillerMat = null;
		
		eType m_CurrentType = eType.NONE;
		eLod m_CurrentLod = eLod.High;

		/// <summary>
		/// Camera distance in world units. Beyond 3.0 the Low variants are used, and at or under
		/// 3.0 the High ones.
		/// </summary>
		float m_LodThreshold = 3.0f;

		private class LodInfo
		{
			/// <summary>
			/// Entries are indexed by eLod: [0] is the High shader and [1] the Low shader of the
			/// same pair.
			/// </summary>
			public string[] m_Name;
		}

		/// <summary>
		/// Each entry pairs a shader name with its no-outline counterpart. A lookup matches either
		/// name in the pair.
		/// </summary>
		private static readonly List<LodInfo> ShaderLod = new List<LodInfo>()
		{
			new LodInfo() { m_Name = new string[] { "ProjB/Chr/Lighting/chrBaseForge", "ProjB/Chr/Lighting/chrBaseForge_noOutline", } },
			new LodInfo() { m_Name = new string[] { "ProjB/Chr/Lighting/ChrHairForge", "ProjB/Chr/Lighting/ChrHairForge_noOutline", } },
			new LodInfo() { m_Name = new string[] { "ProjB/Chr/Lighting/ChrSkinForge", "ProjB/Chr/Lighting/ChrSkinForge_noOutline", } },
		};

		// Use this for initialization
		void Start()
		{
			m_Owner = GetComponent<CharacterCore>();
			m_MaterialCtrl = GetComponent<MaterialCtrl>();
		}

		// Update is called once per frame
		void Update()
		{
			// マテリアルを戻す
			if (m_Owner.IsDead(false))
			{
				ReverseMat(eType.NONE);
				return;
			}

			// Lod変更
			UpdateMaterialLod();
		}

		void OnDestroy()
		{
			ReverseMat(eType.NONE);
			ChangeLod(eLod.High);
		}

		private Material GetMaterial(eType type)
		{
			switch (type)
			{
				case eType.Detected:	return m_DetectionMat;
				case eType.Killer:		return m_KillerMat;
			}
			return null;
		}

		public void ChangeMat(eType type)
		{
			// マテリアルが設定されていない場合
			if (m_MaterialCtrl == null)
			{
				return;
			}

			// マテリアル変更中の場合
			if (m_CurrentType != eType.NONE)
			{
				// Restoring first is required. Otherwise m_OrgBounds would be cleared below and
				// then refilled with the already enlarged bounds as the "original".
				ReverseMat(eType.NONE);
			}

			Material mat = GetMaterial(type);

			if( mat == null)
			{
				return;
			}

			m_OrgBounds.Clear();

			// マテリアルを順番に入れ替える
			List<MaterialCtrl.Data> datas = m_MaterialCtrl.GetData();
			for( int i=0; i<datas.Count; ++i )
			{
				MaterialCtrl.Data data = datas[i];

				// サブマテリアル分を生成
				Material[] mats = new Material[data.mOrgMaterials.Count];
				// One slot per original sub-material keeps the renderer's slot count unchanged.
				for (int j = 0; j < mats.Length; ++j)
				{
					mats[j] = mat;
				}

				// マテリアルをリプレイスする
				data.mRenderer.materials = mats;

				SkinnedMeshRenderer skinMesh = data.mRenderer as SkinnedMeshRenderer;
				if (skinMesh != null)
				{
					// 念のため現在の情報を保持しておく
					m_OrgBounds[data.mRenderer] = skinMesh.localBounds;
					// 検死やっていると異様にボディが更新されないので、画面外へ投げされるという問題が発生する
					skinMesh.localBounds = Utility.BigBounds;
				}
			}

			// Set only after the swap. If the material is missing, the type stays NONE because the
			// restore above has already cleared it.
			m_CurrentType = type;
		}

		public void ReverseMat(eType type = eType.NONE)
		{
			// マテリアルが設定されていない場合
			if (m_MaterialCtrl == null)
			{
				return;
			}

			// 退避データが無い場合
			if (m_OrgBounds.Count == 0 && m_CurrentType == eType.NONE)
			{
				// With no saved bounds and no active override there is nothing to restore.
				return;
			}

			// マテリアル変更中でない場合
			if( m_CurrentType == eType.NONE)
			{
				return;
			}
	
			// 違うマテリアルから変更を行おうとする場合
			if( type != eType.NONE && type != m_CurrentType)
			{
				return;
			}

			// マテリアルを戻す
			List<MaterialCtrl.Data> datas = m_MaterialCtrl.GetData();
			for (int i = 0; i < datas.Count; ++i)
			{
				MaterialCtrl.Data data = datas[i];
				// The renderer's slots are rebuilt from mOrgMaterials, not from anything saved
				// here.
				data.mRenderer.materials = data.mOrgMaterials.ToArray();

				// 念のための退避データと同一であれば、情報を渡しておく
				SkinnedMeshRenderer skinMesh = data.mRenderer as SkinnedMeshRenderer;
				if (skinMesh != null
				&&  m_OrgBounds.ContainsKey(data.mRenderer))
				{
					skinMesh.localBounds = m_OrgBounds[data.mRenderer];
				}
			}

			m_OrgBounds.Clear();

			m_CurrentType = eType.NONE;
		}

		private void UpdateMaterialLod()
		{
			// どれかのMatに乗っている
			if (m_CurrentType != eType.NONE)
			{
				// LOD is frozen while an override material is showing, because the overrides
				// replace every slot anyway.
				return;
			}

			// カメラが設定されていない
			Camera cam = Camera.main;
			if (null == cam)
			{
				return;
			}

			float dis = Vector3.Distance(transform.position, cam.transform.position);
			if (dis > m_LodThreshold)
			{
				ChangeLod(eLod.Low);
			}
			else
			{
				ChangeLod(eLod.High);
			}
		}

		public void ChangeLod(eLod lod = eLod.High)
		{
			// マテリアルが設定されていない場合
			if (m_MaterialCtrl == null)
			{
				return;
			}

			// Skips the repeat call made every frame when the distance band has not changed.
			if (m_CurrentLod == lod)
			{
				return;
			}

			List<MaterialCtrl.Data> datas = m_MaterialCtrl.GetData();
			if (datas.Count == 0)
			{
				return;
			}

			for (int i = 0; i < datas.Count; ++i)
			{
				MaterialCtrl.Data data = datas[i];

				for (int j = 0; j < data.mOrgMaterials.Count; j++)
				{
					Material org = data.mOrgMaterials[j];
					// This edits the shader of the Material objects held in mOrgMaterials, so the
					// change carries over to later ReverseMat restores.
					string shaderName = GetShaderNameFromLod(org.shader.name, lod);
					
					if (string.IsNullOrEmpty(shaderName))
					{
						continue;
					}

					if (shaderName == org.shader.name)
					{
						continue;
					}

					int queue = org.renderQueue;
					org.shader = Shader.Find(shaderName);
					// Keeps the material's render queue across the shader swap, since assigning a
					// shader can reset it to the shader's own default.
					org.renderQueue = queue;
				}
			}

			// Set even if no material matched a listed shader, so the loop does not run again
			// until the band changes.
			m_CurrentLod = lod;
		}

		private string GetShaderNameFromLod(string currentShader,eLod targetLod)
		{
			for(int i=0;i<ShaderLod.Count;++i)
			{
				LodInfo info = ShaderLod[i];

				for(int j=0;j<info.m_Name.Length;j++)
				{
					if( currentShader == info.m_Name[j] )
					{
						// For example, the current name
						// "ProjB/Chr/Lighting/ChrHairForge_noOutline" with High returns
						// "ProjB/Chr/Lighting/ChrHairForge".
						return info.m_Name[(int)targetLod];
					}
				}
			}
			// Unlisted shaders give null, and ChangeLod leaves them untouched.
			return null;
		}
	}
}
