/*
 * Puts a clickable jumping-timer icon above the given character and finishes at once; the icon
 * stays until the state is left. The icon is built from the prefab, filled with timer-state
 * character data, and handed to the actor's overhead UI. Clicking it asks the person manager to
 * select that character. OnExit destroys the icon's object, so the icon lives exactly as long as
 * this state.
 */
using GalraLio.MyGym.View.Actors;
using HutongGames.PlayMaker;
using strange.extensions.injector.api;
using strange.extensions.injector.impl;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Logic.Tutorial.CutScenes;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View.UI.OverheadUI;
using GalraLio.MyGym.View.UI.OverheadUI.Components;
using GalraLio.MyGym.View.UI.OverheadUI.Data;
using UnityEngine;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    public class SendSkipReadyEventStep : TutorialStep
    {
        public AnimatedActionIcon characterOverheadFadingIconPrefab;
        public FsmGameObject Person;
        private OverheadIconInstanceHolder<AnimatedActionIcon> characterOverheadIcon;

        [Inject]
        public IPersonManager PersonManager { get; set; }
        
        [Inject]
        public IEquipmentManager EquipmentManager { get; set; }

        public override void OnEnter()
        {
            base.OnEnter();

            SetReadyToSkipOverhead(Person.Value.GetComponent<ICharacterActor>());

            Finish();
        }

        private void SetReadyToSkipOverhead(ICharacterActor actor)
        {
            // The id is copied to a local so the click lambda captures a plain int rather than the
            // actor.
            int personId = actor.id;
            characterOverheadIcon =
                new OverheadIconInstanceHolder<AnimatedActionIcon>(characterOverheadFadingIconPrefab);
            
            OverheadUIDataCharacter data = new OverheadUIDataCharacter() {state = OverheadUIDataCharacter.State.Timer};
            data.ApplyData(characterOverheadIcon.instance);
            characterOverheadIcon.instance.animationType = AnimatedActionIcon.AnimationType.JumpingTimer;

            // Clearing listeners first keeps a single click handler, even if the instance already
            // had listeners.
            characterOverheadIcon.instance.onClick.RemoveAllListeners();
            characterOverheadIcon.instance.onClick.AddListener(() => { PersonManager.SelectCharacterRequest(personId); });
            
            characterOverheadIcon.icon.FrontIcon = true;
            actor.SetOverheadUIIcon(characterOverheadIcon);
        }

        public override void OnExit()
        {
            base.OnExit();
            
            // Relies on OnEnter having run, since characterOverheadIcon is set only there.
            Object.Destroy(characterOverheadIcon.instance.gameObject);
        }
    }
}
