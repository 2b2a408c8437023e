/*
 * Drives the upper-body layer from the animator. Entering a state named "Throw" sends
 * OnUpperBodyLayerChange with 1.0 to components on the animator's GameObject, and leaving it sends
 * 0.0. Entering or leaving the owning state machine only writes a debug log line.
 */
using UnityEngine;
using UnityEngine.AI;

namespace App
{
	public class CharaUpperBody : StateMachineBehaviour
	{
		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			// IsName matches only the "Throw" state, so any other state using this behaviour sends
			// nothing.
			if(stateInfo.IsName("Throw") == true)
			{
				animator.SendMessage("OnUpperBodyLayerChange", 1.0f);
			}
		}

		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			if(stateInfo.IsName("Throw") == true)
			{
				// Paired with the enter message, so the receiver gets 0.0 when the Throw state is
				// left.
				animator.SendMessage("OnUpperBodyLayerChange", 0.0f);
			}
		}
	
		public override void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
		{
            AppDebug.Debug.Log("********************* OnStateMachineEnter");
		}
	
		public override void OnStateMachineExit(Animator animator, int stateMachinePathHash)
		{
			AppDebug.Debug.Log("********************* OnStateMachineExit");
		}
	
		override public void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
		}
		
		override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
		}
	
		override public void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
		}
	}
}
