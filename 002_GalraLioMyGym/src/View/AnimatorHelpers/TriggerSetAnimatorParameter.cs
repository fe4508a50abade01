/*
 * Drives one animator parameter from 3D trigger occupancy: the enter value is applied when the
 * first collider enters and the exit value when the last one leaves. Colliders inside are kept in
 * a list, so overlapping entries count as one occupied period.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GalraLio.MyGym.View.AnimatorHelpers
{
	[AddComponentMenu("Kingdom/View/Animator Helpers/Set Animator Parameter On Trigger")]
    public class TriggerSetAnimatorParameter : MonoBehaviour
    {
		[Tooltip("Use Animator from this object if empty.")]
	    public Animator animator;

	    public string parameterName = string.Empty;
	    public AnimatorControllerParameterType parameterType = AnimatorControllerParameterType.Float;
		public bool boolOrTriggerValueOnEnter = true;
		public bool boolOrTriggerValueOnExit;
	    public int integerValueOnEnter = 1;
	    public int integerValueOnExit;
	    public float floatValueOnEnter = 1f;
	    public float floatValueOnExit;

	    private int paramId;

	    private List<Collider> enteredColliders;

	    private static readonly int collidersListInitialReserve = 8;

	    void Start()
	    {
		    // Falls back to the Animator on this object; with none, or with no parameter name, the
		    // component disables itself and never creates the list.
		    if( animator == null )
			    animator = GetComponent<Animator>();

		    if( animator == null || parameterName == string.Empty )
		    {
			    enabled = false;
			    return;
		    }

			paramId = Animator.StringToHash( parameterName );

		    enteredColliders = new List<Collider>( collidersListInitialReserve );
		}

	    void Update()
	    {
		    // Colliders destroyed while inside compare equal to null in Unity and are pruned each
		    // frame; if that empties the list, the exit value is applied as if they had left. A
		    // destroyed animator disables the component.
		    if( animator == null || enteredColliders == null )
			    enabled = false;
		    else if( enteredColliders.Count > 0 )
		    {
				enteredColliders.RemoveAll(x => x == null);
			    if( enteredColliders.Count == 0 )
				    SetParameterOnExit();
		    }
	    }

	    void OnTriggerEnter( Collider other )
	    {
		    if( animator == null || enteredColliders == null )
			    return;

		    // Contains keeps each collider once. The enter value fires only when exactly one
		    // occupant remains after the call: a second collider entering gives Count 2 and
		    // changes nothing.
		    if( !enteredColliders.Contains(other) )
			    enteredColliders.Add( other );

		    if( enteredColliders.Count == 1 )
			    SetParameterOnEnter();
	    }

	    void OnTriggerExit( Collider other )
	    {
		    if( animator == null || enteredColliders == null )
			    return;

			// Removing an untracked collider does nothing to the list, but the exit value is still
			// applied whenever the list ends up empty.
			enteredColliders.Remove( other );

		    if( enteredColliders.Count == 0 )
			    SetParameterOnExit();
	    }

	    void SetParameterOnEnter()
		{
			switch( parameterType )
			{
				case AnimatorControllerParameterType.Float:
					animator.SetFloat( paramId, floatValueOnEnter );
					break;
				case AnimatorControllerParameterType.Int:
					animator.SetInteger( paramId, integerValueOnEnter );
					break;
				case AnimatorControllerParameterType.Bool:
					animator.SetBool( paramId, boolOrTriggerValueOnEnter );
					break;
				case AnimatorControllerParameterType.Trigger:
					// For triggers, the bool field decides between firing the trigger and clearing
					// it.
					if( boolOrTriggerValueOnEnter )
						animator.SetTrigger( paramId );
					else
						animator.ResetTrigger( paramId );
					break;
		    }
	    }

	    void SetParameterOnExit()
	    {
		    switch( parameterType )
		    {
			    case AnimatorControllerParameterType.Float:
				    animator.SetFloat( paramId, floatValueOnExit );
				    break;
			    case AnimatorControllerParameterType.Int:
				    animator.SetInteger( paramId, integerValueOnExit );
				    break;
			    case AnimatorControllerParameterType.Bool:
				    animator.SetBool( paramId, boolOrTriggerValueOnExit );
				    break;
			    case AnimatorControllerParameterType.Trigger:
				    if( boolOrTriggerValueOnExit )
					    animator.SetTrigger( paramId );
				    else
					    animator.ResetTrigger( paramId );
				    break;
		    }
	    }
    }
}
