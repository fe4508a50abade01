/*
 * Contract for creating personas, either by type name or by generic type, and for registering
 * per-type spawners that do the work. It also produces random appearances, costumes, names and
 * portraits for those personas. The generic spawn and name methods need a PersonaType subtype with
 * a parameterless constructor. The club costume update takes the appearance by reference, so an
 * implementation may replace the caller's value.
 */
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Persons.Views.Utils;
using GalraLio.MyGym.View.Actors;
using GalraLio.MyGym.View.Actors.Helpers;
using UnityEngine;


namespace GalraLio.MyGym.Persons
{
    public interface IPersonaSpawner
    {
        PersonaType SpawnPersonaOfType(string type, SpawnOptions options);
        T SpawnPersonaOfType<T>(SpawnOptions options) where T : PersonaType, new();

        void RegisterSpawner(IPersonaTypeSpawner spawner);

        PersonAppearance GenerateRandomAppearance(PersonAppearance.ViewType viewType);
        void RandomizeCostume(PersonAppearance appearance, bool generateHead = true, bool strictViewType = false);
        void UpdateToClubCostume(ref PersonAppearance appearance, SportsmanType sportsmanType);
        string GenerateNameFor<T>(PersonAppearance.Gender gender) where T : PersonaType, new();
        string[] GenerateUniqueNamesFor<T>(PersonAppearance.Gender gender, int count, string[] exclude) where T : PersonaType, new();

        CharacterPortrait CreatePortrait(IPersonView view, Transform parent);
    }
}
