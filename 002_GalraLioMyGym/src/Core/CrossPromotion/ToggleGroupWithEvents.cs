using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;

namespace GalraLio.MyGym.Core.CrossPromotion
{
    /// <summary>
    /// A toggle group that tells which of its child toggles is on, by its one-based place among
    /// them (0 while none is on), through onIndexChanged.
    /// </summary>
    public class ToggleGroupWithEvents : ToggleGroup
    {
        [Serializable]
        public class IndexChangedEvent : UnityEvent<int> { }

        public IndexChangedEvent onIndexChanged = new IndexChangedEvent();

        private readonly HashSet<Toggle> listened = new HashSet<Toggle>();

        public int SelectedIndex { get; private set; }

        /// <summary>
        /// Takes in the child toggles as they are now and switches on the one at the one-based
        /// index (the others off); an index outside them switches all off.
        /// </summary>
        public void ReInitialize(int index)
        {
            var toggles = GetComponentsInChildren<Toggle>(true);
            for (var i = 0; i < toggles.Length; i++)
            {
                var toggle = toggles[i];
                toggle.group = this;
                if (listened.Add(toggle))
                    toggle.onValueChanged.AddListener(isOn => OnToggleChanged(toggle, isOn));
            }

            if (index >= 1 && index <= toggles.Length)
                toggles[index - 1].isOn = true;
            else
                SetAllTogglesOff();
            Report(index >= 1 && index <= toggles.Length ? index : 0);
        }

        private void OnToggleChanged(Toggle toggle, bool isOn)
        {
            var toggles = GetComponentsInChildren<Toggle>(true);
            if (isOn)
                Report(Array.IndexOf(toggles, toggle) + 1);
            else if (!AnyTogglesOn())
                Report(0);
        }

        private void Report(int index)
        {
            if (SelectedIndex == index)
                return;
            SelectedIndex = index;
            onIndexChanged.Invoke(index);
        }
    }
}
