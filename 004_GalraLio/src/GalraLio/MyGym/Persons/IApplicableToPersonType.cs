/*
 * Declares one operation that applies its data to a given persona type.
 */
namespace GalraLio.MyGym.Persons
{
    public interface IApplicableToPersonType
    {
        void ApplyTo(PersonaType personaType);
    }
}
