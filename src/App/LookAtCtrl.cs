/*
 * Makes a character look at a point or transform through FinalIK's LookAtIK. A child GameObject
 * named LookAt serves as the solver target. Update moves it with SmoothDamp toward the requested
 * position and eases IKPositionWeight toward 1 while looking or 0 after stopping. SetupIK binds
 * the eye, spine and head bones from the humanoid Animator, on Awake and again when the model is
 * set up. An optional callback can end the look automatically.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using RootMotion.FinalIK;

namespace App
{
	/// <summary>
	/// 見るアクションを制御
	/// </summary>
	[RequireComponent (typeof (Animator))]
	[RequireComponent (typeof (LookAtIK))]
	public class LookAtCtrl : MonoBehaviour, IEventSystemHandler, App.IChrModelSetupMessage {
		const float	LookOfs		= 1.0f;			/// 凝視アクションを行う対象の前頭部からの距離
		const float TargetTime = 0.2f;

		LookAtIK		m_LookAtIK		= null;
		GameObject		m_Look			= null;		/// 見る対象地点用データ
		Transform		m_LookTarget	= null;
		Vector3			m_LookTargetPos = Vector3.zero;
		Animator		m_Animator		= null;
		bool			m_IsLookTarget	= false;

		/// 頭のボーン
		Transform		m_Head			= null;

		//見る状態でなくなった事を確認するメソッド
		Func<bool>		m_IsFollowable	= null;
		float			m_WeightTarget = 1f;
		/// <summary>
		/// Target movement and weight easing both use the same 0.2 s smoothing time.
		/// </summary>
		float			m_WeightTime = TargetTime;

		Vector3			m_MoveVelocity = Vector3.zero;

		public float WeightTarget{ get { return m_WeightTarget; } }
		public bool IsLookTarget{ get { return m_IsLookTarget; } }

		/// <summary>
		/// 見る状態でなくなった事を確認するメソッド
		/// </summary>
		public void SetIsFollowable( Func<bool> cb )
		{
			m_IsFollowable = cb;
		}

		public float Weight
		{
			get
			{
				return m_LookAtIK.solver.IKPositionWeight;
			}
			private set
			{
				m_LookAtIK.solver.IKPositionWeight = value;
			}
		}

		void Awake () 
		{
			m_LookAtIK = GetComponent<LookAtIK>();
			m_Look = new GameObject("LookAt");
			m_Look.transform.parent = transform;
			m_Animator = GetComponent<Animator>();
			SetupIK();
		}

		void Update () 
		{ 
			// The callback is only consulted while looking. When it returns false, the look stops
			// and the weight eases back to 0.
			if( null != m_IsFollowable && m_IsLookTarget && !m_IsFollowable.Invoke() )
			{
				StopLookAt();
			}
			UpdateLookTarget();
			UpdateWeight();
		}
		
		void OnDestroy()
		{
			if( null != m_LookAtIK )
			{
				// Also removes the required LookAtIK component together with the helper object.
				MonoBehaviour.Destroy( m_LookAtIK );
			}

			if( null != m_Look )
			{
				MonoBehaviour.Destroy( m_Look );
			}
		}
		
		public void StartLookAt( Vector3 pos )
		{
			m_LookTarget = null;
			m_LookTargetPos = pos;
			m_WeightTarget = 1f;
			
			// When starting from rest, the helper object is snapped 1 unit (LookOfs) in front of
			// the head, so the gaze does not sweep in from an old position.
			if ( !m_IsLookTarget && Weight <= 0.0001f )
			{
				ResetLookTarget();
			}
			m_IsLookTarget = true;
		}
		
		public void StartLookAt( Transform target )
		{
			m_LookTarget = target;
			m_WeightTarget = 1f;
			
			if ( !m_IsLookTarget && Weight <= 0.0001f )
			{
				ResetLookTarget();
			}
			m_IsLookTarget = true;
		}
		
		public void StopLookAt()
		{
			m_LookTarget = null;
			m_WeightTarget = 0f;
			m_IsLookTarget = false;
		}

		private void UpdateLookTarget()
		{ 
			if ( m_LookTarget != null )
			{
				m_LookTargetPos = m_LookTarget.position;
			} 
			m_Look.transform.position = Vector3.SmoothDamp( m_Look.transform.position, m_LookTargetPos, ref m_MoveVelocity, TargetTime );
		}

		private void UpdateWeight()
		{
			// The velocity starts at zero on every call, so each frame moves the weight only a
			// small fraction of the remaining gap. Within 0.0001 of the target, the weight snaps
			// to it exactly.
			float weightVelocity = 0f;
			float step = m_WeightTarget - Weight;

			if ( Mathf.Abs(step) < 0.0001f )
			{
				Weight = m_WeightTarget;
			}
			else if ( step > 0f )
			{
				Weight = Mathf.SmoothDamp( Weight, 1f, ref weightVelocity, m_WeightTime );
			}
			else
			{
				Weight = Mathf.SmoothDamp( Weight, 0f, ref weightVelocity, m_WeightTime );
			}
		}

		private void ResetLookTarget()
		{
			// Before a head bone has been found, the snap is silently skipped.
			if ( m_Animator == null) return;

			if( null == m_Head ) return;
			
			if( null == m_Look ) return;

			Vector3 pos = m_Head.position + m_Head.forward * LookOfs;
			m_Look.transform.position = pos;
		}

		/// <summary>
		/// 事前モデル変更開始処理.
		/// </summary>
		public void OnModelSetupPreEnd()
		{
			SetupIK();
		}

		/// <summary>
		/// モデル切り替え完了.
		/// </summary>
		public void OnModelSetupEnd()
		{
		}

		/// ------------------------------------------------
		/// <summary>
		/// 首を追加
		/// </summary>
		void SetupIK()
		{
			IKSolverLookAt solver = m_LookAtIK.solver;

			solver.target		= m_Look.transform;
			solver.IKPositionWeight = 0f;

			m_Head = m_Animator.GetBoneTransform(HumanBodyBones.Head);
			// Without a head bone, the solver keeps its target and zero weight but gets no bones.
			if( null == m_Head ){
				return;
			}

			//========================================
			
			Transform[] allChildlen = m_Head.GetComponentsInChildren<Transform>();
			
			List<Transform> eyes = new List<Transform>();
			
			foreach( Transform tran in allChildlen ){
				if( tran.name.Contains("FAC_eyeL") ||
					tran.name.Contains("FAC_eyeR") )
				{
					eyes.Add(tran);
				}
			}
			
			// Eyes are assigned only when exactly two matching bones are found. Otherwise the
			// solver's existing eyes are left as they are.
			if( eyes.Count == 2 )
			{
				
				solver.eyes = new IKSolverLookAt.LookAtBone[]{
					new IKSolverLookAt.LookAtBone(eyes[0]),
					new IKSolverLookAt.LookAtBone(eyes[1]),
				};
				
			}
			
			//========================================
			
			solver.spine = new IKSolverLookAt.LookAtBone[]{
				new IKSolverLookAt.LookAtBone( m_Animator.GetBoneTransform(HumanBodyBones.Spine ) ),
				new IKSolverLookAt.LookAtBone( m_Animator.GetBoneTransform(HumanBodyBones.Chest ) ),
				new IKSolverLookAt.LookAtBone( m_Animator.GetBoneTransform(HumanBodyBones.Neck ) ),
				new IKSolverLookAt.LookAtBone( m_Animator.GetBoneTransform(HumanBodyBones.Head ) ),
			};
			
			solver.head = new IKSolverLookAt.LookAtBone( m_Head );
			
			// With body and head weights at 0, only the eyes turn, at 0.2 strength.
			solver.bodyWeight	= 0.0f;
			solver.headWeight	= 0.0f;
			solver.eyesWeight	= 0.2f;

			solver.clampWeight = 0.75f;
			solver.clampWeightHead = 0.5f;
			solver.clampWeightEyes = 0.5f;
			solver.clampSmoothing = 0;
		}

	}
}
