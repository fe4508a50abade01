/*
 * Bundles an exercise, a training sequence and three settable callbacks, one taking a bool, so
 * they pass as one object.
 */
using System;

using GalraLio.MyGym.Data;
using GalraLio.MyGym.Modules.Career.Persons.Training;

namespace GalraLio.MyGym.Career.Views.UI.Windows
{
	public class TrainingEquipmentWrapper
	{
		public Exercise Exercise { get; set; }
		public Action Refresh { get; set; }
		public TrainingSequence Sequence { get; set; }
		public Action<bool> ShowPopUp { get; set; }
		public Action SwitchPopUp { get; set; }
	}
}
