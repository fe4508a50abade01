/*
 * Opens a training window when idle sport equipment is selected, and turns an exercise pick into a
 * training order. Equipment selection events store the equipment and show the view. While the view
 * is shown, sportsman type and birth events refresh its exercise list; these subscriptions are
 * removed on hide. Picking an exercise trains right away when resources are available. Otherwise
 * it offers a sportsman purchase, or a paid unit of the missing resource, and retries the pick
 * after a successful purchase. `selectedEquipment` outlives the view, so the return paths can
 * reselect the equipment and reopen it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Sport;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Presentation.Base;
using GalraLio.MyGym.Presentation.Providers;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.WindowTypes;
using UnityEngine;

namespace GalraLio.MyGym.Presentation.Facades
{
    [AddComponentMenu("Kingdom/Presentation/Facades/Presentation Sportsman Training")]
    [DisallowMultipleComponent]
    public class SportsmanTrainingPresenter : BasePresenter<SportsmanTrainingPresenter, Logic.Facades.SportsmanTrainingLogic>
    {
        /// <summary>
        /// The last idle sport equipment that was selected. It is not cleared on deselect, so the
        /// return paths can reselect it.
        /// </summary>
        private Data.Estate.Info.IEquipmentInfo selectedEquipment;

        [Inject]
        public Logic.SportAgency.Facade.LogicSportAgency LogicSportAgency { get; set; }

        [Inject]
        public Logic.PlayerProfile.IPlayerProfileManager PlayerProfile { get; set; }

        [Inject]
        public Logic.Facades.LogicSportsmen LogicSportsmen { get; set; }

        [Inject]
        public Logic.Storables.IStorage Storage { get; set; }

        private View.UI.SportsmanTrainingView view => gui.sportsmanTrainingView;

        /// <summary>
        /// Exercises from the last `UpdateView`. The index the view reports on selection points
        /// into this list.
        /// </summary>
        private List<SportExercise> currentExercises;

        /// <summary>
        /// Set when the shop is opened from the confirm dialog, so hiding the view keeps the
        /// equipment selected. It is cleared on the next show.
        /// </summary>
        private bool skipDeselectOnViewHide;

        protected override void Awake()
        {
            base.Awake();
            equipmentInteractionProvider.onEquipmentSelected += OnEquipmentSelected;
            equipmentInteractionProvider.onEquipmentDeselected += OnEquipmentDeselected;
            // Undoes the subscriptions made on show, so hidden views ignore sportsman events. It
            // also deselects the equipment unless the shop flag is set.
            view.OnHide_Callback += () =>
            {
                OnViewHided();
                StaticEvent<Logic.Persons.Events.SportsmanTypeChangedEvent.Delegate, PersonSportsman, SportsmanType>.Event -=
                    OnSportsmanTypeChangedEvent;
                StaticEvent<Logic.Persons.Events.CharacterBirthEvent.Delegate, Logic.Persons.Person, bool, GalraLio.MyGym.Rooms.Destination>.Event -=
                    OnCharacterBirthEvent;
            };
            view.onExerciseSelected += OnExerciseSelected;
            view.OnShow_Callback += () =>
            {
                StaticEvent<Logic.Persons.Events.SportsmanTypeChangedEvent.Delegate, PersonSportsman, SportsmanType>.Event +=
                    OnSportsmanTypeChangedEvent;
                StaticEvent<Logic.Persons.Events.CharacterBirthEvent.Delegate, Logic.Persons.Person, bool, GalraLio.MyGym.Rooms.Destination>.Event +=
                    OnCharacterBirthEvent;
                // Fills the exercises before the window is seen, then resets the shop flag for
                // this showing.
                UpdateView();
                skipDeselectOnViewHide = false;
            };
        }

        private void OnCharacterBirthEvent(Logic.Persons.Person person, bool restored,
            GalraLio.MyGym.Rooms.Destination destination)
        {
            // Restored persons are skipped; only newly born sportsmen change the counts the view
            // shows.
            if (person is PersonSportsman && !restored)
            {
                UpdateView();
            }
        }

        private void OnSportsmanTypeChangedEvent(PersonSportsman personSportsman,
            SportsmanType sportsmanType) => UpdateView();

        /// <summary>
        /// Trains when the logic reports enough resources. Otherwise it counts free sportsmen of
        /// the exercise's source type, offers a purchase when there are none, and otherwise offers
        /// to buy one unit of the needed resource. Both purchase paths call this method again to
        /// retry.
        /// </summary>
        private void OnExerciseSelected(int exerciseindex)
        {
            if (currentExercises == null || selectedEquipment == null)
            {
                Debug.LogWarningFormat("OnExerciseSelected: currentExercises: {0}, selectedEquipment: {1}",
                    currentExercises != null, selectedEquipment != null);
                return;
            }

            var exercise = currentExercises[exerciseindex];

            if (logic.HasResourcesForExercise(exercise))
            {
                UpdateView();

                // The window closes only when `Train` succeeds; on failure it stays open with
                // refreshed data.
                if (logic.Train(exercise, selectedEquipment.id, characterInteractionProvider.selectedCharacterId))
                    view.Hide();
            }
            else
            {
                // Counts sportsmen of the `trainFrom` type that are entering, idle or have
                // finished an exercise.
                var freeSportsmen = LogicSportsmen.GetSportsmanCount(exercise.trainFrom, states: new[]
                {
                    PersonState.Entering,
                    PersonState.Idle,
                    PersonState.ExerciseComplete
                });
                
                if (freeSportsmen == 0)
                {
                    // The first callback receives the sportsman cost when a purchase can be made;
                    // the second receives it when money is short. A successful quick purchase
                    // refreshes and retries the same index through `DelayedInvoke` with zero
                    // delay.
                    EvaluateSportsmenPurchase(exercise.trainFrom, (sportsmenCost) =>
                    {
                        if (logic.QuickPurchaseSportsmen(sportsmenCost, exercise))
                        {
                            DelayedInvoke(()=>
                            {
                                UpdateView();
                                OnExerciseSelected(exerciseindex);
                            }, 0f);
                        }
                    }, sportsmenCost =>
                    {
                        PlayerProfile.SendNotEnoughMoneyEvent(sportsmenCost.ToItemPrice(), true);
                    });
                    return;
                }
                
                // If the needed resource isn't at zero, nothing more is offered here.
                if (Storage.GetResourcesCount(exercise.needResource) != 0)
                    return;
                
                var confirmView = gui.confirmWithBucks;
                // The cost is one unit of the needed resource, priced in bucks for the confirm
                // dialog.
                var resCost = new Cost {type = Cost.CostType.ResourcesOnly};
                resCost.AddResource(exercise.needResource, 1);
                    
                confirmView.OnNeedResources2(resCost.ToItemPrice(), 
                    Storage.GetExtraBucksPrice(resCost.ToItemPrice(), null, true).value,
                    true, false);
                // Opening the shop hides this view, so the flag is raised first to keep the
                // equipment selected.
                confirmView.OnOpenShop = () =>
                {
                    skipDeselectOnViewHide = true;
                    WindowWithOptionsRequest.Dispatch(new View.UI.WindowTypes.XShop(), new View.UI.Windows.ShopWindowOptions {ShowResource = exercise.needResource});
                };
                // Pays for one unit of the resource, grants it, and retries the pick. If the
                // payment fails, it returns with nothing granted.
                confirmView.OnConfirm = () =>
                {
                    int needMoreBucks;
                    if (!PlayerProfile.SpendMoney(resCost.ToItemPrice(), 
                        new Core.Analytics.SpendingInfo("SportClub", "Training"),
                        out needMoreBucks, true, false))
                        return;
                            
                    Rewarder.GiveReward(new Logic.Rewards.Types.ResourcesReward(exercise.needResource, 1,
                        new Core.Analytics.SpendingInfo("SportClub", exercise.needResource.ToString())));
                        
                    OnExerciseSelected(exerciseindex);
                }; 
            }
        }

        /// <summary>
        /// Removes itself from the agency hide handler, so it runs once per registration. After a
        /// zero delay it reselects the equipment and reopens the view, but only when no other
        /// window is open by then.
        /// </summary>
        void ReturnToTrainingAfterAgencyHide()
        {
            gui.sportsmenAgency.OnHideHandler.RemoveListener(ReturnToTrainingAfterAgencyHide);

            DelayedInvoke(() =>
            {
                if (gui.windows.GetCurrentType().IsNot<View.UI.WindowTypes.NoWindow>())
                    return;

                if (selectedEquipment != null)
                {
                    equipmentInteractionProvider.SelectEquipmentRequest(selectedEquipment.id);
                    view.Show();
                }
            }, 0f);
        }
        
        /// <summary>
        /// Reselects the stored equipment before the base class returns to this view.
        /// </summary>
        protected override void GoBackToMyView()
        {
            if (selectedEquipment != null)
            {
                equipmentInteractionProvider.SelectEquipmentRequest(selectedEquipment.id);
            }

            base.GoBackToMyView();
        }

        protected override UIBaseView GetView()
        {
            return view;
        }

        /// <summary>
        /// Same return path as after the agency, but without removing a handler.
        /// </summary>
        void ReturnToTrainingAfterShopUltimateHide()
        {
            DelayedInvoke(() =>
            {
                if (gui.windows.GetCurrentType().IsNot<View.UI.WindowTypes.NoWindow>())
                    return;

                if (selectedEquipment != null)
                {
                    equipmentInteractionProvider.SelectEquipmentRequest(selectedEquipment.id);
                    view.Show();
                }
            }, 0f);
        }

        /// <summary>
        /// Releases the equipment selection when the window closes, unless closing was caused by
        /// opening the shop.
        /// </summary>
        private void OnViewHided()
        {
            if (selectedEquipment != null && !skipDeselectOnViewHide)
            {
                equipmentInteractionProvider.DeselectEquipmentIfSelectedRequest(selectedEquipment.id);
            }
        }

        /// <summary>
        /// Only sport equipment in the Idle state is taken. Other selections leave
        /// `selectedEquipment` unchanged and the view untouched.
        /// </summary>
        private void OnEquipmentSelected(int id, Data.Estate.Info.IEquipmentInfo equipmentInfo)
        {
            if (equipmentInfo.estateType.itemType == Data.Estate.EstateType.Subtype.Sport &&
                equipmentInfo.state == Data.Estate.EquipmentState.Idle)
            {
                selectedEquipment = equipmentInfo;
                UpdateView();
                view.Show();
            }
        }

        /// <summary>
        /// Hides only when the view is active, which avoids a `Hide` on a closed window.
        /// </summary>
        private void OnEquipmentDeselected(int id)
        {
            if (!view.isActiveAndEnabled)
                return;

            view.Hide();
        }

        /// <summary>
        /// With no selection it clears `currentExercises`. If the logic returns no exercises for
        /// the equipment, the view keeps its old contents. Otherwise the header comes from the
        /// matching sport equipment config, or reads "Unnamed" when there is none.
        /// </summary>
        private void UpdateView()
        {
            if (selectedEquipment != null)
            {
                currentExercises = logic.GetExercisesForEquip(selectedEquipment.estateType.id);
                if (currentExercises != null)
                {
                    var sportGeneralEquipConfig = selectedEquipment == null
                        ? null
                        : DataTables.instance.sportEquipment.FirstOrDefault(
                            e => e.Id == selectedEquipment.estateType.id);

                    var svd = new SportTrainingViewData(currentExercises, Storage, LogicSportsmen, LogicSportAgency)
                    {
                        headerText = sportGeneralEquipConfig == null
                            ? "Unnamed"
                            : Data.Loc.Get(sportGeneralEquipConfig.RoomLocId),
                    };
                    view.FillExercisesFields(svd);
                }
            }
            else
            {
                currentExercises = null;
                return;
            }
        }
    }
}
