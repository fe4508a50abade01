/*
 * Drives one trainer client slot. Setting state shows exactly one of the locked, empty,
 * in-progress or done panels and fetches three task markers of each kind. iterationsGoal and
 * iterationsDone then light the first N of those markers. State must be assigned before either
 * count, because the marker arrays are filled only in SetState.
 */
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Trainers;
using GalraLio.MyGym.View.UI.Base;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.Trainers
{
    [RequireComponent(typeof(UIGenericView))]
    public class TrainerClientInfoView : UIGenericMonoBehaviour
    {

		#region New Methods

	    public TrainerClientType state
		{
			set { SetState(value); }
		}


		public int lvlUnlock {
			set {
				SetLvlUnlock(value);
			}
		}

		public int iterationsGoal {
			set {
				EnableGameObjects(value, tasks);
			}
		}

		public int iterationsDone {
			set {
				EnableGameObjects(value, tasksDone);
			}
		}

		#endregion

		private GameObject[] tasks, tasksDone;

		private void SetState(TrainerClientType infoType)
		{
			genericView.SetActive("locked", infoType == TrainerClientType.Locked);
			genericView.SetActive("empty", infoType == TrainerClientType.Empty);
			genericView.SetActive("inProgress", infoType == TrainerClientType.InProgress);
			genericView.SetActive("done", infoType == TrainerClientType.Done);
			tasks = genericView.GetGameObjects("task", 3);
			tasksDone = genericView.GetGameObjects("taskDone", 3);
		}

		private void SetLvlUnlock(int value) {
			genericView.SetText("lvlUnlock", Loc.Get("idLvl") + " " + value);
		}

		/// <summary>
		/// Activates the first value entries and hides the rest. For value 2 with three markers,
		/// indexes 0 and 1 show and index 2 hides; any value of 3 or more shows all.
		/// </summary>
		private void EnableGameObjects(int value, GameObject[] arr) {
			int len = arr.Length;
			for (int i = 0; i < len; i++) {
				arr[i].SetActive(i < value);
			}
		}
	}
}
