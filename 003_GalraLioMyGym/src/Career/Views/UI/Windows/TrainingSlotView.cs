using System;
using GalraLio.Shared.Views.UI;
using UnityEngine;
using UnityWeld.Binding;

namespace GalraLio.MyGym.Career.Views.UI.Windows
{
    /// <summary>
    /// One numbered slot of the training builder: equipment dropped on it fills the sequence slot
    /// at Order, and its clear button asks to empty that slot.
    /// </summary>
    [Binding]
    public class TrainingSlotView : MonoBehaviour, IUiDragGoal
    {
        [SerializeField] private int order;

        public int Order => order;

        public event Action<int> ClearRequested;

        [Binding]
        public void Clear()
        {
            ClearRequested?.Invoke(order);
        }
    }
}
