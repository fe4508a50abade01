using GalraLio.MyGym.CoreInteraction;
using GalraLio.MyGym.Persons.Tasks;
using System;
using GalraLio.MyGym.Modules.Career.Persons.Views;
using GalraLio.MyGym.Persons.Views;

namespace GalraLio.MyGym.Modules.Career.Persons.Tasks
{
	/// <summary>
	/// PersonTask, который показывает нотификацию над головой
	/// </summary>
	public class ShowCareeristExclamationTask : ShowOverheadIconTask<CareeristOverheadView, PersonOverheadIcon>
	{
		/// <inheritdoc />
		public ShowCareeristExclamationTask(Action onClick) 
            : base( onClick )
		{
		}

		/// <inheritdoc />
		public ShowCareeristExclamationTask(IInteractionEvent ev) 
            : base( ev )
		{
		}

		/// <inheritdoc />
		protected override PersonOverheadIcon GetIconPrefab( CareeristOverheadView view ) => 
            view.ExclamationIconPrefab;
	}
}
