/*
 * Gives access to the scene's common effect list and spawns effects from it by a mapping index.
 * EftMappingParam is created once ResourceManager reports initialization. The EffectList is found
 * lazily by the name "CmnEftList" on first access.
 */
using UnityEngine;

namespace App
{
	public class EffectManager : LocalSystem<EffectManager>
	{
		private EffectList m_CmnEft = null;
		private LocalParamGetter<EftMappingParam> m_ResEftMappingParam;
		private bool m_IsSetup = false;

		public EffectList CmnEft
		{
			get {
				// A failed lookup leaves m_CmnEft null, so the scene search is repeated on each
				// access.
				if( m_CmnEft == null ) InitCmnEft();
				return m_CmnEft;
			}
		}

		void Update()
		{
			WaitResourceSetup();
		}

		private void WaitResourceSetup()
		{
			if( m_IsSetup ) return;
			if( !ResourceManager.Instance.IsInitialized ) return;

			m_ResEftMappingParam = new LocalParamGetter<EftMappingParam>();

			m_IsSetup = true;
		}

		public ParticleControl CreateCmnEftFromMap( string index, Transform parent )
		{
			// Returns null until resources are set up, or when the index has no mapping.
			if( m_ResEftMappingParam == null ) return null;

			var param = m_ResEftMappingParam.Get( index );
			if( param == null ) return null;
			var eft = CmnEft.CreateEft( param.eftName, parent );
			return eft;
		}

		private void InitCmnEft()
		{
			GameObject obj = GameObject.Find("CmnEftList");
			if( obj != null )
			{
				m_CmnEft = obj.GetComponent<EffectList>();
			}else{
				AppDebug.Debug.LogError("CmnEftList not found !!!");
			}
		}

	}
}
