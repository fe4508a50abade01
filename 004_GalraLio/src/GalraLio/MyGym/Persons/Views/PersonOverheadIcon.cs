/*
 * Exposes the sibling Button's click event, looking the Button up on first access and caching it.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


namespace GalraLio.MyGym.Persons.Views
{
	public class PersonOverheadIcon : MonoBehaviour
	{
	    private Button button;

	    public UnityEvent OnClick
	    {
	        get
	        {
	            if (button == null)
	            {
	                button = GetComponent<Button>();
	            }

	            // Returns null when the object has no Button, and the lookup is repeated on later
	            // accesses until one is found.
	            return button?.onClick;
	        }
	    }
	}
}
