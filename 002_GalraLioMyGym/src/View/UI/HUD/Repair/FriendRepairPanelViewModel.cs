using System.ComponentModel;
using System.Runtime.CompilerServices;
using GalraLio.MyGym.View.UI.HUD.Elements;
using UnityEngine;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.HUD.Repair
{
    /// <summary>
    /// Repair progress of a friend's broken equipment while visiting: each repair step on the shown
    /// equipment (RepairStepSignal with its id) adds between minStep and maxStep percent, up to 100.
    /// </summary>
    [Binding]
    public class FriendRepairPanelViewModel : HudPanelViewModel, INotifyPropertyChanged
    {
        [Inject] public RepairStepSignal RepairStepSignal { get; set; }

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
                value = Mathf.Clamp(value, 0, 100);
                if (percents == value)
                    return;
                percents = value;
                OnPropertyChanged();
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
            if (equipmentId == EquipId)
                Percents += random.Next(minStep, maxStep + 1);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
