/*
 * Collects collision shapes as CollisionInfo values, grouped per owning GameObject into separate
 * defense and attack lists. AddCollisionDef and AddCollisionAtk append to the owner's existing
 * group or start a new one. ClearCheckOwnerAll drops groups whose owner compares equal to null and
 * empties the rest, so shapes must be registered again after each clear. Consumers read the groups
 * through CollisionDef and CollisionAtk.
 */
using UnityEngine;
using System.Collections.Generic;

namespace App
{
	/// <summary>
	/// A struct default leaves m_IsActive and m_UseWallIntercept false and m_Group 0, so Init sets
	/// the intended starting values. Copies share the same m_Capsule and m_Sphere list references.
	/// </summary>
	public struct CollisionInfo
	{
		public bool		m_IsActive;
		public GameObject m_Owner;
		public AttackCtrl m_AtkCtrl;
		public int		m_Group;
	    /// <summary>
	    /// Bit mask built from HitBit constants, e.g. _00 | _03 gives 9.
	    /// </summary>
	    public uint     m_HitBit;
		public eAttr	m_Attr;
		public bool		m_UseWallIntercept;
		public List<AppCollision.GeomCapsule> m_Capsule;
		public List<AppCollision.GeomSphere> m_Sphere;

	    /// <summary>
	    /// One constant per bit, from bit 0 through bit 31.
	    /// </summary>
	    public struct HitBit
	    {
	        public const uint _00 = 1u << 0;
	        public const uint _01 = 1u << 1;
	        public const uint _02 = 1u << 2;
	        public const uint _03 = 1u << 3;
	        public const uint _04 = 1u << 4;
	        public const uint _05 = 1u << 5;
	        public const uint _06 = 1u << 6;
	        public const uint _07 = 1u << 7;
	        public const uint _08 = 1u << 8;
	        public const uint _09 = 1u << 9;
	        public const uint _10 = 1u << 10;
	        public const uint _11 = 1u << 11;
	        public const uint _12 = 1u << 12;
	        public const uint _13 = 1u << 13;
	        public const uint _14 = 1u << 14;
	        public const uint _15 = 1u << 15;
	        public const uint _16 = 1u << 16;
	        public const uint _17 = 1u << 17;
	        public const uint _18 = 1u << 18;
	        public const uint _19 = 1u << 19;
	        public const uint _20 = 1u << 20;
	        public const uint _21 = 1u << 21;
	        public const uint _22 = 1u << 22;
	        public const uint _23 = 1u << 23;
	        public const uint _24 = 1u << 24;
	        public const uint _25 = 1u << 25;
	        public const uint _26 = 1u << 26;
	        public const uint _27 = 1u << 27;
	        public const uint _28 = 1u << 28;
	        public const uint _29 = 1u << 29;
	        public const uint _30 = 1u << 30;
	        public const uint _31 = 1u << 31;
	    }

		public enum eAttr
		{
			CHR_DAMAGE=0,
			CHR_ATTACK,
			SHOT_DAMAGE,
			SHOT_ATTACK,
			GMK_DAMAGE,
		}

		/// <summary>
		/// Starts active with no group (-1), an empty hit mask, wall intercept on, and no shapes.
		/// </summary>
		public void Init(){
			m_IsActive = true;
			m_Owner = null;
			m_AtkCtrl = null;
			m_Group = -1;
	        m_HitBit = 0;
			m_Attr = eAttr.CHR_DAMAGE;
			m_UseWallIntercept = true;
			m_Capsule = null;
			m_Sphere = null;
		}
	}

	public class CollisionManager : LocalSystem<CollisionManager>
	{
		private List<CollisionList> m_CollisionDef = new List<CollisionList>();
		private List<CollisionList> m_CollisionAtk = new List<CollisionList>();
		public List<CollisionList> CollisionDef { get{ return m_CollisionDef; } }
		public List<CollisionList> CollisionAtk { get{ return m_CollisionAtk; } }

		public bool m_DebugDraw = false;

		public void ClearCheckOwnerAll()
		{
			ClearCheckOwner( m_CollisionDef );
			ClearCheckOwner( m_CollisionAtk );
		}
		/// <summary>
		/// Removes in place, advancing the index only when a group is kept.
		/// </summary>
		private void ClearCheckOwner(List<CollisionList> checkList)
		{
			for( int i=0; i<checkList.Count; )
			{
				CollisionList list = checkList[i];
				if( list.m_Owner == null )
				{
					checkList.RemoveAt(i);
				}else{
					// CollisionList is a struct, but m_List is a reference, so clearing through
					// the copy empties the stored list.
					list.m_List.Clear();
					++i;
				}
			}
		}

		private void AddCollisionList( List<CollisionList> addList, CollisionInfo info )
		{
			// Linear search by owner. Infos with a null owner share one group, which the next
			// clear removes.
			for( int i=0; i<addList.Count; ++i )
			{
				if( addList[i].m_Owner == info.m_Owner )
				{
					// The indexer returns a struct copy, yet Add reaches the shared list it
					// references.
					addList[i].m_List.Add(info);
					return;
				}
			}

			List<CollisionInfo> infoList = new List<CollisionInfo>();
			infoList.Add(info);
			addList.Add( new CollisionList(){
				m_Owner = info.m_Owner,
				m_List = infoList,
			});
		}

		public void AddCollisionDef( CollisionInfo info )
		{
			AddCollisionList( m_CollisionDef, info );
		}

		public void AddCollisionAtk( CollisionInfo info )
		{
			AddCollisionList( m_CollisionAtk, info );
		}

		public struct CollisionList
		{
			public GameObject m_Owner;
			public List<CollisionInfo> m_List;
		}
		
		/// <summary>
		/// Pairs a collision with a colour, presumably for use with m_DebugDraw.
		/// </summary>
		private struct DebugInfo{
			public CollisionInfo	m_ColInfo;
			public Color			m_Color;
		}
		
		// Update is called once per frame
		void LateUpdate ()
		{
		
		}
	}
}
