/*
 * Sets one animator parameter on the state's own animator or on animators found relative to it
 * (parent, siblings, direct children or a whole child tree), at state enter, exit and/or update.
 * The value is either a fixed MultiTypeValue or is copied from another parameter of the source
 * animator. An optional slash-separated objectPath narrows the targets to children whose names
 * match each path segment level by level. The entered flag pairs enter with exit, so repeated
 * enters do nothing and exit acts only after an enter.
 */
using UnityEngine;

namespace GalraLio.MyGym.View.AnimatorHelpers.StateMachineBehaviours
{
	public class SetParameterStateBehaviour : StateMachineBehaviour
	{
		public enum SetOn
		{
			Self,
			Parent,
			Siblings,
			SelfAndSiblings,
			Childs,
			ChildsTree
		}

		public string parameterName = string.Empty;
		public SetOn setFor;
		[Tooltip("Object path, relative to object with animator and setFor value (parent of object for 'Parent' value, self for others).")]
		public string objectPath = string.Empty;
		public MultiTypeValue value;
		[Tooltip("Copy value from other animator parameter of this object instead of setting it directly. Not valid for trigger values.")]
		public string otherParameter = string.Empty;

		public bool setOnEnter = true;
		public bool setOnExit;
		public bool setOnUpdate;

		/// <summary>
		/// True between a handled enter and its exit; it also gates the update.
		/// </summary>
		bool entered;
		int paramId;
		int otherParamId;
		string[] objectPaths;

		void OnEnable()
		{
			// An empty parameterName leaves paramId at 0, which turns every state callback into a
			// no-op.
			if( parameterName.Length > 0 && paramId == 0 )
				paramId = Animator.StringToHash( parameterName );

			// A non-zero otherParamId switches SetParameter from the fixed value to copying.
			if( otherParameter.Length > 0 && otherParamId == 0 )
				otherParamId = Animator.StringToHash( otherParameter );

			if(objectPath.Length > 0 && objectPaths == null)
			{
				// Each segment is matched against child names at one depth: "Body/Head" means a
				// child named Body, then that child's child named Head.
				objectPaths = objectPath.Split( '/' );
				if( objectPaths == null || objectPaths.Length == 0 )
				{
					objectPaths = new string[1];
					objectPaths[0] = objectPath;
				}
			}
		}

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			if( paramId == 0 || entered )
				return;

			entered = true;
			if( setOnEnter )
				PropagateProperty( animator );
		}

		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			if( !entered || paramId == 0 )
				return;

			entered = false;
			if( setOnExit )
				PropagateProperty( animator );
		}

		public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			if( paramId == 0 )
				return;

			if( entered && setOnUpdate )
				PropagateProperty( animator );
		}

		public void PropagateProperty( Animator animator )
		{
			switch( setFor )
			{
				case SetOn.Self:
					SetParameter( animator, animator );
					break;
				case SetOn.Parent:
				{
					var parent = animator.transform.parent.GetComponent<Animator>();
					if( parent != null )
						SetParameter( animator, parent );
					break;
				}
				case SetOn.Siblings:
					SetOnChilds( animator, null, animator.transform.parent, 0, false );
					break;
				case SetOn.SelfAndSiblings:
					SetParameter( animator, animator );
					// Self is set directly and then skipped while walking its parent's children.
					SetOnChilds( animator, animator.transform, animator.transform.parent, 0, false );
					break;
				case SetOn.Childs:
					SetOnChilds( animator, null, animator.transform, 0, false );
					break;
				case SetOn.ChildsTree:
					SetOnChilds( animator, null, animator.transform, 0, true );
					break;
			}
		}

		public void SetOnChilds( Animator thisAnimator, Transform ignore, Transform transform, int depth, bool deep )
		{
			if( transform == null )
				return;

			for( int i = 0; i < transform.childCount; i++ )
			{
				Transform child = transform.GetChild( i );

				if( child == null || (ignore != null && ignore == child) )
					continue;

				// Without a path, every visited child with an Animator is set, and the walk
				// recurses only when deep is true.
				if( objectPaths == null || objectPaths.Length == 0 )
				{
					var childAnimator = child.GetComponent<Animator>();
					if( childAnimator != null )
						SetParameter( thisAnimator, childAnimator );

					if( deep )
						SetOnChilds( thisAnimator, ignore, child, depth + 1, deep );
				}
				else if( depth < objectPaths.Length && child.name == objectPaths[depth] )
				{
					// Only the object matching the last segment is set; intermediate matches just
					// continue the descent, and deep has no effect here. Every child with a
					// matching name is followed, so children sharing a name all receive the value.
					if( depth == objectPaths.Length - 1 )
					{
						var childAnimator = child.GetComponent<Animator>();
						if( childAnimator != null )
							SetParameter( thisAnimator, childAnimator );
					}

					if( depth < objectPaths.Length - 1 )
						SetOnChilds( thisAnimator, ignore, child, depth + 1, deep );
				}
			}
		}

		public void SetParameter( Animator fromAnimator, Animator toAnimator )
		{
			if( otherParamId != 0 )
			{
				// Finds the source parameter's type by hash; triggers, other types and a missing
				// parameter leave the target unchanged.
				for( int i = 0; i < fromAnimator.parameterCount; i++ )
				{
					AnimatorControllerParameter parameter = fromAnimator.GetParameter( i );

					if( parameter.nameHash != otherParamId )
						continue;

					switch( parameter.type )
					{
						case AnimatorControllerParameterType.Float:
							// Read from otherParameter on the source and written under
							// parameterName on the target.
							toAnimator.SetFloat( paramId, fromAnimator.GetFloat( otherParamId ) );
							break;
						case AnimatorControllerParameterType.Int:
							toAnimator.SetInteger( paramId, fromAnimator.GetInteger( otherParamId ) );
							break;
						case AnimatorControllerParameterType.Bool:
							toAnimator.SetBool( paramId, fromAnimator.GetBool( otherParamId ) );
							break;
						default:
							return;
					}
					break;
				}
				return;
			}
			
			value.SetParameter( paramId, toAnimator );
		}

		[System.Serializable]
		public class MultiTypeValue
		{
			public AnimatorControllerParameterType parameterType = AnimatorControllerParameterType.Float;
			public bool boolOrTriggerValue;
			public int integerValue;
			public float floatValue;

			public void SetParameter( int parameterId, Animator animator )
			{
				switch( parameterType )
				{
					case AnimatorControllerParameterType.Float:
						animator.SetFloat( parameterId, floatValue );
						break;
					case AnimatorControllerParameterType.Int:
						animator.SetInteger( parameterId, integerValue );
						break;
					case AnimatorControllerParameterType.Bool:
						animator.SetBool( parameterId, boolOrTriggerValue );
						break;
					case AnimatorControllerParameterType.Trigger:
						// For triggers, true fires the trigger and false clears a pending one.
						if( boolOrTriggerValue )
							animator.SetTrigger( parameterId );
						else
							animator.ResetTrigger( parameterId );
						break;
				}
			}
		}
	}
}
