/*
 * Interaction chain for person views whose only handler is a click-on-person handler built with
 * the given selector.
 */
using System.Collections.Generic;
using GalraLio.MyGym.CoreInteraction;


namespace GalraLio.MyGym.Persons.Views
{
	public class PersonInteractionChain : InteractionChainFor<PersonView>
	{
		public PersonInteractionChain(ISelector selector)
		{
			Handlers = new List<IInteractionHandler> {new ClickOnPersonHandler(selector)};
		}
	}
}
