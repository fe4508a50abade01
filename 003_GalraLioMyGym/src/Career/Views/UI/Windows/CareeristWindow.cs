using GalraLio.MyGym.Modules.Career.Persons;
using GalraLio.MyGym.Modules.Career.Persons.Training;
using GalraLio.MyGym.Persons;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Windows.General;
using UnityWeld.Binding;

namespace GalraLio.MyGym.Career.Views.UI.Windows
{
    /// <summary>
    /// One careerist's details, opened from the careerist card; it holds the training programme
    /// builder (CustomTrainingView).
    /// </summary>
    public class CareeristWindow : Window<CareeristWindowViewModel, CareeristWindowOptions>
    {
        public override WindowType Type => new CareeristWindowType();

        protected override CareeristWindowOptions DefaultOptions => new CareeristWindowOptions();

        protected override void ParseOptions(CareeristWindowOptions opts)
        {
            ViewModel.Show(opts.Careerist);
        }
    }

    [Binding]
    public class CareeristWindowViewModel : WindowViewModel
    {
        [Inject]
        public IPersonaManager PersonaManager { get; set; }

        [Binding]
        public CareeristViewModel Careerist { get; } = new CareeristViewModel();

        public void Show(Careerist careerist)
        {
            Careerist.UpdateViewWith(careerist, PersonaManager);
        }

        protected override void Start()
        {
            base.Start();
            GetComponentInChildren<CustomTrainingView>().SequenceReady += StartTraining;
        }

        /// <summary>
        /// A programme given to a free careerist is paid in energy and started; the window then
        /// closes.
        /// </summary>
        private async void StartTraining(TrainingSequence sequence)
        {
            if (sequence.IsEmpty || !Careerist.CanStartTraining || !await Careerist.Model.TrySpendEnergy(sequence.EnergyCost, "TrainingSequence"))
                return;
            Careerist.Model.StartTrainingSequence(sequence);
            ReadyToClose();
        }
    }
}
