/*
 * Sets a target object's active state from touch or mouse input sampled once, at Awake, at Start,
 * or both, optionally after a delay. The condition holds when the touch count lies within
 * touchesMin..touchesMax inclusive or the chosen mouse button is held. Invert flips the condition,
 * and deactivateToo decides whether a false result turns the object off.
 */
using UnityEngine;

namespace GalraLio.MyGym.View
{
	/// <summary>
	/// Activates object under certain conditions.
	/// </summary>
	[AddComponentMenu("Kingdom/View/Actions/Activate If Touching")]
	public class ActivateIfTouching : MonoBehaviour
	{
		#region Properties

		[SerializeField] protected GameObject objectToActivate;

		[SerializeField] [Tooltip("True: - check state and activate when Awake() invoked.")]
		protected bool activateOnAwake;

		[SerializeField] [Tooltip("True: check state and activate when Start() invoked.")]
		protected bool activateOnStart;

		[SerializeField] [Tooltip("Check with a specified delay amount.")]
		protected float delayCheck;

		[SerializeField] [Tooltip("True: deactivate instead.")]
		protected bool invert;

		[SerializeField] [Tooltip("True: also deactivate, if conditions not met. False: do not touch state.")]
		protected bool deactivateToo;

		[SerializeField] protected int touchesMin = 1;
		[SerializeField] protected int touchesMax = 10;

		[SerializeField] [Tooltip("Mouse button number to check (-1: do not check mouse).")]
		protected int mouseActivationButton = -1;

		#endregion

		#region Unity methods

		void Awake()
		{
			if (objectToActivate != null && activateOnAwake)
				if (delayCheck > 0.0f)
				{
					// Invoke looks the method up by name, so renaming PerformActivation silently
					// breaks delayed checks.
					Invoke("PerformActivation", delayCheck);
				}
				else
				{
					PerformActivation();
				}
		}

		void Start()
		{
			if (objectToActivate != null && activateOnStart)
				if (delayCheck > 0.0f)
				{
					Invoke("PerformActivation", delayCheck);
				}
				else
				{
					PerformActivation();
				}
		}

		#endregion

		#region Private methods

		void PerformActivation()
		{
			// With invert set and no input, false ^ true = true activates the object; with invert
			// set and two fingers down within 1..10, the object is turned off only if
			// deactivateToo is set.
			if (((Input.touchCount >= touchesMin && Input.touchCount <= touchesMax)
			     || (mouseActivationButton >= 0 && Input.mousePresent && Input.GetMouseButton(mouseActivationButton))
			    ) ^ invert)
				objectToActivate.SetActive(true);
			else if (deactivateToo)
				objectToActivate.SetActive(false);
		}

		#endregion
	}
}
