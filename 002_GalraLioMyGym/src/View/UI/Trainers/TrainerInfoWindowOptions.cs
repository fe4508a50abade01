/*
 * Carries the trainer whose details a trainer info window should show, passed in as window
 * options.
 */
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.MyGym.Data.Person.Info;

namespace GalraLio.MyGym.View.UI.Trainers
{
	public sealed class TrainerInfoWindowOptions : IWindowOptions
	{		
		public readonly IPersonTrainerInfo Trainer;
		public TrainerInfoWindowOptions(IPersonTrainerInfo trainer)
		{
			Trainer = trainer;
		}
	}
}
