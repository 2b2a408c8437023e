/*
 * Keeps per-renderer lists of material instances for a model hierarchy and changes how they draw,
 * either through one shared MaterialPropertyBlock or by writing to the materials directly. Awake
 * creates the block and caches shader property IDs. The renderer list is filled in Start when
 * LateCreateMaterial is false, and otherwise when model setup calls OnModelSetupPreEnd. Callers
 * stage values with the Set methods and push them to every listed renderer with
 * ApplyPropertyBlock, while SetIntNoMpb and SetBlendMode edit the backed-up materials instead.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using App;
using System.Collections.Generic;

namespace App
{
	public class MaterialCtrl : MonoBehaviour, IEventSystemHandler , IChrModelSetupMessage
	{
		public class Data
		{
			public Renderer mRenderer;
			public List<Material> mOrgMaterials = new List<Material>();
		}
		private List<Data> mData = new List<Data>();
		
		public List<Data> GetData() { return mData; }
		
		/// <summary>
		/// When true, Start skips the backup and the renderer list stays empty until
		/// OnModelSetupPreEnd runs.
		/// </summary>
		public bool LateCreateMaterial = true;
		
		/// <summary>
		/// Created in Awake, so Clear and the Set methods must not be called on this component
		/// before its Awake.
		/// </summary>
		private MaterialPropertyBlock mMpb;

		private int _SrcBlend;
		private int _DstBlend;
		private int _ZWrite;

		public enum eBlendMode
		{
			Opaque,
			Cutout,
			Fade,        // Old school alpha-blending mode, fresnel does not affect amount of transparency
			Transparent, // Physically plausible transparency mode, implemented as alpha pre-multiply
		}

		public void Clear()
		{
			mMpb.Clear();
		}

		/// <summary>
		/// The Set methods only stage values in the block; renderers see them only after
		/// ApplyPropertyBlock.
		/// </summary>
		public void SetColor(int nameId, Color value)
		{
			mMpb.SetColor(nameId, value);
		}

		public void SetFloat(int nameId, float value)
		{
			mMpb.SetFloat(nameId, value);
		}

		public void SetMatrix(int nameId, Matrix4x4 value)
		{
			mMpb.SetMatrix(nameId, value);
		}

		public void SetVector(int nameId, Vector4 value)
		{
			mMpb.SetVector(nameId, value);
		}
		
		public void ApplyPropertyBlock()
		{
			SetPropertyBlock (mMpb);
		}
		
		/// <summary>
		/// Writes straight into the material instances stored by BackupOrgMat, so it affects them
		/// without the property block and persists after a Clear.
		/// </summary>
		public void SetIntNoMpb(int nameId, int value)
		{
			for(int i = 0; i < mData.Count; ++i)
			{
				Data d = mData[i];
				for(int j = 0; j < d.mOrgMaterials.Count; ++j)
				{
					d.mOrgMaterials[j].SetInt(nameId, value);
				}
			}
		}

		public void SetBlendMode(eBlendMode blendMode)
		{
			for(int i = 0; i < mData.Count; ++i)
			{
				Data d = mData[i];
				for(int j = 0; j < d.mOrgMaterials.Count; ++j)
				{
					SetBlendMode(d.mOrgMaterials[j], blendMode);
				}
			}
		}

		void Awake()
		{
			mMpb = new MaterialPropertyBlock ();
			
			_SrcBlend = Shader.PropertyToID("_SrcBlend");
			_DstBlend = Shader.PropertyToID("_DstBlend");
			_ZWrite = Shader.PropertyToID("_ZWrite");
		}

		// Use this for initialization
		void Start () {
			if(!LateCreateMaterial)
			{
				BackupOrgMat();
			}
		}

		// Update is called once per frame
		void Update () {
		}

		public void OnModelSetupPreEnd()
		{
			BackupOrgMat();
		}
		public void OnModelSetupEnd()
		{
		}

		void BackupOrgMat()
		{
			// Clearing first means repeated calls rebuild the list rather than adding renderers
			// twice.
			mData.Clear();
			Renderer[] rs = GetComponentsInChildren<Renderer> ();
			for(int i = 0; i < rs.Length; ++i)
			{
				Renderer r = rs [i];
				// シャドウ用だったら無視
				if(r.name.Contains("Shadow"))
				{
					continue;
				}
				Data d = new Data ();
				d.mRenderer = r;
				// これ使うとマテリアルがインスタンス化されちゃう
				d.mOrgMaterials.AddRange(r.materials);
				mData.Add(d);
			}
		}

		/// <summary>
		/// Hands the same block to every renderer; entries whose renderer has been destroyed
		/// compare equal to null and are skipped.
		/// </summary>
		void SetPropertyBlock(MaterialPropertyBlock mpb)
		{
			for(int i = 0; i < mData.Count; ++i)
			{
				Data d = mData[i];
				if(d==null)continue;
				if(null == d.mRenderer)continue;
				d.mRenderer.SetPropertyBlock(mpb);
			}
		}

		/// <summary>
		/// Sets blend factors, depth writing, shader keywords and render queue together per mode.
		/// Opaque uses -1, which makes the material use its shader's own queue. Cutout uses 2450,
		/// the alpha-test queue. Fade and Transparent both use 3000, the transparent queue, and
		/// differ in source blend: SrcAlpha scales colour by alpha, while One expects colour
		/// already multiplied by alpha.
		/// </summary>
		private void SetBlendMode(Material material, eBlendMode blendMode)
		{
			switch (blendMode)
			{
			case eBlendMode.Opaque:
				material.SetInt(_SrcBlend, (int)UnityEngine.Rendering.BlendMode.One);
				material.SetInt(_DstBlend, (int)UnityEngine.Rendering.BlendMode.Zero);
				material.SetInt(_ZWrite, 1);
				material.DisableKeyword("_ALPHATEST_ON");
				material.DisableKeyword("_ALPHABLEND_ON");
				material.DisableKeyword("_ALPHAPREMULTIPLY_ON");
				material.renderQueue = -1;
				break;
			case eBlendMode.Cutout:
				material.SetInt(_SrcBlend, (int)UnityEngine.Rendering.BlendMode.One);
				material.SetInt(_DstBlend, (int)UnityEngine.Rendering.BlendMode.Zero);
				material.SetInt(_ZWrite, 1);
				material.EnableKeyword("_ALPHATEST_ON");
				material.DisableKeyword("_ALPHABLEND_ON");
				material.DisableKeyword("_ALPHAPREMULTIPLY_ON");
				material.renderQueue = 2450;
				break;
			case eBlendMode.Fade:
				material.SetInt(_SrcBlend, (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
				material.SetInt(_DstBlend, (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
				material.SetInt(_ZWrite, 0);
				material.DisableKeyword("_ALPHATEST_ON");
				material.EnableKeyword("_ALPHABLEND_ON");
				material.DisableKeyword("_ALPHAPREMULTIPLY_ON");
				material.renderQueue = 3000;
				break;
			case eBlendMode.Transparent:
				material.SetInt(_SrcBlend, (int)UnityEngine.Rendering.BlendMode.One);
				material.SetInt(_DstBlend, (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
				material.SetInt(_ZWrite, 0);
				material.DisableKeyword("_ALPHATEST_ON");
				material.DisableKeyword("_ALPHABLEND_ON");
				material.EnableKeyword("_ALPHAPREMULTIPLY_ON");
				material.renderQueue = 3000;
				break;
			}
		}
	}
}
