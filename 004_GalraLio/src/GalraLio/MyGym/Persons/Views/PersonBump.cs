/*
 * Plays a scale ping-pong on the person's object each time it becomes selected. On Start it reads
 * the Persona and actor settings from the sibling PersonView and subscribes to selection changes.
 * Deselection triggers nothing.
 */
using GalraLio.MyGym.View.Actors;
using GalraLio.MyGym.View.Actors.Settings;
using UnityEngine;


namespace GalraLio.MyGym.Persons.Views
{
	public class PersonBump : MonoBehaviour
	{
	    private CharacterActorSettings actorSettings;

	    public Persona Person { get; set; }

	    protected void Start()
		{
		    var view = GetComponent<PersonView>();
		    Person = view.Person;

		    Person.SelectionChanged += PersonOnSelectionChanged;
		    actorSettings = view.ActorSettings;
		}

	    private GameObject assignedCursor;

	    private void PersonOnSelectionChanged(bool selected)
	    {
	        if (selected)
	        {
	            Animate();
	        }
	    }

	    private void Animate()
	    {
	        // Skipped when the target scale is a zero vector or the time is not positive; one
	        // ping-pong loop scales out and back once.
	        if (actorSettings.selectionPingScale.magnitude > 0 && actorSettings.selectionPingTime > 0)
	        {
	            LeanTween.scale(gameObject, actorSettings.selectionPingScale, actorSettings.selectionPingTime)
	                .setLoopPingPong(1);
	        }
	    }
	}
}
