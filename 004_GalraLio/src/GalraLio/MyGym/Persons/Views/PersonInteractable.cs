/*
 * Interactable for persons; it sets View to the sibling PersonView after the base Start.
 */
using GalraLio.MyGym.CoreInteraction;


namespace GalraLio.MyGym.Persons.Views
{
	public class PersonInteractable : InteractableObject<PersonView>
	{
		protected override void Start()
		{
			base.Start();
			View = GetComponent<PersonView>();
		}
	}
}
