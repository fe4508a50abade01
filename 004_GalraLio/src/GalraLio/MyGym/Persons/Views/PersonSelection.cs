/*
 * Shows a shared selection cursor under the person while it is selected and hides it otherwise.
 * Start reads the Persona from the sibling PersonView and subscribes to selection changes. It also
 * finds the presentation character manager that hands out cursor objects. A selection made during
 * an equipment task that has an actor defers the cursor. Update then re-applies the selection
 * state each frame once the current task is no longer an equipment task.
 */
using GalraLio.MyGym.Presentation.Facades;
using GalraLio.MyGym.View.Actions;
using GalraLio.MyGym.View.Actors;
using GalraLio.MyGym.Persons.Tasks;
using System.Linq;
using UnityEngine;


namespace GalraLio.MyGym.Persons.Views
{
    public class PersonSelection : MonoBehaviour
    {
        private ICharacterActorSharedDataProvider sharedDataProvider;

	    private Persona Person { get; set; }


	    protected void Start()
	    {
	        Person = GetComponent<PersonView>().Person;
	        Person.SelectionChanged += PersonOnSelectionChanged;
	        // Looked up once here and reused for every later cursor request.
	        sharedDataProvider = FindObjectOfType<PresentationCharacterManagerBase>();
        }

        private bool shouldBeInvisible = false;
        private bool isSelected = false;

	    private void Update()
	    {
            // shouldBeInvisible is never cleared, so after the first selection change during an
            // equipment task this check passes every frame.
            if (!shouldBeInvisible)
	            return;

	        var equipmentTask = Person.CurrentTask as IEquipmentTask;
	        if (equipmentTask != null)
	            return;

	        // Safe to repeat every frame: showing does nothing when a cursor is already assigned,
	        // and hiding does nothing when none is.
	        ShowOrHide(isSelected);
        }

	    private void PersonOnSelectionChanged(bool selected)
	    {
	        isSelected = selected;

	        var equipmentTask = Person.CurrentTask as IEquipmentTask;
	        if (equipmentTask != null)
	        {
	            shouldBeInvisible = true;
	            // Only a selection during an equipment task with an actor skips showing now; a
	            // deselection or a null actor still updates the cursor at once.
	            if (equipmentTask.EquipmentActor != null && selected)
	                return;
	        }

	        ShowOrHide(isSelected);
	    }

	    private void ShowOrHide(bool show)
	    {
	            if (show)
	            {
	                ShowSelectionCursor();
	            }
	            else
	            {
	                HideSelectionCursor();
	            }

        }

	    private GameObject assignedCursor;

	    private void ShowSelectionCursor()
	    {
	        // A null from the provider leaves nothing assigned, so the next show asks again.
	        if (assignedCursor == null)
	        {
				var cursorObject = sharedDataProvider.GetCursorObject(CharacterCursorType.Select);
	            if (cursorObject != null)
	            {
				    // Passing false keeps the cursor's local transform values, so it is placed
				    // relative to the person.
				    cursorObject.transform.SetParent(transform, false);
				    cursorObject.SetActive(true);
	                assignedCursor = cursorObject;
	            }
	        }
	    }

	    private void HideSelectionCursor()
	    {
	        if (assignedCursor != null)
	        {
	            // A RememberParent component, if present, puts the cursor back under its earlier
	            // parent before it is deactivated and released.
	            var parentReturn = assignedCursor.GetComponent<RememberParent>();
	            if (parentReturn != null) parentReturn.ResetParent();
				assignedCursor.SetActive(false);
	            assignedCursor = null;
	        }
	    }
	}
}
