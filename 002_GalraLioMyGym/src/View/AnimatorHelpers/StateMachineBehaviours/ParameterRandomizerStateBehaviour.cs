/*
 * Writes a random value into one animator parameter on state enter, exit and/or update, fitting
 * the value to the parameter's type in the controller. The type is looked up by name hash and
 * cached per animator, and unknown names are treated as Float.
 */
using UnityEngine;

namespace GalraLio.MyGym.View.AnimatorHelpers.StateMachineBehaviours
{
	public class ParameterRandomizerStateBehaviour : StateMachineBehaviour
	{
		public string parameterName = string.Empty;
		public bool generateOnEnter = true;
		public bool generateOnExit;
		public bool generateOnUpdate;
		public float min;
		public float max = 1f;

		private Animator cachedAnimator;
		private AnimatorControllerParameterType cachedParameterType = AnimatorControllerParameterType.Float;

		private int paramId;

		void OnEnable()
		{
			// The hash is computed only when the range is non-empty (min < max) and a name is set;
			// otherwise paramId stays 0 and generation on update is skipped.
			if( min < max && parameterName.Length > 0 && paramId == 0 )
				paramId = Animator.StringToHash( parameterName );
		}

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			if( generateOnEnter )
			{
				UpdateCachedAnimator( animator );
				GenerateNewParamValue( animator );
			}
		}

		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			if( generateOnExit )
			{
				UpdateCachedAnimator( animator );
				GenerateNewParamValue( animator );
			}
		}

		public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			if( paramId == 0 )
				return;

			if( generateOnUpdate )
			{
				UpdateCachedAnimator( animator );
				GenerateNewParamValue( animator );
			}
		}

		void UpdateCachedAnimator( Animator animator )
		{
			if( animator != cachedAnimator )
			{
				cachedAnimator = animator;
				cachedParameterType = GetParameterType( animator );
			}
		}

		AnimatorControllerParameterType GetParameterType( Animator animator )
		{
			// Matches by hash against every controller parameter; the first match wins.
			for( int i = 0, length = animator.parameters.Length; i < length; i++ )
			{
				if( animator.parameters[i].nameHash == paramId )
					return animator.parameters[i].type;
			}

			return AnimatorControllerParameterType.Float;
		}

		void GenerateNewParamValue( Animator animator )
		{
			switch( cachedParameterType )
			{
				case AnimatorControllerParameterType.Float:
					float floatValue = UnityEngine.Random.Range( min, max );
					animator.SetFloat( paramId, floatValue );
					break;
				case AnimatorControllerParameterType.Int:
					// The int upper bound of Random.Range is exclusive, so +1 makes max inclusive:
					// min 0 and max 2.9 truncate to Range(0, 3), which gives 0, 1 or 2.
					int intValue = UnityEngine.Random.Range( (int)min, (int)max + 1 );
					animator.SetInteger( paramId, intValue );
					break;
				case AnimatorControllerParameterType.Bool:
					// The two outcomes are equally likely; for triggers, 0 sets the trigger and 1
					// resets it.
					int boolValue = UnityEngine.Random.Range( 0, 2 );
					animator.SetBool( paramId, boolValue == 0 );
					break;
				case AnimatorControllerParameterType.Trigger:
					int triggerValue = UnityEngine.Random.Range( 0, 2 );
					if( triggerValue == 0 )
						animator.SetTrigger( paramId );
					else
						animator.ResetTrigger( paramId );
					break;
			}
		}
	}
}
