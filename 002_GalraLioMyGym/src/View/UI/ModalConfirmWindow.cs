/*
 * Shows a confirm dialog with a header, text, icon, an OK button and an optional cancel button,
 * either at once through Show or one after another through a first-in, first-out queue. Queued
 * messages are displayed with OnModalMessageConfirm and OnModalMessageCancel as the button
 * callbacks. These drop the head of the queue, show the next entry and only then run the caller's
 * callback. The click handlers clear the stored onConfirm and onCancel and hide the window before
 * invoking, so a callback can open a new dialog without it being wiped. The async variant wraps
 * the same queue in a Task<bool>.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GalraLio.InspectorHelpers;
using GalraLio.MyGym.View.UI.Base;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI
{
    public class ModalConfirmWindow : UIGenericMonoBehaviour, IModalConfirmWindow
    {
        /// <summary>
        /// Snapshot of one queued request, kept until its dialog is answered.
        /// </summary>
        private class ModalConfirmQueueItem
        {
            public string header, text, okButtonText, cancelButtonText;
            public Action onConfirm, onCancel;
            public IconType iconType;

            public ModalConfirmQueueItem(
                string header,
                string text,
                Action onConfirm,
                string okButtonText,
                Action onCancel,
                string cancelButtonText,
                IconType iconType)
            {
                this.header = header;
                this.text = text;
                this.onConfirm = onConfirm;
                this.okButtonText = okButtonText;
                this.onCancel = onCancel;
                this.cancelButtonText = cancelButtonText;
                this.iconType = iconType;
            }
        }

        /// <summary>
        /// Values index the icons array, so their order must match the serialized sprites.
        /// </summary>
        public enum IconType
        {
            Default,
            NetworkConnection
        }
        
        [SerializeField] [ReorderableList(LabelsEnumType = typeof(IconType))]
        protected Sprite[] icons;

        /// <summary>
        /// The entry at index 0 is the dialog the queue has put on screen; later entries wait.
        /// </summary>
        private readonly List<ModalConfirmQueueItem> modalConfirmQueue = new List<ModalConfirmQueueItem>(8);
        private Action onCancel;
        private Action onConfirm;

        public bool isQueueEmpty => modalConfirmQueue.Count == 0;

        /// <summary>
        /// activeSelf ignores the parent, so this can be true while an inactive parent keeps the
        /// window hidden.
        /// </summary>
        public bool isShown => gameObject.activeSelf;
        
        private bool btnOkOn
        {
            set { genericView.SetActive("btnConfirm", value); }
        }

        private bool btnCancelOn
        {
            set { genericView.SetActive("btnCancel", value); }
        }

        private string btnConfirmText
        {
            set { genericView.SetText("btnConfirmText", value); }
        }

        private string btnCancelText
        {
            set { genericView.SetText("btnCancelText", value); }
        }

        private string header
        {
            set { genericView.SetText("header", value); }
        }

        private string description
        {
            set { genericView.SetText("description", value); }
        }

        private Sprite spriteIcon
        {
            set { genericView.SetSprite("icon", value); }
        }

        private void Awake()
        {
            genericView.SetButtonCallback("btnCancel", OnCancelClick);
            genericView.SetButtonCallback("btnConfirm", OnConfirmClick);
        }

        public void QueueModalConfirmMessage(
            string header, 
            string text, 
            Action onConfirm,
            string okButtonText = "OK",
            Action onCancel = null,
            string cancelButtonText = "Cancel",
            IconType iconType = IconType.Default
        )
        {
            modalConfirmQueue.Add(new ModalConfirmQueueItem(header, text, onConfirm, okButtonText, onCancel, cancelButtonText, iconType));
            // Only a message that lands in an empty queue is shown now; otherwise it waits until
            // the messages ahead of it are answered.
            if(modalConfirmQueue.Count == 1)
                QueueFirstModalConfirmMessage();
        }

        public Task<bool> QueueModalConfirmMessageAsync(string header, string text,
            bool showCancel,
            string okButtonText = "OK",
            string cancelButtonText = "Cancel", 
            IconType iconType = IconType.Default
        ){
            var tcs = new TaskCompletionSource<bool>();
            // OK completes the task with true and cancel with false. With showCancel false no
            // cancel callback is stored, so the cancel button stays hidden and the task can only
            // end with true.
            modalConfirmQueue.Add(new ModalConfirmQueueItem(header, text, () => tcs.SetResult(true), okButtonText, showCancel ? new Action(()=> tcs.SetResult(false)) : null, cancelButtonText, iconType));
            if(modalConfirmQueue.Count == 1)
                QueueFirstModalConfirmMessage();

            return  tcs.Task;
        }

        public void Hide()
        {
            gameObject.SetActive(false);
            onCancel = null;
            onConfirm = null;
        }

        public void OnCancelClick()
        {
            // The callback is copied and the fields cleared before Hide, so a callback that opens
            // another dialog keeps its own callbacks and stays visible.
            var temp = onCancel;
            onCancel = null;
            onConfirm = null;
            Hide();
            temp?.Invoke();
        }

        public void OnConfirmClick()
        {
            var temp = onConfirm;
            onCancel = null;
            onConfirm = null;
            Hide();
            temp?.Invoke();
        }

        public void Show(
            string header, 
            string text, 
            Action onConfirm, 
            string okButtonText = "OK", 
            IconType iconType = IconType.Default
        )
        {
            DisableAll();
            this.header = header;
            description = text;
            this.onConfirm = onConfirm;
            btnOkOn = true;
            // A null button text falls back to OK.
            btnConfirmText = okButtonText ?? "OK";
            btnCancelOn = false;
            SetIcon(iconType);
            Show();
        }

        public void Show(
            string header,
            string text,
            Action onConfirm,
            string okButtonText = "OK",
            Action onCancel = null,
            string cancelButtonText = "Cancel",
            IconType iconType = IconType.Default
        )
        {
            DisableAll();
            this.header = header;
            description = text;
            this.onConfirm = onConfirm;
            btnOkOn = true;
            btnConfirmText = okButtonText ?? "OK";
            // A cancel button appears only when both a callback and a label are given; otherwise
            // the dialog offers OK alone.
            if (onCancel != null && cancelButtonText != null)
            {
                this.onCancel = onCancel;
                btnCancelOn = true;
                btnCancelText = cancelButtonText;
            }
            else
            {
                btnCancelOn = false;
            }
            SetIcon(iconType);
            Show();
        }

        private void DisableAll()
        {
            btnConfirmText = string.Empty;
            btnCancelOn = false;
            header = string.Empty;
            description = string.Empty;
            // Header and description objects are reactivated so they show even if something
            // deactivated them earlier.
            genericView.SetActive("header", true);
            genericView.SetActive("description", true);
            onConfirm = null;
            onCancel = null;
        }

        private void Show()
        {
            gameObject.SetActive(true);
            // The parent is activated too, since an inactive parent would keep the window hidden
            // despite activeSelf.
            transform.parent.gameObject.SetActive(true);
        }

        private void SetIcon(IconType iconType)
        {
            var iconIndex = (int) iconType;
            // A missing or null sprite leaves the previously set icon in place.
            if (icons != null && iconIndex < icons.Length && icons[iconIndex] != null)
            {
                spriteIcon = icons[iconIndex];
            }
        }

        private void QueueFirstModalConfirmMessage()
        {
            if(modalConfirmQueue.Count > 0)
            {
                var arg = modalConfirmQueue[0];
                // A cancel wrapper is passed only when the entry has a cancel callback, so the
                // cancel button appears only for such entries that also have a label.
                Show(arg.header, arg.text, OnModalMessageConfirm, arg.okButtonText, arg.onCancel != null ? OnModalMessageCancel : (Action) null, arg.cancelButtonText, arg.iconType);
            }
        }

        private void OnModalMessageConfirm()
        {
            // The head is removed and the next message shown before the caller's callback runs, so
            // a message queued from that callback goes behind any still waiting. For example, with
            // a queue of A then B, confirming A removes A, shows B, and then runs A's callback.
            var onConfirm = modalConfirmQueue[0].onConfirm;
            modalConfirmQueue.RemoveAt(0);
            QueueFirstModalConfirmMessage();
            onConfirm?.Invoke();
        }

        private void OnModalMessageCancel()
        {
            var onCancel = modalConfirmQueue[0].onCancel;
            modalConfirmQueue.RemoveAt(0);
            QueueFirstModalConfirmMessage();
            onCancel?.Invoke();
        }
    }
}
