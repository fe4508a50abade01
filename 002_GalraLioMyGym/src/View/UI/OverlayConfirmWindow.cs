/*
 * Implements IModalConfirmWindow by forwarding every call to the ModalConfirmWindow referenced by
 * the scene's OverlayUi, so code that depends on the interface reaches the shared overlay dialog
 * and its queue.
 */
using System;
using System.Threading.Tasks;

namespace GalraLio.MyGym.View.UI
{
    public class OverlayConfirmWindow : IModalConfirmWindow
    {
        private ModalConfirmWindow confirmView;
        
        [PostConstruct]
        public void Init()
        {
            // Init must run before any other member is used. FindObjectOfType returns null when no
            // active OverlayUi is loaded, and reading its field then throws.
            confirmView = UnityEngine.Object.FindObjectOfType<OverlayUi>().modalConfirmWindow;
        }
        
        public void QueueModalConfirmMessage(
            string header,
            string text,
            Action onConfirm,
            string okButtonText = "OK",
            Action onCancel = null,
            string cancelButtonText = "Cancel",
            ModalConfirmWindow.IconType iconType = ModalConfirmWindow.IconType.Default)
        {
            confirmView.QueueModalConfirmMessage(header, text, onConfirm, okButtonText, onCancel, cancelButtonText, iconType);
        }

        public Task<bool> QueueModalConfirmMessageAsync(string header, string text,
            bool showCancel,
            string okButtonText = "OK",
            string cancelButtonText = "Cancel", 
            ModalConfirmWindow.IconType iconType = ModalConfirmWindow.IconType.Default
        ){
            return confirmView.QueueModalConfirmMessageAsync(header, text, showCancel, okButtonText, cancelButtonText, iconType);
        }

        public bool isShown => confirmView.isShown;
        public bool isQueueEmpty => confirmView.isQueueEmpty;
    }
}
