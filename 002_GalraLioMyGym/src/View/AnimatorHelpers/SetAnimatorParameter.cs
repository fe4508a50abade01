/*
 * Writes one configured value into an Animator parameter once, at Start, picking the setter from
 * parameterType. Bool and trigger share boolOrTriggerValue, and for a trigger, false resets it
 * instead of firing it.
 */
using UnityEngine;

namespace GalraLio.MyGym.View.AnimatorHelpers
{
    [AddComponentMenu("Kingdom/View/Animator Helpers/Set Animator Parameter")]
    public class SetAnimatorParameter : MonoBehaviour
    {
        [Tooltip("Use Animator from this object if empty.")]
        public Animator animator;

        public string parameterName = string.Empty;
        public AnimatorControllerParameterType parameterType = AnimatorControllerParameterType.Float;

        public bool boolOrTriggerValue = false;
        public int integerValue = 0;
        public float floatValue = 0;

        int paramId = 0;

        void Start()
        {
            if (animator == null)
            {
                animator = GetComponent<Animator>();
            }

            // Without an Animator on the field or on this object, nothing is hashed or set.
            if (animator != null)
            {
                paramId = Animator.StringToHash(parameterName);

                SetParameter();
            }
        }

        /// <summary>
        /// This is only reached from Start after the Animator null check, so animator and paramId
        /// are already resolved here.
        /// </summary>
        void SetParameter()
        {
            switch (parameterType)
            {
                case AnimatorControllerParameterType.Float:
                    animator.SetFloat(paramId, floatValue);
                    break;

                case AnimatorControllerParameterType.Int:
                    animator.SetInteger(paramId, integerValue);
                    break;

                case AnimatorControllerParameterType.Bool:
                    animator.SetBool(paramId, boolOrTriggerValue);
                    break;

                // True calls SetTrigger; false calls ResetTrigger to clear a trigger that may
                // already be set.
                case AnimatorControllerParameterType.Trigger:
                    if (boolOrTriggerValue)
                    {
                        animator.SetTrigger(paramId);
                    }
                    else
                    {
                        animator.ResetTrigger(paramId);
                    }
                    break;
            }
        }
    }
}
