/*
 * Adds a random step to the bound Percents each time a repair signal arrives for the equipment
 * whose id is in EquipId, and ignores signals for other equipment. The step that reaches 100 sends
 * the help to the gym owner's profile and dispatches FixHelpProvided. Property changes reach the
 * binding through PropertyChanged.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using GalraLio.MyGym.View.UI.HUD.Elements;
using UnityEngine;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.HUD.Repair
{
    /// <summary>
    /// Repair progress of a friend's broken equipment while visiting: each repair step on the shown
    /// equipment (RepairStepSignal with its id) adds between minStep and maxStep percent, up to 100;
    /// at 100 the help goes to the gym's owner.
    /// </summary>
    [Binding]
    public class FriendRepairPanelViewModel : HudPanelViewModel, INotifyPropertyChanged
    {
        [Inject] public RepairStepSignal RepairStepSignal { get; set; }
        [Inject] public GalraLio.MyGym.Logic.Estate.Facade.IEquipmentManager EquipmentManager { get; set; }
        [Inject] public GalraLio.MyGym.Logic.Rooms.GymOwner GymOwner { get; set; }
        [Inject] public GalraLio.MyGym.Core.Strange.Signals.FixHelpProvided FixHelpProvided { get; set; }

        public int minStep = 5;
        public int maxStep = 15;

        private int percents;
        private readonly System.Random random = new System.Random();

        public int EquipId { get; set; }

        [Binding]
        public int Percents
        {
            get { return percents; }
            set
            {
                // The value is clamped before the comparison, so an overshoot stores 100 and a
                // repeated value raises no change.
                value = Mathf.Clamp(value, 0, 100);
                if (percents == value)
                    return;
                percents = value;
                OnPropertyChanged();
                // Repaired is derived from percents, so it is notified alongside.
                OnPropertyChanged(nameof(Repaired));
            }
        }

        [Binding]
        public bool Repaired => percents >= 100;

        protected override void Start()
        {
            base.Start();
            RepairStepSignal?.AddListener(OnRepairStep);
        }

        protected override void OnDestroy()
        {
            RepairStepSignal?.RemoveListener(OnRepairStep);
            base.OnDestroy();
        }

        private void OnRepairStep(int equipmentId)
        {
            // Once repaired, further steps are ignored, so the help is sent only once per repair.
            if (equipmentId != EquipId || Repaired)
                return;
            // The upper bound of Random.Next is exclusive, so adding 1 makes maxStep reachable.
            // With the defaults the step is between 5 and 15, and at 92 a step of 12 gives 104,
            // which is clamped to 100.
            Percents += random.Next(minStep, maxStep + 1);
            if (Repaired)
            {
                // These calls run only on the step that crosses to 100.
                EquipmentManager.ProvideHelp(GymOwner.Owner.ProfileId, EquipId);
                FixHelpProvided.Dispatch(EquipId);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
