/*
 * Turns a target object on at Start: at once when activationDelay is zero or less, otherwise
 * through a coroutine after that many seconds.
 */
using System.Collections;
using UnityEngine;

namespace GalraLio.MyGym.View
{
	/// <summary>
	/// Activates object under certain conditions.
	/// </summary>
	[AddComponentMenu("Kingdom/View/Actions/Delayed Activator")]
	public class DelayedActivator : MonoBehaviour
	{
		#region Properties

		[SerializeField] protected GameObject objectToActivate;

	    [SerializeField] protected float activationDelay = 1f;

		#endregion

		#region Unity methods

		void Start()
		{
			if (objectToActivate != null)
			    if (activationDelay > 0.0f)
				{
				    StartCoroutine(ActivateJob());
				}
				else
				{
				    objectToActivate.SetActive(true);
				}
		}

        private IEnumerator ActivateJob()
        {
            if (activationDelay > 0.0f)
                yield return new WaitForSeconds(activationDelay);

            // Checked again because the target may be destroyed during the wait; the coroutine
            // also stops if this component's object is disabled.
            if (objectToActivate != null)
                objectToActivate.SetActive(true);
        }

		#endregion
	}
}
