using GalraLio.MyGym.CoreInteraction;
using GalraLio.MyGym.Modules.Career.Persons.Views;
using GalraLio.MyGym.Persons.Tasks;
using GalraLio.MyGym.Persons.Views;
using UnityEngine;

namespace GalraLio.MyGym.Modules.Career.Persons.Tasks
{
    /// <summary>
    /// PersonTask, который показывает левелап карьериста
    /// </summary>
    public class ShowCareeristLevelUpTask : ShowOverheadIconTask<CareeristOverheadView, PersonOverheadIcon>
    {
        /// <inheritdoc />
        public ShowCareeristLevelUpTask(IInteractionEvent ev) 
            : base(ev)
        {
        }

        /// <inheritdoc />
        protected override PersonOverheadIcon GetIconPrefab(CareeristOverheadView view) => view.LevelUp;
    }
}
