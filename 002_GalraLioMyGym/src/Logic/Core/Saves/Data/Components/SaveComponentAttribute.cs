/*
 * Attribute that gives a save component class its component name.
 */
namespace GalraLio.MyGym.Logic.Core.Saves.Data.Components
{
	public class SaveComponentAttribute : System.Attribute
	{
		public string Name { get; set; }

		public SaveComponentAttribute(string name)
		{
			Name = name;
		}
	}
}
