/*
 * Spawns careerists. It answers only to the type string "Careerist" and returns null for any
 * other. Names must be unique and are picked at random from config lists by gender. Each spawned
 * view also gets the editor-assigned careerist prefab as a child object.
 */
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Modules.Career.Config;
using GalraLio.MyGym.Persons.Views;
using GallaLin.MyGym.Persons;
using JetBrains.Annotations;
using GalraLio.MyGym.Persons;
using UnityEngine;

namespace GalraLio.MyGym.Modules.Career.Persons {
    public class CareeristSpawner : SpecificPersonaTypeSpawner<Careerist> {
        [SerializeField, EditorAssigned] private GameObject careeristView;
        [Inject] public CareerConfig CareerConfig { get; set; }

        protected override bool CheckForUniqueNames => true;

        protected override void AddSpecificComponents(PersonView view, Careerist careerist) {
            Instantiate(careeristView, view.gameObject.transform);
        }

        public override string GenerateName(PersonAppearance.Gender gender) {
            // Any gender other than Male takes its name from the female list.
            var names = gender == PersonAppearance.Gender.Male ? CareerConfig.Names.Male : CareerConfig.Names.Female;
            return names.Random();
        }

        public override string TypeString => "Careerist";

        [CanBeNull]
        public override PersonaType Spawn(string typeString, SpawnOptions spawnOptions) {
            if (!CanSpawn(typeString)) return null;
            return base.Spawn<Careerist>(spawnOptions);
        }

        public override bool CanSpawn(string typeString) => typeString == TypeString;
    }
}
