using GalraLio.MyGym.CoreInteraction;

namespace GalraLio.MyGym.Persons.Views
{
	/// <summary>
	/// A click on a person selects it (its persona is the selectable).
	/// </summary>
	public class ClickOnPersonHandler : IInteractionHandler<PersonView>
	{
		private readonly ISelector selector;

		public ClickOnPersonHandler(ISelector selector)
		{
			this.selector = selector;
		}

		public bool Process(IInteractionEvent<PersonView> interactionEvent)
		{
			if (interactionEvent is ClickInteractionEvent<PersonView> && interactionEvent.View?.Person != null)
				selector.Select(interactionEvent.View.Person);
			return true;
		}

		public bool Process() => true;
	}
}
