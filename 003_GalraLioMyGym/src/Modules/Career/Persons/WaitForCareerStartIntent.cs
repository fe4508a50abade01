/*
 * Person intent for a careerist waiting to start a career. The person runs to the visitor lobby
 * zone and then shows an exclamation icon. While the intent is active, any level-up completes it.
 * A click on this person, when they are not selected, makes them speak a waiting line as a gym
 * person. CleanUp removes the icon, the level-up listener and the click handler that Start
 * registered.
 */
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.CoreInteraction;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Modules.Career.Persons.Tasks;
using GalraLio.MyGym.Persons;
using GalraLio.MyGym.Persons.Intents;
using GalraLio.MyGym.Persons.Tasks;
using GalraLio.MyGym.Persons.Views;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View.Actors;
using GalraLio.MyGym.View.Actors.Settings;
using GalraLio.MyGym.View.UI.Windows.Dialogs;

namespace GalraLio.MyGym.Modules.Career.Persons
{
    public class WaitForCareerStartIntent : PersonIntent
    {
        [Inject] public IModalDialog ModalDialog { get; set; }
        [Inject] public LevelUpSignal LevelUpSignal { get; set; }
        [Inject] public ISelector Selector { get; set; }
        [Inject] public InteractionHub InteractionHub { get; set; }

        private IHandler clickOnFloorHandler;
        private Equipment equipment;
        private IEquipmentActor equipmentActor;
        
        private IHandler clickHandler;

        protected override void Start()
        {
            var movementSettings = new MovementSettings
            {
                blendAnimations = false,
                mode = MovementMode.Run,
                numRetries = -1,
                priorityDelta = 11,
                retryDelay = 1f,
            };

            // Queued in order: first the run to the lobby, then the exclamation icon with a click
            // event tied to this view.
            Queue.AddTasksAndStartNext(
                new GoToPersonTask(new ZoneDestination("visitor_lobby"), movementSettings)
            );

            Queue.AddTasksAndStartNext(
                new ShowCareeristExclamationTask(new IconClickedInteractionEvent
                {
                    View = View
                })
            );
            
            LevelUpSignal.AddListener(OnLevelUp);
            clickHandler = InteractionHub.Handle<ClickInteractionEvent<PersonView>>().With(OnPersonClicked);
        }

        protected override void CleanUp()
        {
            View.RemoveAnyOverheadIcon();
            LevelUpSignal.RemoveListener(OnLevelUp);
            InteractionHub.RemoveHandler(clickHandler);
        }

        /// <summary>
        /// Every level-up ends the intent, whatever the level value.
        /// </summary>
        private void OnLevelUp(int level)
        {
            FireIntentComplete();
        }

        private void ShowWaitingDialog()
        {
            Selector.Select(View.Person);
        }

        public bool OnPersonClicked(ClickInteractionEvent<PersonView> clickEvent)
        {
            // Returns true for clicks on other persons' views and false for a click on this one.
            if (clickEvent.View != View) return true;
            var personView = clickEvent.View.Person;
            // Only an unselected careerist speaks; clicking one that is already selected does
            // nothing further here.
            if (Selector.IsSelected(personView) == false)
            {
                ModalDialog.AskAsGymPerson("CareeristIllWaitHere", View);
            }

            return false;
        }
    }

    public class IconClickedInteractionEvent : ClickInteractionEvent<PersonView>
    {

    }
}
