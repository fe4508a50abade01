/*
 * Builds an applicable object from a persona type and reports which type it supports.
 */
using System;


namespace GalraLio.MyGym.Persons
{
    public interface IPersonaSaveDataSerializer
    {
        IApplicableToPersonType CreateFrom(PersonaType personaType);
        Type SupportedType { get; }
    }
}
