/*
 * Holds the IK_LEG_OFF flag of the Character's m_No2F for the length of an animator state. The
 * flag goes to Utility.orFLAG on enter and on each update, and to Utility.clrFLAG on exit. The
 * Character is cached after the first successful lookup.
 */
using UnityEngine;
using UnityEngine.AI;

namespace App
{
	public class IKLegOff : StateMachineBehaviour
	{
		private Character m_Chara;
	
		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			if(m_Chara == null){
				m_Chara = animator.gameObject.GetComponent<Character>();
			}

			// If the animator's GameObject has no Character component, every callback here does
			// nothing.
			if(m_Chara != null){
				Utility.orFLAG(ref m_Chara.m_No2F, (uint)Character.No2Flag.IK_LEG_OFF);
			}
		}

		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{

			if(m_Chara != null){
				Utility.clrFLAG(ref m_Chara.m_No2F, (uint)Character.No2Flag.IK_LEG_OFF);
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
			// Reapplied on every update, which keeps the flag asserted while the state plays.
			if(m_Chara != null){
				Utility.orFLAG(ref m_Chara.m_No2F, (uint)Character.No2Flag.IK_LEG_OFF);
			}
		}
	
		override public void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
		}
	}
}
