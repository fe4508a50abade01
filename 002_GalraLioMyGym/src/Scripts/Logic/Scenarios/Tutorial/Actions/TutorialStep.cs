using GalraLio.MyGym.Core.Strange.PlayMaker;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Presentation.Facades;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    /// <summary>
    /// The base of the tutorial scenario actions: injected from the game context when its state
    /// is entered, it acts or waits for its condition (in OnEnter, OnUpdate or a handler) and then
    /// calls Finish, or sends an event to leave the state.
    /// </summary>
    public abstract class TutorialStep : InjectableFsmStateAction
    {
        [Inject]
        public LogicTutorial TutorialLogic { get; set; }

        /// <summary>
        /// The tutorial presenter (arrows, highlight rects, HUD and interaction providers).
        /// </summary>
        protected PresentationTutorial Presenter => TutorialLogic.Presenter;
    }
}
