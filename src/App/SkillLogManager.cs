/*
 * Keeps a per-category log of active skill effects and forwards the totals to a SkillLogCtrl found
 * under the object given to Initialize. AddSkill resolves an effect id through EffectiveParam and
 * EffectiveRangeParam, creates a SkillLogInfo and sends an Active action, which adds the effect's
 * value to that category's SkillLog. ReserveRemoveSkill only marks an entry inactive;
 * UpdateSkillLog removes it later, sending Deactive, once it has been listed for MIN_DISP_TIME
 * seconds. Initialize must run first, or Update does nothing and AddSkill returns null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using App;

namespace App
{
	public class SkillLogManager : LocalSystem<SkillLogManager>
	{
		/// <summary>
		/// m_MinDispTimeCount grows by the frame time from creation; the entry cannot be removed
		/// before it reaches m_MinDispTime.
		/// </summary>
		public class SkillLogInfo
		{
			public float m_MinDispTime;
			public float m_MinDispTimeCount;
			public bool m_IsActive;
			public SkillLogParam m_Param;
		}
		
		public class SkillLogParam
		{
			public string category;
			public float param;
		}
		
		public enum ActionType
		{
			Active,
			Deactive,
		}

		private const float MIN_DISP_TIME = 3.0f;
		
		public struct SkillLogAction
		{
			public ActionType type;
			public string category;
			public float param;
		}
		
		/// <summary>
		/// Running total for one category: m_Cnt counts active entries, m_RealNum is the raw sum
		/// and m_DispNum is that sum clamped. e.g. with bounds 0 to 50, adding 30 twice gives 60
		/// raw and 50 shown, and removing 30 then shows 30.
		/// </summary>
		public class SkillLog
		{
			public int m_Cnt;
			public float m_RealNum;
			public float m_DispNum;
			public float m_DispMax;
			public float m_DispMin;
			
			public SkillLog( float dispMax, float dispMin )
			{
				m_Cnt = 0;
				m_RealNum = 0;
				m_DispNum = 0;
				m_DispMax = dispMax;
				m_DispMin = dispMin;
			}
			
			public void Add(float param)
			{
				m_Cnt++;
				m_RealNum += param;
				m_DispNum = Mathf.Clamp( m_RealNum, m_DispMin, m_DispMax );
			}
			
			public void Remove(float param)
			{
				m_Cnt--;
				m_RealNum -= param;
				m_DispNum = Mathf.Clamp( m_RealNum, m_DispMin, m_DispMax );
			}
		}
		
		private SkillLogCtrl m_logCtrl;
		private bool mbInit = false;
		private LocalParamGetter<EffectiveParam> m_ResEffectiveParam;
		private LocalParamGetter<EffectiveRangeParam> m_ResEffectiveRangeParam;
		
		private List<SkillLogInfo> m_SkillLogInfoList = new List<SkillLogInfo>();
		private Dictionary<string, SkillLog> m_ActiveSkillDic = new Dictionary<string, SkillLog>();

		void Update()
		{
			if(mbInit)
			{
				UpdateSkillLog();
			}
		}

		public void Initialize(GameObject obj)
		{
			// If this child is missing, m_logCtrl stays null and SendSkillLog drops every action,
			// leaving the category totals untouched.
			var objLog = obj.transform.FindChild( "BackCanvas/SkillLogUI" );
			if(objLog)
			{
				m_logCtrl = objLog.GetComponent<SkillLogCtrl>();
			}
			
			if( null == m_ResEffectiveParam ){
				m_ResEffectiveParam = new LocalParamGetter<EffectiveParam>();
			}
			if( null == m_ResEffectiveRangeParam ){
				m_ResEffectiveRangeParam = new LocalParamGetter<EffectiveRangeParam>();
			}
		
			mbInit = true;
		}
		
		private void UpdateSkillLog()
		{
			var idx = 0;
			// The index advances only when nothing is removed, because RemoveAt shifts the next
			// entry into the current slot.
			while( idx < m_SkillLogInfoList.Count )
			{
				var info = m_SkillLogInfoList[idx];
				
				if( !info.m_IsActive && info.m_MinDispTimeCount >= info.m_MinDispTime ){
					RemoveSkill( info );
					m_SkillLogInfoList.RemoveAt(idx);
				}
				else{
					info.m_MinDispTimeCount += Time.deltaTime;
					++idx;
				}
			}
		}

		/// <summary>
		/// A category's SkillLog is created on its first action with the bounds given at that time,
		/// and later bounds are ignored. A Deactive call on an unseen category creates it with
		/// bounds 0 and 0.
		/// </summary>
		private void SendSkillLog(SkillLogAction action, float dispMax = 0f, float dispMin = 0f)
		{
			if(m_logCtrl == null)
			{
				return;
			}
			
			if( !m_ActiveSkillDic.ContainsKey( action.category ) ){
				m_ActiveSkillDic.Add( action.category, new SkillLog( dispMax, dispMin ) );
			}
			
			switch(action.type)
			{
				case ActionType.Active:
					m_ActiveSkillDic[action.category].Add( action.param );
					m_logCtrl.InsertSkillLog( action.category, m_ActiveSkillDic[action.category].m_DispNum );
					break;
				case ActionType.Deactive:
					// deleteFlag tells the UI that this removal takes away the category's last
					// active entry.
					bool deleteFlag = false;
					
					if( m_ActiveSkillDic[action.category].m_Cnt == 1 ){
						deleteFlag = true;
					}
					
					m_ActiveSkillDic[action.category].Remove( action.param );
					m_logCtrl.RemoveSkillLog( action.category, m_ActiveSkillDic[action.category].m_DispNum, deleteFlag );
					break;
			}
		}
		
		/// <summary>
		/// Returns null, recording nothing, when the id is empty, Initialize has not run, the range
		/// param hides the effect, or no effect text exists.
		/// </summary>
		public SkillLogInfo AddSkill( string id )
		{
			if(string.IsNullOrEmpty( id ))
			{
				return null;
			}
			
			if( m_ResEffectiveParam == null || m_ResEffectiveRangeParam == null ){
				return null;
			}
			
			float dispMax;
			float dispMin;
			if(!SkillDispCheck( id, out dispMax, out dispMin ))
			{
				return null;
			}
			
			string c = SkillUtil.GetEffectText( id, m_ResEffectiveParam, m_ResEffectiveRangeParam );
			if(string.IsNullOrEmpty( c ))
			{
				return null;
			}
			
			float dispParam = SkillUtil.GetDispParam( id, m_ResEffectiveParam );
			
			SkillLogInfo info = CreateLogInfo( c, dispParam );
			if( null == info )
			{
				return null;
			}
			m_SkillLogInfoList.Add(info);
			
			SkillLogAction action = new SkillLogAction();
			action.category = info.m_Param.category;
			action.param = info.m_Param.param;
			action.type = ActionType.Active;
			
			SendSkillLog(action, dispMax, dispMin);
			
			return info;
		}
		
		public void RemoveSkill( SkillLogInfo info )
		{
			SkillLogAction action = new SkillLogAction();
			action.category = info.m_Param.category;
			action.param = info.m_Param.param;
			action.type = ActionType.Deactive;
			SendSkillLog( action );
		}
		
		public void ReserveRemoveSkill( SkillLogInfo info )
		{
			if( null == info )
			{
				return;
			}
			info.m_IsActive = false;
		}
		
		/// <summary>
		/// Chains the id to an EffectiveParam, its category1 to an EffectiveRangeParam, and returns
		/// that param's displayFlag; the bounds are filled even when the flag is false.
		/// </summary>
		public bool SkillDispCheck( string id, out float max, out float min )
		{
			max = 0f;
			min = 0f;
			
			var effParam = m_ResEffectiveParam.Get( id );
			if(effParam == null)
			{
				return false;
			}
			
			var effRangeParam = m_ResEffectiveRangeParam.Get( effParam.category1 );
			if(effRangeParam == null)
			{
				return false;
			}
			
			max = effRangeParam.dispMax;
			min = effRangeParam.dispMin;
			
			return effRangeParam.displayFlag;
		}
		
		private SkillLogInfo CreateLogInfo( string ctg, float dispParam )
		{
			SkillLogInfo info = new SkillLogInfo();
			if(info == null)
			{
				return null;
			}
			
			info.m_IsActive = true;
			info.m_MinDispTimeCount = 0f;
			info.m_MinDispTime = MIN_DISP_TIME;
			info.m_Param = new SkillLogParam(){
				category = ctg,
				param = dispParam
			};
			
			return info;
		}
	}
}
