/*
 * Contract for registering person views, looking up the view for a persona type, and listing
 * personas of a given subtype.
 */
using GalraLio.MyGym.Persons.Views;
using System.Collections.Generic;


namespace GalraLio.MyGym.Persons
{
    public interface IPersonaManager
    {
        void RegisterPerson(PersonView view);
        PersonView GetView(PersonaType type);
        List<T> GetAll<T>() where T: PersonaType;
    }
}
