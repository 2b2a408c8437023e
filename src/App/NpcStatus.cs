/*
 * Holds an NPC's tunable search, chase, movement and attack values. Each one is stored in a
 * Utility CheckFloat and exposed through a float property that reads and writes its Param.
 * Defaults come from the field initializers. RegistIllegalCheckList hands all thirteen wrappers to
 * a caller's ISecureValue list, so an outside checker can scan them together.
 */
using System;
using System.Collections.Generic;
using static App.Utility;

namespace App{
	[Serializable]
	public class NpcStatus{
		/// <summary>
		/// These defaults stay in effect until a setter overwrites them; for example, the search
		/// angle starts at 45 and the search length at 10.
		/// </summary>
		CheckFloat m_SearchMin		= new CheckFloat(1);
		CheckFloat m_SearchAng 		= new CheckFloat(45);
		CheckFloat m_SearchLength   = new CheckFloat(10);
		CheckFloat m_ChaseTime		 = new CheckFloat(10);
		CheckFloat m_ChaseRadius	 = new CheckFloat(5);
		CheckFloat m_MoveSpeed		= new CheckFloat(5);
		CheckFloat m_MoveAccel		= new CheckFloat(1);
		CheckFloat m_AngularSpeed	 = new CheckFloat(10);
		CheckFloat m_AttackFreq		= new CheckFloat(5);
		CheckFloat m_ReticleRange	 = new CheckFloat(5);
		CheckFloat m_AttackAssist	 = new CheckFloat(0);
		CheckFloat m_StepLength	 = new CheckFloat(0);
		CheckFloat m_ThrowRate	 = new CheckFloat(1);


		public float SearchMin		{get{return m_SearchMin.Param;}set{m_SearchMin.Param = value;}}
		public float SearchAng 		{get{return m_SearchAng.Param;}set{m_SearchAng.Param = value;}}
		public float SearchLength    {get{return m_SearchLength.Param;}set{m_SearchLength.Param = value;}}
		public float ChaseTime 		{get{return m_ChaseTime.Param;}set{m_ChaseTime.Param = value;}}
		public float ChaseRadius	{get{return m_ChaseRadius.Param;}set{m_ChaseRadius.Param = value;}}
		public float MoveSpeed		{get{return m_MoveSpeed.Param;}set{m_MoveSpeed.Param = value;}}
		public float MoveAccel		{get{return m_MoveAccel.Param;}set{m_MoveAccel.Param = value;}}
		public float AngularSpeed 	{get{return m_AngularSpeed.Param;}set{m_AngularSpeed.Param = value;}}
		public float AttackFreq		{get{return m_AttackFreq.Param;}set{m_AttackFreq.Param = value;}}
		public float ReticleRange 	{get{return m_ReticleRange.Param;}set{m_ReticleRange.Param = value;}}
		public float AttackAssist 	{get{return m_AttackAssist.Param;}set{m_AttackAssist.Param = value;}}
		public float StepLength 	{get{return m_StepLength.Param;}set{m_StepLength.Param = value;}}
		public float ThrowRate 	    {get{return m_ThrowRate.Param;}	set{	m_ThrowRate.Param = value;}}



		/// <summary>
		/// Appends to the list without clearing it, so calling it twice adds each wrapper twice,
		/// and the list must be non-null. A new CheckFloat field has to be added here as well, or
		/// the scan leaves it out.
		/// </summary>
		public void RegistIllegalCheckList(ref List<ISecureValue>list){
			list.Add(m_SearchMin);
			list.Add(m_SearchAng);
			list.Add(m_SearchLength);
			list.Add(m_ChaseTime);
			list.Add(m_ChaseRadius);
			list.Add(m_MoveSpeed);
			list.Add(m_MoveAccel);
			list.Add(m_AngularSpeed);
			list.Add(m_AttackFreq);
			list.Add(m_ReticleRange);
			list.Add(m_AttackAssist);
			list.Add(m_StepLength);
			list.Add(m_ThrowRate);
		}
	}
}
