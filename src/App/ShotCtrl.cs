using System.Collections.Generic;
using UnityEngine;

namespace App
{
	/// <summary>
	/// The hit volumes of a bullet or an explosion: a damage sphere (DamageSet) so that attacks can
	/// hit it, and attack spheres (AttackSet, AddCollision) that carry an attack of its owner. They
	/// are handed to CollisionManager every frame. A hit of its attack is its owner's: the owner runs it.
	/// </summary>
	public class ShotCtrl : MonoBehaviour, IHitMessage
	{
		private List<AppCollision.GeomSphere> m_DmgList = null;
		private List<AppCollision.GeomSphere> m_AtkList = null;
		private AttackCtrl m_AtkCtrl = null;
		private PerRAttackParam m_RangeParam = null;
		private CharacterCore m_Owner = null;
		private CollisionInfo m_DmgColInfo = new CollisionInfo();
		private CollisionInfo m_AtkColInfo = new CollisionInfo();

		public AttackCtrl AtkCtrl { get { return m_AtkCtrl; } }
		/// <summary>Power by distance of an explosion, when it has one.</summary>
		public PerRAttackParam RangeParam { get { return m_RangeParam; } }

		/// <summary>A damage sphere of this radius at ofs from the object.</summary>
		public void DamageSet(float radius, Vector3 ofs)
		{
			m_DmgList = new List<AppCollision.GeomSphere>();
			AppCollision.AddCollisionSphere(gameObject, m_DmgList, null, radius, ofs);
		}

		/// <summary>
		/// Starts the owner's attack from this object: one attack sphere of the row's radius at its
		/// offset.
		/// </summary>
		public void AttackSet(AttackParam param, PerRAttackParam rangeParam, CharacterCore owner, BimParam bimParam)
		{
			m_Owner = owner;
			m_RangeParam = rangeParam;
			m_AtkCtrl = new AttackCtrl();
			m_AtkCtrl.Start(gameObject, param, owner, bimParam);
			m_AtkList = new List<AppCollision.GeomSphere>();
			if (null != param)
			{
				AppCollision.AddCollisionSphere(gameObject, m_AtkList, null, param.radius, param.Offset);
			}
		}

		/// <summary>
		/// Adds an attack sphere: at ofs from joint (or from parent, or at the world point ofs when
		/// both are null).
		/// </summary>
		public void AddCollision(Transform joint, GameObject parent, float radius, Vector3 ofs)
		{
			if (null == m_AtkList)
			{
				m_AtkList = new List<AppCollision.GeomSphere>();
			}
			AppCollision.GeomSphere sphere = new AppCollision.GeomSphere(parent);
			sphere.joint = joint;
			sphere.radius = radius;
			sphere.ofs = ofs;
			m_AtkList.Add(sphere);
		}

		public void OnRegistHitNode(HitInfo hitInfo)
		{
			if (null != m_Owner && null != m_AtkCtrl)
			{
				m_Owner.OnRegistHitNode(hitInfo);
			}
		}

		public void OnAtkExec(HitInfo hitInfo) { }
		public void OnHitExec(DamegeInfo damageInfo) { }
		public void OnDamageExec(DamegeInfo damageInfo) { }

		private void LateUpdate()
		{
			CollisionManager mgr = LocalSystem<CollisionManager>.Instance;
			if (null == mgr)
			{
				return;
			}
			int group = null != m_Owner ? m_Owner.TeamId : -1;
			if (null != m_DmgList)
			{
				m_DmgList.ForEach(s => s.Update());
				m_DmgColInfo.Init();
				m_DmgColInfo.m_Owner = gameObject;
				m_DmgColInfo.m_Attr = CollisionInfo.eAttr.SHOT_DAMAGE;
				m_DmgColInfo.m_Sphere = m_DmgList;
				m_DmgColInfo.m_Group = group;
				mgr.AddCollisionDef(m_DmgColInfo);
			}
			if (null != m_AtkList && null != m_AtkCtrl)
			{
				m_AtkCtrl.Update(Time.deltaTime);
				m_AtkList.ForEach(s => s.Update());
				m_AtkColInfo.Init();
				m_AtkColInfo.m_Owner = gameObject;
				m_AtkColInfo.m_Attr = CollisionInfo.eAttr.SHOT_ATTACK;
				m_AtkColInfo.m_Sphere = m_AtkList;
				m_AtkColInfo.m_AtkCtrl = m_AtkCtrl;
				m_AtkColInfo.m_Group = group;
				mgr.AddCollisionAtk(m_AtkColInfo);
			}
		}
	}
}
