using System;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Presentation.Facades;

namespace BridgeBinder
{
    /// <summary>
    /// Scene object that carries the presenters. They are added to this one GameObject, because
    /// presenters find each other (the interaction providers) with GetComponent on their own
    /// GameObject. Main mode gets the Game presenters, a visited gym the Demo ones; the quests, sport
    /// lane quest, training, sportsmen and rank achievements presenters exist only in main mode, as
    /// their logic, or the Game presenters they use, is there only.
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
            typeof(PresentationQuests),
            typeof(PresentationTrainers),
            typeof(PresentationTutorial),
            typeof(PresentationSportAgency),
            typeof(PresentationSportsmen),
            typeof(PresentationAdvertisements),
            typeof(PresentationRankAchievements),
        };

        private static readonly Type[] DemoModePresenters =
        {
            typeof(PresentationPlayerProfileDemo),
            typeof(RoomsPresenterDemo),
            typeof(PresentationEquipmentManagerDemo),
            typeof(PresentationCharacterManagerDemo),
            typeof(PresentationJuiceBarDemo),
            typeof(PresentationTrainers),
            typeof(PresentationTutorial),
            typeof(PresentationSportAgency),
            typeof(PresentationAdvertisements),
        };

        public void AddPresenters()
        {
            foreach (var type in Game.IsInMainMode ? MainModePresenters : DemoModePresenters)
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
