/*
 * Calls ApplyExtraTurnRotation on the GameObject's CharacterCore on every update while its
 * animator state plays. The component is fetched on enter and cached, and the other callbacks are
 * empty.
 */
using UnityEngine;
using UnityEngine.AI;

namespace App
{
	public class ExtraTurnRotation : StateMachineBehaviour
	{
		private CharacterCore m_Chara;

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			// GetComponent runs only while the cache is null, so a missing CharacterCore is looked
			// up again on each later enter.
			if(m_Chara == null){
				m_Chara = animator.gameObject.GetComponent<CharacterCore>();
			}
		}

		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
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
			// Does nothing when no CharacterCore was found.
			if(m_Chara != null){
				m_Chara.ApplyExtraTurnRotation();
			}
		}
	
		override public void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
		}
	}
}
