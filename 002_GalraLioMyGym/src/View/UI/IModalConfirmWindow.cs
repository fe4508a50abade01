/*
 * Callers can queue a message in two ways: pass confirm and cancel callbacks, or await a task that
 * completes with the answer. Either way, a message is only shown once the messages queued before
 * it have been answered.
 */
using System;
using System.Threading.Tasks;

namespace GalraLio.MyGym.View.UI
{
    /// <summary>
    /// Queue of modal confirm messages: each is shown after the ones before it are answered.
    /// </summary>
    public interface IModalConfirmWindow
    {
        bool isShown { get; }
        bool isQueueEmpty { get; }

        void QueueModalConfirmMessage(
            string header,
            string text,
            Action onConfirm,
            string okButtonText = "OK",
            Action onCancel = null,
            string cancelButtonText = "Cancel",
            ModalConfirmWindow.IconType iconType = ModalConfirmWindow.IconType.Default);

        Task<bool> QueueModalConfirmMessageAsync(string header, string text,
            bool showCancel,
            string okButtonText = "OK",
            string cancelButtonText = "Cancel",
            ModalConfirmWindow.IconType iconType = ModalConfirmWindow.IconType.Default);
    }
}
