/*
 * Gives the object a short scale punch every time it is enabled, not only the first time, using
 * the editor-set size and duration.
 */
using JetBrains.Annotations;
using UnityEngine;
using GalraLio.Utils;

namespace GalraLio.MyGym.View.UI.Utils
{
    public class PunchOnEnable : MonoBehaviour {

        #region Editor assigned

        [SerializeField] [EditorAssigned] [Range(0.1f, 1)] private float size = 0.2f;
        [SerializeField] [EditorAssigned] [Range(0.1f, 1)] private float duration = 0.3f;

        #endregion

        #region Unity

        [UsedImplicitly]
        private void OnEnable()
        {
            transform.Punch(1f, size, duration);
        }

        #endregion
    }
}
