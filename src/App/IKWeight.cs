/*
 * Holds inspector settings for a start delay and an easing curve on an animator state, and caches
 * the GameObject's Character on enter. All of its other state callbacks are empty. GetEase
 * converts the chosen eEaseType into the matching Utility.Ease value.
 */
using UnityEngine;
using UnityEngine.AI;

namespace App
{
	public class IKWeight : StateMachineBehaviour
	{
		private Character m_Chara;

		public enum eEaseType
		{
			Linear,		//リニア.イージング適用しない
			EaseIn,		//緩やかに開始
			EaseOut, 	//緩やかに終了
			EaseInOut,	//緩やかに開始と終了
			EaseInOut2,	//緩やかに開始と終了2
		}

		[SerializeField] float m_StartDelay;
		/// <summary>
		/// Because this field is serialized, a value set in the inspector on the state replaces
		/// this EaseInOut default.
		/// </summary>
		[SerializeField] eEaseType m_EaseType = eEaseType.EaseInOut;

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			if(m_Chara == null){
				m_Chara = animator.gameObject.GetComponent<Character>();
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
		}
	
		override public void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
		}

		/// <summary>
		/// Each of the five eEaseType values returns the Utility.Ease member of the same name; for
		/// example, EaseOut gives Utility.Ease.EaseOut.
		/// </summary>
		Utility.Ease GetEase(eEaseType type){
			switch(m_EaseType){
				case eEaseType.Linear:
				return Utility.Ease.Linear;
				case eEaseType.EaseIn:
				return Utility.Ease.EaseIn;
				case eEaseType.EaseOut:
				return Utility.Ease.EaseOut;
				case eEaseType.EaseInOut:
				return Utility.Ease.EaseInOut;
				case eEaseType.EaseInOut2:
				return Utility.Ease.EaseInOut2;
			}

			// Reached only when an integer outside the five defined values is cast to eEaseType;
			// such input falls back to Linear.
			return Utility.Ease.Linear;
		}
	}
}
