/*
 * Generic bridges between the untyped save interfaces and typed persona code. Each untyped method
 * casts to T and calls the typed abstract one, so a mismatched type throws InvalidCastException.
 */
using Newtonsoft.Json;

namespace GalraLio.MyGym.Persons
{
    public abstract class PersonSaveDataSerializer<T> : IPersonaSaveDataSerializer where T : PersonaType
    {
        public abstract IApplicableToPersonType CreateFrom(T personaType);

        public IApplicableToPersonType CreateFrom(PersonaType personaType)
        {
            return CreateFrom((T) personaType);
        }
        
        /// <summary>
        /// Exposes T so that a serializer can be matched to a persona type.
        /// </summary>
        public System.Type SupportedType => typeof(T);
    }

    [JsonObject]
    public abstract class PersonaSerializedData <T> : IApplicableToPersonType where T : PersonaType
    {
        public abstract void ApplyTo(T personatype);

        public void ApplyTo(PersonaType personaType)
        {
            ApplyTo((T)personaType);
        }
    }
}
