/*
 * Sizes a target marker every frame from its public scale fields. It sets the projectors' size and
 * aspect, the tiling material's texture scale, and each listed transform's local scale. The base
 * aspect is fixed from isAim in Awake.
 */
using UnityEngine;

namespace App
{
	public class TargetPoint : MonoBehaviour {

		public MeshRenderer TilingMaterial;

		[SerializeField]
		private Transform[] m_scaleObjs;

		public bool m_useCustomScale = false;
		[SerializeField]
		public float[] m_customScale;

		public float AttackScale = 1.0f;
		public float AnimateScale = 1.0f;
		public float SideScale = 1.0f;
		public float HeightScale = 1.0f;

		[SerializeField]
		private Projector m_projector;

		[SerializeField]
		private Projector m_projector2;

		public float m_projectorRate = 0.9f;

		public bool isAim = true;
		
		/// <summary>
		/// Base projector aspect: Awake sets it to 1.4 when aiming and 1.0 otherwise. Later changes
		/// to isAim are not picked up.
		/// </summary>
		private float sideScalePow = 1.4f;

		void Awake()
		{
			if (isAim)
			{
				sideScalePow = 1.4f;
			}
			else
			{
				sideScalePow = 1.0f;
			}
		}

        // Update is called once per frame
        void Update()
        {
			if (m_projector != null)
			{
				// For example, AttackScale 2, rate 0.9 and AnimateScale 1 give size 1.8.
				m_projector.orthographicSize = AttackScale * m_projectorRate * AnimateScale;

				// With SideScale exactly 1 both branches give the same aspect, sideScalePow.
				if (SideScale != 1.0f)
				{
					m_projector.aspectRatio = sideScalePow * SideScale;
				}
				else
				{
					m_projector.aspectRatio = sideScalePow;
				}
			}

			if (m_projector2 != null)
			{
				m_projector2.orthographicSize = AttackScale * m_projectorRate * AnimateScale;
				if (SideScale != 1.0f)
				{
					m_projector2.aspectRatio = sideScalePow * SideScale;
				}
				else
				{
					m_projector2.aspectRatio = sideScalePow;
				}
			}

			if (TilingMaterial != null)
			{
				// For example, SideScale 1 and AttackScale 2 give an x scale of (0.5 + 0.5) × 1 =
				// 1.0.
				TilingMaterial.material.mainTextureScale = 
					new Vector2((SideScale * 0.5f + 0.5f) * (AttackScale * 0.5f), 1.0f);
			}

			for (int i = 0; i < m_scaleObjs.Length; i++)
			{
				if (m_useCustomScale)
				{
					// m_customScale is indexed in step with m_scaleObjs and replaces SideScale for
					// the x axis.
					m_scaleObjs[i].localScale = new Vector3(AttackScale * AnimateScale * m_customScale[i], HeightScale, AttackScale * AnimateScale);
				}
				else
				{
					m_scaleObjs[i].localScale = new Vector3(AttackScale * AnimateScale * SideScale, HeightScale, AttackScale * AnimateScale);
				}
			}
		}
	}
}
