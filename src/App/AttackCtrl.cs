using System.Collections.Generic;
using UnityEngine;

namespace App
{
	/// <summary>
	/// One attack in progress: its parameter row, its owner, the active window (delay, then duration)
	/// and the targets already struck, each allowed up to maxCombo hits spaced by interval seconds.
	/// </summary>
	public class AttackCtrl
	{
		/// <summary>
		/// How the one struck reacts: none, a small flinch (NONE_S), lifted (UKI), blown away (BUTT),
		/// spun (KIRI), knocked down (DOWN), or no reaction at all (NOACTION).
		/// </summary>
		public enum eDMGSTA
		{
			NONE = 0,
			NONE_S,
			UKI,
			BUTT,
			KIRI,
			DOWN,
			NOACTION,
		}

		/// <summary>
		/// Per eDMGSTA value: whether that reaction sends the one struck into the air.
		/// </summary>
		public static readonly bool[] IS_DMGSTAFLOAT = new bool[]
		{
			false,	// NONE
			false,	// NONE_S
			true,	// UKI
			true,	// BUTT
			true,	// KIRI
			false,	// DOWN
			false,	// NOACTION
		};

		/// <summary>Hits and last hit time per struck character.</summary>
		private class TargetWork
		{
			public int		count;
			public float	lastTime;
		}

		private AttackParam		m_AttackParam	= null;
		private GameObject		m_Owner			= null;
		private CharacterCore	m_OwnerChr		= null;
		private BimParam		m_BimParam		= null;
		private float			m_Time			= 0f;
		private bool			m_IsStart		= false;
		private Dictionary<CharacterCore, TargetWork> m_Targets = new Dictionary<CharacterCore, TargetWork>();

		public AttackParam AttackParam { get { return m_AttackParam; } }
		public GameObject Owner { get { return m_Owner; } }
		public CharacterCore OwnerChr { get { return m_OwnerChr; } }
		/// <summary>The bullet's parameters when the attack is a bullet's, else null.</summary>
		public BimParam BimParam { get { return m_BimParam; } set { m_BimParam = value; } }

		/// <summary>
		/// Starts the attack from its parameter row; a null row leaves it disabled.
		/// </summary>
		public void Start(GameObject owner, AttackParam param, CharacterCore ownerChr)
		{
			Reset();
			m_Owner = owner;
			m_AttackParam = param;
			m_OwnerChr = ownerChr;
			m_IsStart = null != param;
		}

		/// <summary>
		/// Starts a bullet's attack: as Start, with the bullet's parameters.
		/// </summary>
		public void Start(GameObject owner, AttackParam param, CharacterCore ownerChr, BimParam bimParam)
		{
			Start(owner, param, ownerChr);
			m_BimParam = bimParam;
		}

		/// <summary>Stops the attack and forgets the targets struck.</summary>
		public void Reset()
		{
			m_IsStart = false;
			m_Time = 0f;
			m_AttackParam = null;
			m_BimParam = null;
			m_Targets.Clear();
		}

		/// <summary>Advances the attack's clock; it ends after delay plus duration.</summary>
		public void Update(float deltaTime)
		{
			if (!m_IsStart)
			{
				return;
			}
			m_Time += deltaTime;
			if (m_AttackParam.duration > 0f && m_Time > m_AttackParam.delay + m_AttackParam.duration)
			{
				m_IsStart = false;
			}
		}

		/// <summary>True inside the active window (after the delay, before the duration runs out).</summary>
		public bool IsEnable()
		{
			return m_IsStart && m_Time >= m_AttackParam.delay;
		}

		/// <summary>
		/// Counts a hit on the target. False when the attack is off, the target is the owner or a
		/// team member the row spares, it was struck maxCombo times already, or the interval since
		/// its last hit has not passed. A null target (an object, not a character) always counts.
		/// </summary>
		public bool SetTarget(CharacterCore target)
		{
			if (!IsEnable())
			{
				return false;
			}
			if (null == target)
			{
				return true;
			}
			if (m_AttackParam.isNoDamageSelf && target == m_OwnerChr)
			{
				return false;
			}
			if (m_AttackParam.isNoDamageTeam && null != m_OwnerChr && target != m_OwnerChr && target.TeamId == m_OwnerChr.TeamId)
			{
				return false;
			}
			TargetWork work;
			if (!m_Targets.TryGetValue(target, out work))
			{
				m_Targets[target] = new TargetWork { count = 1, lastTime = m_Time };
				return true;
			}
			int maxCombo = Mathf.Max(1, m_AttackParam.maxCombo);
			if (work.count >= maxCombo || m_Time - work.lastTime < m_AttackParam.interval)
			{
				return false;
			}
			work.count++;
			work.lastTime = m_Time;
			return true;
		}
	}
}
