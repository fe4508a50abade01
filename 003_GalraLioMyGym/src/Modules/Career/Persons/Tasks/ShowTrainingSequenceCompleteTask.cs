using GalraLio.MyGym.CoreInteraction;
using GalraLio.MyGym.Modules.Career.Persons.Views;
using GalraLio.MyGym.Persons.Tasks;
using GalraLio.MyGym.Persons.Views;

namespace GalraLio.MyGym.Modules.Career.Persons.Tasks
{
    /// <summary>
    /// Показывает нотификацию завершения тренировочной сессии
    /// </summary>
    public class ShowTrainingSequenceCompleteTask : ShowOverheadIconTask<CareeristOverheadView, PersonOverheadIcon>
    {
        /// <inheritdoc />
        public ShowTrainingSequenceCompleteTask(IInteractionEvent ev) 
            : base(ev)
        {

        }

        /// <inheritdoc />
        protected override PersonOverheadIcon GetIconPrefab(CareeristOverheadView view) 
            => view.TrainingCompletePrefab;
    }
}
