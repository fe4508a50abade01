/*
 * Base for persona kinds, supplying their type string and intents.
 */
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Persons.Intents;

namespace GalraLio.MyGym.Persons
{
    public abstract class PersonaType
    {
        public abstract string TypeString { get; }
        public Persona Person { get; private set; }
        public abstract PersonIntent GenerateInitialIntent();

        /// <summary>
        /// Returning null ends the persona's intent chain.
        /// </summary>
        public virtual PersonIntent GetNextIntent()
        {
            return null;
        }

        /// <summary>
        /// Person is set before InitInternal runs, so overrides can use it.
        /// </summary>
        public void Init(Persona persona)
        {
            Person = persona;
            InitInternal();
        }

        protected virtual void InitInternal() {}
    }
}
