/*
 * Presents a choice between a cloud save and the device save, showing each one's level,
 * experience, progress bar and how long ago it was saved. Show fills both panels, stores the two
 * callbacks and keeps the buttons disabled until DelayedButtonsEnableJob turns them on. A click
 * copies its callback, clears both, hides the view and then invokes it. ShowSocialConflict sets
 * the localized header and description first, while Show alone keeps whatever header and
 * description were shown before.
 */
using System;
using System.Collections;
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.View.UI.Base;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI
{
    public class SaveConflictView : UIGenericMonoBehaviour
    {
        public Color newerColor;
        
        /// <summary>
        /// Seconds the buttons stay disabled after the first frame; zero or less means one frame
        /// only.
        /// </summary>
        public float waitUntilButtonsEnabledTime = 1f;

        private Action onUseCloud;
        private Action onUseDevice;
        
        private bool btnUseCloud
        {
            set { genericView.GetComponent<Selectable>("btnUseCloud").interactable = value;}
        }

        private bool btnUseDevice
        {
            set { genericView.GetComponent<Selectable>("btnUseDevice").interactable = value;}
        }

        private string txtCloudLevel
        {
            set { genericView.SetText("txtCloudLevel", value);}
        }
        
        private string txtHeader
        {
            set { genericView.SetText("txtHeader", value);}
        }
        
        private string txtDescription
        {
            set { genericView.SetText("txtDescription", value);}
        }
        
        private string txtCloudExperience
        {
            set { genericView.SetText("txtCloudExperience", value);}
        }
        
        private string txtCloudSaveTime
        {
            set { genericView.SetText("txtCloudSaveTime", value);}
        }
        
        private string txtDeviceLevel
        {
            set { genericView.SetText("txtDeviceLevel", value);}
        }

        private string txtDeviceExperience
        {
            set { genericView.SetText("txtDeviceExperience", value);}
        }
        
        private string txtDeviceSaveTime
        {
            set { genericView.SetText("txtDeviceSaveTime", value);}
        }
        
        private void Awake()
        {
            genericView.SetButtonCallback("btnUseCloud", OnUseCloudClick);
            genericView.SetButtonCallback("btnUseDevice", OnUseDeviceClick);
        }


        public void ShowSocialConflict(ConflictViewData data, Action onUseCloud, Action onUseDevice)
        {
            txtHeader = Loc.Get("SaveConflictViewHeader");
            txtDescription = Loc.Get("SaveConflictViewMessage");
            Show(data, onUseCloud, onUseDevice);
        }

        public void Show(ConflictViewData data, Action onUseCloud, Action onUseDevice)
        {
            // The save with the higher level gets its number wrapped in a rich-text color tag
            // built from newerColor. For example, cloud 12 and device 10 show cloud as
            // <color=#RRGGBBAA>12</color> and device as plain 10; equal levels are both plain.
            txtCloudLevel = data.CloudLevel > data.DeviceLevel
                ? Loc.Get("SaveConflictViewPanelLevel", $"<color=#{ColorUtility.ToHtmlStringRGBA(newerColor)}>{data.CloudLevel}</color>")
                : Loc.Get("SaveConflictViewPanelLevel", data.CloudLevel);
            txtCloudExperience = data.CloudExp;
            // The date-ago value is itself used as a localization key, and its result is inserted
            // into the saved-time line.
            txtCloudSaveTime = Loc.Get("SaveConflictViewPanelSaved", Loc.Get(data.CloudDateAgo));
            
            txtDeviceLevel = data.DeviceLevel > data.CloudLevel
                ? Loc.Get("SaveConflictViewPanelLevel", $"<color=#{ColorUtility.ToHtmlStringRGBA(newerColor)}>{data.DeviceLevel}</color>")
                : Loc.Get("SaveConflictViewPanelLevel", data.DeviceLevel);
            txtDeviceExperience = data.DeviceExp;
            txtDeviceSaveTime = Loc.Get("SaveConflictViewPanelSaved", Loc.Get(data.DeviceDateAgo));
            
            this.onUseCloud = onUseCloud;
            this.onUseDevice = onUseDevice;
            // Buttons start disabled and are re-enabled only by DelayedButtonsEnableJob.
            btnUseCloud = false;
            btnUseDevice = false;

            genericView.GetComponent<Slider>("progressCloud").value = data.CloudExpRatio;
            genericView.GetComponent<Slider>("progressDevice").value = data.DeviceExpRatio; 

            // Show comes before StartCoroutine because Unity cannot start a coroutine on an
            // inactive GameObject.
            Show();
            StartCoroutine(DelayedButtonsEnableJob());
        }

        public void Hide()
        {
            // Deactivating the object also stops a pending enable coroutine, so the buttons stay
            // disabled until the next Show starts a new one.
            gameObject.SetActive(false);
            onUseCloud = null;
            onUseDevice = null;
        }

        private IEnumerator DelayedButtonsEnableJob()
        {
            // Waits one frame first, so even with no delay the buttons are off during the frame
            // the view opens.
            yield return null;
            
            if (waitUntilButtonsEnabledTime > 0)
                yield return new WaitForSeconds(waitUntilButtonsEnabledTime);
            
            btnUseCloud = true;
            btnUseDevice = true;
        }

        private void OnUseCloudClick()
        {
            // The callback is copied and both fields cleared before Hide, so the handler runs once
            // and a callback that reopens the view keeps its new callbacks.
            var temp = onUseCloud;
            onUseCloud = null;
            onUseDevice = null;
            Hide();
            temp?.Invoke();
        }

        private void OnUseDeviceClick()
        {
            var temp = onUseDevice;
            onUseCloud = null;
            onUseDevice = null;
            Hide();
            temp?.Invoke();
        }

        private void Show()
        {
            gameObject.SetActive(true);
            // The parent is activated as well, since the view stays hidden while its parent is
            // inactive.
            transform.parent.gameObject.SetActive(true);
        }
    }
}
