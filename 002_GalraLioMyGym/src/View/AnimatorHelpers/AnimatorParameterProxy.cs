/*
 * Exposes one Animator parameter, chosen by name, as bool, int, float and trigger properties, so
 * other components can read or write it without handling hashes. Start resolves the Animator and
 * hashes the name once. Until then, or if setup fails, every getter returns a default and every
 * setter does nothing. The private Set/Get methods only wrap these properties.
 */
using UnityEngine;

namespace GalraLio.MyGym.View.AnimatorHelpers
{
    [AddComponentMenu("Kingdom/View/Animator Helpers/Animator Parameter Proxy")]
    public class AnimatorParameterProxy : MonoBehaviour
    {
        public string parameterName;

        [Tooltip("Use Animator from this object if empty.")]
        public Animator animator;

        /// <summary>
        /// A hashed parameter id of 0 means the parameter was never resolved, and every accessor
        /// checks it before touching animator.
        /// </summary>
        int parameterId = 0;

        public bool boolParameter
        {
            get
            {
                if (parameterId == 0) return false;
                return animator.GetBool(parameterId);
            }
            set
            {
                if (parameterId != 0)
                {
                    animator.SetBool(parameterId, value);
                }
            }
        }

        public int intParameter
        {
            get
            {
                if (parameterId == 0) return 0;
                return animator.GetInteger(parameterId);
            }
            set
            {
                if (parameterId != 0)
                {
                    animator.SetInteger(parameterId, value);
                }
            }
        }

        public float floatParameter
        {
            get
            {
                if (parameterId == 0) return 0;
                return animator.GetFloat(parameterId);
            }
            set
            {
                if (parameterId != 0)
                {
                    animator.SetFloat(parameterId, value);
                }
            }
        }

        /// <summary>
        /// This property is write-only: true fires the trigger, and false clears a pending one with
        /// ResetTrigger.
        /// </summary>
        public bool triggerParameter
        {
            set
            {
                if (parameterId != 0)
                {
                    if (value)
                        animator.SetTrigger(parameterId);
                    else
                        animator.ResetTrigger(parameterId);
                }
            }
        }

        void Start()
        {
            // An empty name disables the component and leaves parameterId at 0, so all accessors
            // stay inert.
            if (parameterName.Length > 0)
            {
                // Falls back to the Animator on this GameObject only when none was assigned. If
                // neither exists, the component disables itself before hashing the name.
                if ((animator == null) && ((animator = GetComponent<Animator>()) == null))
                {
                    enabled = false;
                    return;
                }

                parameterId = Animator.StringToHash(parameterName);
            }
            else
            {
                enabled = false;
            }
        }

        void SetBoolParameter(bool value)
        {
            boolParameter = value;
        }

        bool GetBoolParameter()
        {
            return boolParameter;
        }

        void SetIntParameter(int value)
        {
            intParameter = value;
        }

        int GetIntParameter()
        {
            return intParameter;
        }

        void SetFloatParameter(float value)
        {
            floatParameter = value;
        }

        float GetFloatParameter()
        {
            return floatParameter;
        }

        void SetTriggerParameter(bool value)
        {
            triggerParameter = value;
        }
    }
}
