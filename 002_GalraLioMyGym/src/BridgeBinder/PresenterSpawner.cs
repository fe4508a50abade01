using System;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Presentation.Facades;

namespace BridgeBinder
{
    /// <summary>
    /// Scene object that carries the presenters. They are added to this one GameObject, because
    /// presenters find each other (the interaction providers) with GetComponent on their own
    /// GameObject. Main mode gets the Game presenters, a visited gym the Demo ones; the sport lane
    /// quest and training presenters exist only in main mode, as their logic is bound only there.
    /// </summary>
    public class PresenterSpawner : strange.extensions.mediation.impl.View
    {
        [Inject] public Game Game { get; set; }

        private static readonly Type[] MainModePresenters =
        {
            typeof(PresentationPlayerProfileGame),
            typeof(RoomsPresenterGame),
            typeof(PresentationEquipmentManagerGame),
            typeof(PresentationCharacterManagerGame),
            typeof(PresentationJuiceBarGame),
            typeof(SportLaneQuestPresenter),
            typeof(SportsmanTrainingPresenter),
        };

        private static readonly Type[] DemoModePresenters =
        {
            typeof(PresentationPlayerProfileDemo),
            typeof(RoomsPresenterDemo),
            typeof(PresentationEquipmentManagerDemo),
            typeof(PresentationCharacterManagerDemo),
            typeof(PresentationJuiceBarDemo),
        };

        private static readonly Type[] CommonPresenters =
        {
            typeof(PresentationQuests),
            typeof(PresentationTrainers),
            typeof(PresentationTutorial),
            typeof(PresentationSportAgency),
            typeof(PresentationSportsmen),
            typeof(PresentationAdvertisements),
            typeof(PresentationRankAchievements),
        };

        public void AddPresenters()
        {
            foreach (var type in Game.IsInMainMode ? MainModePresenters : DemoModePresenters)
                AddPresenter(type);
            foreach (var type in CommonPresenters)
                AddPresenter(type);
        }

        /// <summary>
        /// A presenter already on the object (placed in the scene, with its serialized settings) is kept, not
        /// doubled; one placed disabled is enabled here, so it starts with the others.
        /// </summary>
        private void AddPresenter(Type type)
        {
            var placed = (UnityEngine.Behaviour)gameObject.GetComponent(type);
            if (placed == null)
                gameObject.AddComponent(type);
            else
                placed.enabled = true;
        }
    }
}
