/*
 * Scales parts of an avatar's bone hierarchy from a table of per-body-part factors. ResetTransData
 * walks the object's transforms and sorts those with known names into body-part groups, each with
 * a mask of the axes it may scale. Apply then turns the factor table into local scales, deriving
 * hip and breast values from the other factors and the model's gender, and finally scales the
 * "body" child uniformly. SetModelCtrl and ResetTransData must run before Apply, or the breast
 * step has no gender source and no transforms are touched. The factor table can be loaded from,
 * written to, or compared with a ChrTemplateData.
 */
using UnityEngine;
using System.Collections.Generic;

namespace App
{
	public class AvatarScaleCtrl : MonoBehaviour
	{
		//------------------------------------------
		/**
		 */
		public enum eKind
		{
			BASE,
			HEAD,
			SPINE,
			HIP,
			BREAST,
			BREAST2,
			ARMS,
			LEGS,
		};

		/**
		 */
		public class TransInfo
		{
			public Transform	m_Trans;
			/// <summary>
			/// Bit mask of ScaleX, ScaleY and ScaleZ; any axis whose bit is clear is written as 1,
			/// not left at its previous value.
			/// </summary>
			public uint			m_UseScale;
		};

		/**
		 */
		public class Data
		{
			/// <summary>
			/// Every transform registered under one kind, in the order GetComponentsInChildren
			/// returned them.
			/// </summary>
			public List<TransInfo>	m_TransList;
		};
		//------------------------------------------

		private const uint	ScaleX		= (1<<0);
		private const uint	ScaleY		= (1<<1);
		private const uint	ScaleZ		= (1<<2);

		/**
		 * 部位反映用 Transform 取得情報.
		 */
		private Transform							m_Body		= null;

		/**
		 * 部位Transform情報データ.
		 */
		private Dictionary<eKind, Data>				m_TransData	= new Dictionary<eKind, Data>();

		/**
		 * Avatarモデルのスケーリング情報.
		 */
		private Dictionary<eKind, float>			m_ScaleData	= new Dictionary<eKind, float>()
		{
			{ eKind.BASE,		1.0f },
			{ eKind.HEAD,		1.0f },
			{ eKind.SPINE,		1.0f },
			{ eKind.HIP,		1.0f },
			{ eKind.BREAST,		1.0f },
			{ eKind.ARMS,		1.0f },
			{ eKind.LEGS,		1.0f },
		};

		/// <summary>
		/// Returns the live dictionary, so edits take effect on the next Apply. It has no BREAST2
		/// key; that group is driven from the BREAST factor inside ApplyScaleByTransform.
		/// </summary>
		public Dictionary<eKind, float> ScaleData	{ get { return m_ScaleData; } }

		/// <summary>
		/// Its Gender is read on the BREAST step of every Apply, so SetModelCtrl must be called
		/// first.
		/// </summary>
		private ChrModelCtrl						m_ModelCtrl = null;

		//------------------------------------------

		/**
		 */
		public void SetModelCtrl(ChrModelCtrl ctrl)
		{
			m_ModelCtrl = ctrl;
		}

		/**
		 */
		private void Awake()
		{
			// Transform.Find without a path searches only direct children; if none is named
			// "body", m_Body stays null and Apply skips the uniform step.
			m_Body = this.transform.Find("body");
		}

		/**
		 * Transform情報を取得し直す.
		 */
		public void ResetTransData()
		{
			// Clearing first stops a second call from registering the same transforms twice.
			m_TransData.Clear();
			// Includes this object's own transform and its active descendants, but not inactive
			// ones.
			Transform[] transArray = this.GetComponentsInChildren<Transform>();
			for( int i=0; i<transArray.Length; i++ )
			{
				SetTransDatabase( transArray[i] );
			}
		}

		/**
		 * Transform情報をデータベースに登録する.
		 */
		private void SetTransDatabase(Transform trans)
		{
			// Exact, case-sensitive name checks; the first match wins and any other name is
			// ignored, so each transform joins at most one group.
			if( trans.name.Equals("Character_Base") )
			{
				AddTransData( eKind.BASE, trans, (ScaleX|ScaleY|ScaleZ) );
				return;
			}
			if( trans.name.Equals("Head") || trans.name.Equals("Neck") )
			{
				AddTransData( eKind.HEAD, trans, (ScaleX|ScaleY|ScaleZ) );
				return;
			}
			if( trans.name.Equals("Spine_scale") )
			{
				// Y is left out of the mask, so Apply writes 1 to the Y axis of these bones.
				AddTransData( eKind.SPINE, trans, (ScaleX|ScaleZ) );
				return;
			}
			if( trans.name.Equals("Hips_scale") )
			{
				AddTransData( eKind.HIP, trans, (ScaleX|ScaleZ) );
				return;
			}
			if( trans.name.Equals("Breast_M_scale") || trans.name.Equals("Breast_F_scale") )
			{
				AddTransData( eKind.BREAST, trans, (ScaleX|ScaleY|ScaleZ) );
				return;
			}
			if( trans.name.Equals("OPPAI_L_scale") || trans.name.Equals("OPPAI_R_scale") )
			{
				AddTransData( eKind.BREAST2, trans, (ScaleX|ScaleY|ScaleZ) );
				return;
			}
			if( trans.name.Equals("LeftArm_scale")
			||	trans.name.Equals("LeftForeArm_scale")
			||	trans.name.Equals("RightArm_scale")
			||	trans.name.Equals("RightForeArm_scale")
			)
			{
				// Arms skip X, so a factor of 1.3 gives (1, 1.3, 1.3).
				AddTransData( eKind.ARMS, trans, (ScaleY|ScaleZ) );
				return;
			}
			if( trans.name.Equals("LeftUpLeg_scale")
			||	trans.name.Equals("LeftLeg_scale")
			||	trans.name.Equals("RightUpLeg_scale")
			||	trans.name.Equals("RightLeg_scale")
			)
			{
				AddTransData( eKind.LEGS, trans, (ScaleX|ScaleZ) );
				return;
			}
		}
		
		/**
		 * Transform取得情報の追加.
		 */
		private void AddTransData(eKind kind, Transform trans, uint useScale)
		{
			// The kind's list is created on first use, so a kind with no matching bones never gets
			// an entry.
			TransInfo info = new TransInfo
			{
				m_Trans		= trans,
				m_UseScale	= useScale
			};
			
			//	data.Transに追加
			if( m_TransData.ContainsKey(kind) )
			{
				m_TransData[kind].m_TransList.Add(info);
			}
			else
			{
				m_TransData[kind] = new Data
				{
					m_TransList	= new List<TransInfo>(){ info }
				};
			}
		}

		/**
		 * スケーリング設定を反映.
		 */
		public void Apply()
		{
			//	上から順に反映していく.
			ApplyScaleByTransform( eKind.BASE, m_ScaleData[eKind.BASE] );
			// The HIP and BREAST steps read SPINE, ARMS and LEGS from m_ScaleData rather than from
			// bones, so reordering these calls does not change their results.
			ApplyScaleByTransform( eKind.HEAD, m_ScaleData[eKind.HEAD] );
			ApplyScaleByTransform( eKind.SPINE, m_ScaleData[eKind.SPINE] );
			ApplyScaleByTransform( eKind.HIP, m_ScaleData[eKind.HIP] );
			ApplyScaleByTransform( eKind.BREAST, m_ScaleData[eKind.BREAST] );
			ApplyScaleByTransform( eKind.ARMS, m_ScaleData[eKind.ARMS] );
			ApplyScaleByTransform( eKind.LEGS, m_ScaleData[eKind.LEGS] );

			// Scaled after all bone groups, uniformly, by the same BASE factor used for
			// Character_Base.
			if( m_Body != null )
			{
				float val = m_ScaleData[eKind.BASE];
				m_Body.transform.localScale = new Vector3( val, val, val );
			}
		}

		/**
		 * 指定のスケーリングをtransformに適用する.
		 */
		private void ApplyScaleByTransform(eKind kind, float scale)
		{
			switch( kind )
			{
			case eKind.HEAD:		//skeleton.Head
				// Halves the deviation from 1: a factor of 1.4 gives 1.2, and 0.8 gives 0.9.
				float headscale = (scale-1.0f)*0.5f + 1.0f;
				SetScale( eKind.HEAD, headscale );
				break;

			case eKind.HIP:		//skeleton.Hips_scale
				// The HIP factor passed in is ignored; the value comes only from LEGS and SPINE.
				float hipscale = CalcHipScaleBase();
				SetScale( eKind.HIP, hipscale );
				break;

			case eKind.BREAST:
				// With SPINE 1.5 and ARMS 1.0 the base is 1.05; a female model then gets (1.05,
				// 1.015, 1.05) on BREAST and the raw BREAST factor on BREAST2, and a male model
				// gets that factor plus 0.05.
				float scaleBreast = CalcBreastScaleBase();
				if( m_ModelCtrl.Gender == ChrDefine.eGender.FEMALE )
				{
					//	女性なら
					SetScale( eKind.BREAST, new Vector3(scaleBreast, 1.0f+(scaleBreast-1.0f)*0.3f, scaleBreast) );
					SetScale( eKind.BREAST2, scale );
				}
				else if( m_ModelCtrl.Gender == ChrDefine.eGender.MALE )
				{
					//	男性なら
					SetScale( eKind.BREAST, scale + (scaleBreast-1.0f) );
				}
				else
				{
					//	性別なしは標準骨格で入れている模様. 胸は変化させないようにする.
					SetScale( eKind.BREAST, scale );
				}
				break;

			default:
				// BASE, SPINE, ARMS and LEGS use their factor directly.
				SetScale( kind, scale );
				break;
			}
		}
		
		/**
		 * スケール計算: Breast.
		 */
		private float CalcBreastScaleBase()
		{
			// Only 10% of the spine and 20% of the arm deviation carry over; with all factors at 1
			// the result is 1.
			return 1.0f
					+ (m_ScaleData[eKind.SPINE]-1.0f) * 0.1f
					+ (m_ScaleData[eKind.ARMS]-1.0f) * 0.2f;
		}

		/**
		 * スケール計算: Hip.
		 */
		private float CalcHipScaleBase()
		{
			// Weights sum to 1 with the constant, so all-1 inputs give 1; LEGS 1.2 with SPINE 1.0
			// gives 0.84 + 0.1 + 0.2 = 1.14.
			return m_ScaleData[eKind.LEGS] * 0.7f
					+ m_ScaleData[eKind.SPINE] * 0.1f
					+ 0.2f;
		}

		/**
		 * floatでスケーリング反映.
		 */
		private void SetScale(eKind kind, float scale)
		{
			// Nothing is written when ResetTransData found no bones of this kind.
			if( !m_TransData.ContainsKey(kind) )
				return;

			for( int i=0; i<m_TransData[kind].m_TransList.Count; i++ )
			{
				TransInfo info = m_TransData[kind].m_TransList[i];
				// Unity's equality treats destroyed transforms as null, so bones removed since
				// ResetTransData are skipped.
				if( null == info.m_Trans )
					continue;

				Vector3 scaleVec = Vector3.one;
				if( Utility.tstFLAG(info.m_UseScale, ScaleX) )
				{
					scaleVec.x = scale;
				}
				if( Utility.tstFLAG(info.m_UseScale, ScaleY) )
				{
					scaleVec.y = scale;
				}
				if( Utility.tstFLAG(info.m_UseScale, ScaleZ) )
				{
					scaleVec.z = scale;
				}
				info.m_Trans.localScale = scaleVec;
			}
		}
		
		/**
		 * vector3でスケーリング反映.
		 */
		private void SetScale(eKind kind, Vector3 scale)
		{
			// Same as the float overload, but each masked axis takes its own component.
			if( !m_TransData.ContainsKey(kind) )
				return;

			for( int i=0; i<m_TransData[kind].m_TransList.Count; i++ )
			{
				TransInfo info = m_TransData[kind].m_TransList[i];
				if( null == info.m_Trans )
					continue;

				Vector3 scaleVec = Vector3.one;
				if( Utility.tstFLAG(info.m_UseScale, ScaleX) )
				{
					scaleVec.x = scale.x;
				}
				if( Utility.tstFLAG(info.m_UseScale, ScaleY) )
				{
					scaleVec.y = scale.y;
				}
				if( Utility.tstFLAG(info.m_UseScale, ScaleZ) )
				{
					scaleVec.z = scale.z;
				}
				info.m_Trans.localScale = scaleVec;
			}
		}

		/**
		 * Template用データからのスケーリング反映.
		 */
		public void SetupFromChrTempData(ChrTemplateData temp)
		{
			// Only updates the table; the model changes on the next Apply.
			m_ScaleData[eKind.BASE]		= temp.m_Scale;
			m_ScaleData[eKind.HEAD]		= temp.m_ScaleHead;
			m_ScaleData[eKind.SPINE]	= temp.m_ScaleSpine;
			m_ScaleData[eKind.HIP]		= temp.m_ScaleHip;
			m_ScaleData[eKind.BREAST]	= temp.m_ScaleBreast;
			m_ScaleData[eKind.ARMS]		= temp.m_ScaleArms;
			m_ScaleData[eKind.LEGS]		= temp.m_ScaleLegs;
		}

		/**
		 * Template用データへの変換.
		 */
		public void SetupForChrTempData(ref ChrTemplateData temp)
		{
			// ref lets the writes reach the caller's variable even when ChrTemplateData is a value
			// type.
			temp.m_Scale		= m_ScaleData[eKind.BASE];
			temp.m_ScaleHead	= m_ScaleData[eKind.HEAD];
			temp.m_ScaleSpine	= m_ScaleData[eKind.SPINE];
			temp.m_ScaleHip		= m_ScaleData[eKind.HIP];
			temp.m_ScaleBreast	= m_ScaleData[eKind.BREAST];
			temp.m_ScaleArms	= m_ScaleData[eKind.ARMS];
			temp.m_ScaleLegs	= m_ScaleData[eKind.LEGS];
		}

		/**
		 * TemplateDataと、現在のScaleData情報が違っているか.
		 */
		public bool CheckDiff(ChrTemplateData temp)
		{
			// Each factor is compared with a tolerance of 0.0001, and the first field beyond it
			// returns true.
			if( Mathf.Abs(m_ScaleData[eKind.BASE] - temp.m_Scale) > 0.0001f )
				return true;
			if( Mathf.Abs(m_ScaleData[eKind.HEAD] - temp.m_ScaleHead) > 0.0001f )
				return true;
			if( Mathf.Abs(m_ScaleData[eKind.SPINE] - temp.m_ScaleSpine) > 0.0001f )
				return true;
			if( Mathf.Abs(m_ScaleData[eKind.HIP] - temp.m_ScaleHip) > 0.0001f )
				return true;
			if( Mathf.Abs(m_ScaleData[eKind.BREAST] - temp.m_ScaleBreast) > 0.0001f )
				return true;
			if( Mathf.Abs(m_ScaleData[eKind.ARMS] - temp.m_ScaleArms) > 0.0001f )
				return true;
			if( Mathf.Abs(m_ScaleData[eKind.LEGS] - temp.m_ScaleLegs) > 0.0001f )
				return true;
			return false;
		}
	};
}
