/*
 * Holds one attack's tuning values as public fields and exposes three of them in typed form. The
 * two damage-state strings are converted to AttackCtrl.eDMGSTA by Utility.GetEnumParse, which
 * receives each cache field and its init flag by reference. The offset string is converted to a
 * Vector3 once and then cached.
 */
namespace App
{
	public class AttackParam : LocalParamBase
	{
		public float delay = 0f;
		public float duration = 0f;
		public float power = 0f;
		public string offset = null;
		public float radius = 0f;
		public float dmgMoveRate = 1f;
		public int maxCombo = 0;
		public float interval = 0f;
		public string dmgStaLand = null;
		public string dmgStaAir = null;
		public float stiffDamage = 0f;
		public float stiffDown = 0f;
		public float airSpeed = 0f;
		public string dmgSE = null;
		public bool isPenetrateWall = false;
		public bool isNoDamageSelf = false;
		public bool isNoDamageTeam = false;
		public string effectiveId = null;

		private AttackCtrl.eDMGSTA m_EDmgStaLand;
		private bool m_EDmgStaLandInit = false;
		private AttackCtrl.eDMGSTA m_EDmgStaAir;
		private bool m_EDmgStaAirInit = false;

		private bool m_OffsetInit = false;
		private UnityEngine.Vector3 m_Offset;

		public AttackCtrl.eDMGSTA EDmgStaLand
		{
			get
			{
				return Utility.GetEnumParse<AttackCtrl.eDMGSTA>(dmgStaLand, ref m_EDmgStaLand, ref m_EDmgStaLandInit);
			}
		}
		
		public AttackCtrl.eDMGSTA EDmgStaAir
		{
			get
			{
				return Utility.GetEnumParse<AttackCtrl.eDMGSTA>(dmgStaAir, ref m_EDmgStaAir, ref m_EDmgStaAirInit);
			}
		}
		
		public UnityEngine.Vector3 Offset
		{
			get
			{
				// After the first read the cached vector is returned, so a later change to the
				// offset string has no effect on Offset.
				if( !m_OffsetInit )
				{
					m_OffsetInit = true;
					m_Offset = MyRefretion.convertVector3(offset);
				}
				
				return m_Offset;
			}
		}
}
}
