/*
 * Notifies an IAnimationComplete on the animator's object each time the state reaches the end of a
 * cycle, passing the number of cycles completed.
 */
using UnityEngine;

namespace GalraLio.MyGym.View.AnimatorHelpers.StateMachineBehaviours
{
	public class AnimationCompleteStateBehaviour : StateMachineBehaviour
	{
		public bool signalOnUpdate = true;
		public bool signalOnExit;

		int lastLoop;

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			lastLoop = 0;
		}

		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			if( signalOnExit && !stateInfo.loop && lastLoop == 0 )
				SendSignal( animator );

			lastLoop = 0;
		}

		public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			// lastLoop counts cycles already signalled. A looping state signals at normalizedTime
			// 1, 2, 3 with 1, 2, 3. A non-looping state signals once, and its exit signals only
			// when update never did.
			if( !signalOnUpdate || ( !stateInfo.loop && lastLoop != 0 ) || stateInfo.normalizedTime < lastLoop + 1f - Mathf.Epsilon)
				return;

			SendSignal( animator );
			lastLoop++;
		}

		void SendSignal( Animator animator )
		{
			animator.gameObject.GetComponent<IAnimationComplete>()?.OnAnimationComplete(lastLoop + 1);
		}
	}
}
