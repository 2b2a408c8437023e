/*
 * Ties the CROUCH flag of the Character's m_PrgF to an animator state. The flag is passed to
 * Utility.orFLAG on entry and on each update, and to Utility.clrFLAG on exit. The Character is
 * looked up once and then cached.
 */
using UnityEngine;
using UnityEngine.AI;

namespace App {
	public class CrouchOn : StateMachineBehaviour
	{
		private Character m_Chara;
	
		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			// The lookup runs only here, so update and exit do nothing until an enter has found a
			// Character.
			if(m_Chara == null){
				m_Chara = animator.gameObject.GetComponent<Character>();
			}
			
			if(m_Chara != null){
				Utility.orFLAG(ref m_Chara.m_PrgF, (uint)Character.PrgFlag.CROUCH);
			}
		}

		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			if(m_Chara != null){
				Utility.clrFLAG(ref m_Chara.m_PrgF, (uint)Character.PrgFlag.CROUCH);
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
			// Reapplied on every update while the state is active, not just on entry.
			if(m_Chara != null){
				Utility.orFLAG(ref m_Chara.m_PrgF, (uint)Character.PrgFlag.CROUCH);
			}
		}
	
		override public void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
		}
	}
}
