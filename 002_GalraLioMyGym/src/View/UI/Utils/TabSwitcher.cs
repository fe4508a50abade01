/*
 * Bound tab control: Show(index) activates one object from the list and deactivates all the
 * others; an index outside the list hides them all.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.Utils
{
    public class TabSwitcher : MonoBehaviour {

        #region Editor assigned

        [SerializeField] [EditorAssigned] private List<GameObject> objects;
        [SerializeField] [EditorAssigned] private bool invert;

        #endregion

        #region View bindings

        [Binding]
        public void Show(int index)
        {
            int cnt = objects.Count;
            for (int i = 0; i < cnt; i++)
            {
                // With invert, positions count from the end: for three objects, Show(0) activates
                // objects[2].
                var objsIdx = invert ? cnt - i - 1 : i;
                objects[objsIdx].SetActive(i == index);
            }
        }

        #endregion
    }
}
