/*
 * Connects the base equipment manager's selection delegates to injected signals, and sets each
 * equipment actor's overhead icon from its equipment state. Every handler looks up the actor by id
 * in the base class's actors dictionary and does nothing for an unknown id. Reselecting an actor
 * in BrokenHelpRequested dispatches RepairStepSignal with its id. In that state the overhead icon
 * is clickable and asks for the equipment to be selected. In BrokenHelpReceived a fixed-equipment
 * icon is shown, and the fixer's avatar is loaded afterwards and placed on it.
 */
using GalraLio.MyGym.View.Actors;
using GalraLio.MyGym.View.UI.OverheadUI;
using UnityEngine;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Core.Social;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Estate.Info;
using GalraLio.MyGym.Network.Messages;
using GalraLio.MyGym.View.UI.OverheadUI.Components;
using GalraLio.MyGym.View.UI.OverheadUI.Data;
using DebugGym = GalraLio.Debug;
using GalraLio.MyGym.Presentation.Providers;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.View.UI.HUD.Repair;
using UnityEngine.Events;

namespace GalraLio.MyGym.Presentation.Facades
{
    [AddComponentMenu("Kingdom/Presentation/Facades/Presentation Equipment Manager Demo")]
    [DisallowMultipleComponent]
    public class PresentationEquipmentManagerDemo : PresentationEquipmentManagerBase
    {
        #region Properties

        [Inject]
        public EquipmentSelected EquipmentSelected { get; set; }

        [Inject]
        public EquipmentDeselected EquipmentDeselected { get; set; }

        [Inject]
        public AvatarLoader AvatarLoader { get; set; }
        
        [Inject]
        public IEquipmentManager EquipmentManager { get; set; }

        [Inject]
        public RepairStepSignal RepairStepSignal { get; set; }

        #endregion

        #region Lifecycle

        protected override void Start()
        {
            base.Start();
            // The handlers are attached only after base.Start has run, so selection delegates
            // raised before Start reach no signal.
            onEquipmentSelected += OnEquipmentSelected;
            onEquipmentDeselected += OnEquipmentDeselected;
        }

        protected internal override void OnReselectEvent(int id)
        {
                    DebugGym.Log("On reselection event");
            if (actors.TryGetValue(id, out IEquipmentActor actor))
            {
                        DebugGym.Log($"Actor: {actor}");
                // Reselecting equipment in any other state, or with an unknown id, dispatches
                // nothing.
                if (actor.equipmentInfo.state == EquipmentState.BrokenHelpRequested)
                {
                    RepairStepSignal.Dispatch(id);
                }
            }
        }
        #endregion
        /// <summary>
        /// Being async void, callers return at the first await while the avatar is still loading,
        /// and no exception from the load reaches them.
        /// </summary>
        protected override async void UpdateOverheadUI(IEquipmentActor actor)
        {
            // The id is copied to a local so the click lambda captures the id rather than the
            // actor.
            int actorId = actor.id;
            var equipmentState = actor.equipmentInfo.state;

            // States without a case leave the actor's current icon unchanged.
            switch (equipmentState)
            {
                case EquipmentState.BrokenHelpRequested:
                    var equipmentOverheadIcon = new OverheadIconInstanceHolder<SingleActionIcon>(equipmentOverheadIconPrefab, null, persistent: false);
                    OverheadUIDataEquipment data = new OverheadUIDataEquipment()
                    {
                        state = OverheadUIDataEquipment.State.HelpRequested
                    };
                    data.ApplyData(equipmentOverheadIcon.instance);
                    equipmentOverheadIcon.instance.onClick.AddListener(() => { OnHelpClicked(actorId); });
                    actor.SetOverheadUIIcon(equipmentOverheadIcon);
                    break;
                case EquipmentState.BrokenHelpReceived:
                    // With no fixed message nothing is shown, because the avatar source would be
                    // missing.
                    if (actor.equipmentInfo.LatestFixedMessage == null)
                    {
                        return;
                    }
                    var equipmentOverheadIcon2 = new OverheadIconInstanceHolder<FixedEquipIcon>(fixedEquipIconPrefab, null, persistent: false);
                    // The icon is attached before the await, so it appears at once and the avatar
                    // fills in later.
                    actor.SetOverheadUIIcon(equipmentOverheadIcon2);
                    EquipmentFixedMessage fixedMessage = actor.equipmentInfo.LatestFixedMessage;
                    Sprite avatar = await AvatarLoader.GetAvatarAsync(fixedMessage.SocialNetworkType, fixedMessage.SocialId);
                    // After the await the actor or icon may be destroyed; Unity's object truth
                    // test catches that, and an actor that is not a MonoBehaviour never receives
                    // an avatar.
                    if (actor as MonoBehaviour && equipmentOverheadIcon2.instance && avatar != null)
                    {
                        equipmentOverheadIcon2.instance.Avatar = avatar;
                    }
                    break;
            }
        }

        private void OnEquipmentSelected(int id, IEquipmentInfo info)
        {
            if (actors.TryGetValue(id, out IEquipmentActor actor))
            {
                EquipmentSelected.Dispatch(actor);
            }
        }

        private void OnEquipmentDeselected(int id)
        {
            if (actors.TryGetValue(id, out IEquipmentActor actor))
            {
                EquipmentDeselected.Dispatch(actor);
            }
        }

        private void OnHelpClicked(int equipId)
        {
            SelectEquipmentRequest(equipId, false);
        }
    }
}
