/*
 * Ties the IK_FOLLOW_OFF flag in the Character's m_No2F to an animator state. The flag goes to
 * Utility.orFLAG on enter and on every update, and to Utility.clrFLAG on exit. The Character found
 * on the first successful lookup is cached for reuse.
 */
using UnityEngine;
using UnityEngine.AI;

namespace App
{
	/// <summary>
	/// IK切るかのフラグON
	/// </summary>
	public class IKFollowOff : StateMachineBehaviour
	{
		private Character m_Chara;
	
		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			// The lookup happens only on enter, and only while the cache is empty; update and exit
			// depend on it.
			if(m_Chara == null){
				m_Chara = animator.gameObject.GetComponent<Character>();
			}
			
			if(m_Chara != null){
				Utility.orFLAG(ref m_Chara.m_No2F, (uint)Character.No2Flag.IK_FOLLOW_OFF);
			}
		}

		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			if(m_Chara != null){
				Utility.clrFLAG(ref m_Chara.m_No2F, (uint)Character.No2Flag.IK_FOLLOW_OFF);
			}
		}
	
		public override void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
		{
		}
	
		public override void OnStateMachineExit(Animator animator, int stateMachinePathHash)
		{
		}
	
		override public void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
		}
		
		override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			if(m_Chara != null){
				// Repeated on every update, so the flag is reasserted for the whole state and not
				// only at entry.
				Utility.orFLAG(ref m_Chara.m_No2F, (uint)Character.No2Flag.IK_FOLLOW_OFF);
			}
		}
	
		override public void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
		}
	}
}
