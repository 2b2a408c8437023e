/*
 * Sets up foot grounding on a humanoid character with Final IK and blends its strength over time.
 * Setup finds the leg and hip bones by child object name, builds one LimbIK per leg and a
 * GrounderIK that drives both legs, and resets the blend state. SetWeight then starts a blend that
 * Update advances each frame. Setup must run first, because the Weight property and SetWeight read
 * the GrounderIK it creates.
 */
using UnityEngine;
using RootMotion.FinalIK;
using static App.Utility;

namespace App
{
	public class ChrIK
	{
		private GrounderIK m_GrounderIk;
		private LimbIK m_LimbIkLeft;
		private LimbIK m_LimbIkRight;

		/// <summary>
		/// Maps a humanoid bone to the child object name looked up under the owner; m_BoneTrans
		/// stays null until CreateBoneLink finds a child with that name.
		/// </summary>
		private struct BoneLink
		{
			public HumanBodyBones m_Bone;
			public string m_GoName;
			public Transform m_BoneTrans;
		}
		BoneLink[] m_RefBoneLinkList = 
		{
			new BoneLink{ m_Bone = HumanBodyBones.Hips		, m_GoName = "Hips" } 		,
			new BoneLink{ m_Bone = HumanBodyBones.LeftUpperLeg, m_GoName = "LeftUpLeg" }	,
			new BoneLink{ m_Bone = HumanBodyBones.LeftLowerLeg, m_GoName = "LeftLeg" } 	,
			new BoneLink{ m_Bone = HumanBodyBones.LeftFoot	, m_GoName = "LeftFoot" } 	,
			new BoneLink{ m_Bone = HumanBodyBones.RightUpperLeg,m_GoName = "RightUpLeg" },
			new BoneLink{ m_Bone = HumanBodyBones.RightLowerLeg,m_GoName = "RightLeg" } ,
			new BoneLink{ m_Bone = HumanBodyBones.RightFoot	, m_GoName = "RightFoot" }	,
		};

		private float Weight
		{
			get { return m_GrounderIk.weight; }
			set { m_GrounderIk.weight = value; }
		}

		private bool m_IsEnable = false;
		private GameObject m_Owner;

		private float m_WeightTarget = 0.5f;
		private float m_WeightTime = 0.2f;
		private float m_CurrentWeight = 0.5f;
		private float m_WeightTimeCount = 0.0f;
		public float WeightTarget { get { return m_WeightTarget; } }
		public float CurrentWeight { get { return m_CurrentWeight; } }
		public float DelayWeight { get { return m_DelayWeight; } }

		private float m_DelayWeight = 0f;
		private Ease m_Ease;

		/// <summary>
		/// The blend starts from the grounder's present weight, so a call made during a blend
		/// carries on from where the weight is now. For example, delay 0.3, target 1, inter 0.2 and
		/// a weight of 0.5 holds 0.5 for 0.3 s and then reaches 1 over 0.2 s.
		/// </summary>
		public void SetWeight( float delay, float target, float inter, Utility.Ease ease )
		{
			m_CurrentWeight = Weight;
			m_DelayWeight = delay;
			m_WeightTarget = target;
			m_WeightTime = inter;
			m_WeightTimeCount = 0.0f;
			m_Ease = ease;
		}

		public void Setup( GameObject go )
		{
			if( null == go )
				return;

			m_Owner = go;

			// 重複防止
			var limbList = m_Owner.GetComponents<LimbIK>();
			foreach( var ik in limbList )
			{
				Object.Destroy( ik );
			}

			// Create Refarences
			{
				// Must run before the GetBoneFromLink calls below, which read the transforms it
				// fills in.
				CreateBoneLink( go );
			}

			// Create LimbIk
			// 左足専用
			m_LimbIkLeft = m_Owner.AddComponent<LimbIK>();
			m_LimbIkLeft.solver.SetChain(
				GetBoneFromLink( HumanBodyBones.LeftUpperLeg ),
				GetBoneFromLink( HumanBodyBones.LeftLowerLeg ),
				GetBoneFromLink( HumanBodyBones.LeftFoot ),
				m_Owner.transform );

			// 右足
			m_LimbIkRight = m_Owner.AddComponent<LimbIK>();

			m_LimbIkRight.solver.SetChain(
				GetBoneFromLink( HumanBodyBones.RightUpperLeg ),
				GetBoneFromLink( HumanBodyBones.RightLowerLeg ),
				GetBoneFromLink( HumanBodyBones.RightFoot ),
				m_Owner.transform );

			// Create Grounder
			m_GrounderIk = m_Owner.GetComponent<GrounderIK>();
			if( null != m_GrounderIk )
				Object.Destroy( m_GrounderIk );

			m_GrounderIk = m_Owner.AddComponent<GrounderIK>();

			// LimbIKをセット
			m_GrounderIk.legs = new LimbIK[2] { m_LimbIkLeft, m_LimbIkRight };

			// Pelvisをセット
			m_GrounderIk.pelvis = GetBoneFromLink( HumanBodyBones.Hips );

			// Root
			m_GrounderIk.characterRoot = m_Owner.transform;

			m_GrounderIk.solver.layers = ObjectLayerMask.Map;

			m_GrounderIk.weight = 0.5f;

			m_IsEnable = true;
			m_CurrentWeight = 0.5f;
			m_DelayWeight = 0f;
			m_WeightTarget = 0.5f;
			m_WeightTime = 0f;
			m_WeightTimeCount = 0f;
			m_Ease = Ease.Linear;
		}

		/// <summary>
		/// Checks every transform under go, go itself included, against the name table. If several
		/// share a name, the last one visited wins.
		/// </summary>
		private void CreateBoneLink( GameObject go )
		{
			var trans = go.GetComponentsInChildren<Transform>();
			foreach( var tran in trans )
			{
				for( int i = 0; i < m_RefBoneLinkList.Length; ++i )
				{
					if( m_RefBoneLinkList[i].m_GoName == tran.name )
					{
						m_RefBoneLinkList[i].m_BoneTrans = tran;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Logs a warning only when the bone is missing from the table. A bone that is listed but
		/// was not found by name comes back as null with no warning.
		/// </summary>
		private Transform GetBoneFromLink( HumanBodyBones bone )
		{
			for( int i = 0; i < m_RefBoneLinkList.Length; ++i )
			{
				if( m_RefBoneLinkList[i].m_Bone == bone )
				{
					return m_RefBoneLinkList[i].m_BoneTrans;
				}
			}

			AppDebug.Debug.LogWarning("Bone not found : {0}", bone );

			return null;
		}

		public void Update( float fDeltaTime )
		{
			UpdateWeight( fDeltaTime );
		}

		void UpdateWeight( float fDeltaTime )
		{
			if( null == m_GrounderIk )
				return;

			// Counts down the delay first; the blend timer starts only once the delay has run out.
			m_DelayWeight = Mathf.Max( m_DelayWeight - Time.deltaTime, 0.0f );
			if( m_DelayWeight >= 0.0001f )
				return;

			m_WeightTimeCount = Mathf.Min( m_WeightTimeCount + Time.deltaTime, m_WeightTime );

			// With a zero duration t is 1, so the weight jumps straight to the target. Otherwise
			// the elapsed fraction, e.g. 0.1 / 0.2 = 0.5, goes through the chosen easing; with an
			// easing that returns its input, a blend from 0.5 to 1 gives 0.75.
			float t = m_WeightTime > 0.0f ? m_Ease.Get( m_WeightTimeCount / m_WeightTime ) : 1.0f;

			Weight = Mathf.Lerp( m_CurrentWeight, m_WeightTarget, t );
		}

		/// <summary>
		/// Destroys the components at once rather than at the end of the frame, so they are gone
		/// when this returns.
		/// </summary>
		public void DeleteAllIk()
		{
			if( m_GrounderIk != null )
				Object.DestroyImmediate( m_GrounderIk );
			if( m_LimbIkLeft != null )
				Object.DestroyImmediate( m_LimbIkLeft );
			if( m_LimbIkRight != null )
				Object.DestroyImmediate( m_LimbIkRight );

			m_IsEnable = false;
		}

		public bool IsEnable()
		{
			return m_IsEnable;
		}

		/// <summary>
		/// Only toggles components that exist, but records the flag either way.
		/// </summary>
		public void Ik( bool b )
		{
			if( m_GrounderIk != null )
				m_GrounderIk.enabled = b;
			if( m_LimbIkLeft != null )
				m_LimbIkLeft.enabled = b;
			if( m_LimbIkRight != null )
				m_LimbIkRight.enabled = b;
			
			m_IsEnable = b;
		}
	}
}
