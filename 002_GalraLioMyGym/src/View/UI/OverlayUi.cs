/*
 * Holds the editor-assigned overlay views that OverlayConfirmWindow and OverlayConflictView fetch
 * through FindObjectOfType.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace GalraLio.MyGym.View.UI
{
    public class OverlayUi : MonoBehaviour
    {
        [EditorAssigned, SerializeField]
        public SaveConflictView saveConflict;

        [EditorAssigned, SerializeField]
        public ModalConfirmWindow modalConfirmWindow;
    }
}
