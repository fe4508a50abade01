/*
 * Persona type that starts by walking around and gets no further intent after that.
 */
using GalraLio.MyGym.Persons.Intents;

namespace GalraLio.MyGym.Persons
{
	public class DumbHead : PersonaType
	{
		public override string TypeString => "DumbHead";
		public override PersonIntent GenerateInitialIntent()
		{
			return new WalkAroundIntent();
		}
	}
}
