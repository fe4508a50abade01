/*
 * Connects the storage building in the city to the game flow. When the game starts it locates the
 * storage city object, attaches a clickable overhead icon at that object's "icon_attachment"
 * child, and pushes the current fill ratio to the building. After that, every StorageUpdated
 * signal passes the new CapacityRatio to the building, a level-up shows the overhead icon again,
 * and a click on the building or the icon requests the storage window. Listeners added in Start
 * are removed in OnDestroy.
 */
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Presentation.Openers;
using GalraLio.MyGym.View;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.OverheadUI;
using static GalraLio.MyGym.View.UI.OverheadUI.Components.SingleActionIcon;
using GalraLio.MyGym.View.UI.OverheadUI.Data;
using GalraLio.MyGym.View.UI.WindowTypes;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Storables.Views
{
    public class StorageOpener : FeatureOpener
    {
        #region Injection
        
        [Inject]
        public WindowRequestSignal WindowRequestSignal { get; set; }

        [Inject]
        public IStorage Storage { get; set; }

        [Inject]
        public LevelUpSignal LevelUp { get; set; }
        
        [Inject]
        public StorageUpdatedSignal StorageUpdated { get; set; }

        #endregion

        private StorageCityObject storageObj;

        [SerializeField] 
        private Holder overheadIcon;

        protected override void Start()
        {
            base.Start();

            LevelUp.AddListener(OnLevelUp);
            StorageUpdated.AddListener(OnStorageUpdated);
        }

        protected override void OnGameStarted(bool arg)
        {
            base.OnGameStarted(arg);
            // The city object is looked up only here, so storage updates arriving before the game
            // starts are ignored by OnStorageUpdated.
            storageObj = FindObjectOfType<StorageCityObject>();

            if (overheadIcon != null)
            {
                var point = storageObj.transform.Find("icon_attachment");
                if (point != null)
                {
                    // The icon is created only when the attachment child exists; its click handler
                    // passes null because OnClick ignores the event data.
                    overheadIcon.Instantiate(this, true);
                    overheadIcon.instance.onClick.AddListener(() => OnClick(null));
                    overheadIcon.icon.worldPositionProvider = new FixedWorldPositionProvider(point.position,
                        true);
                    var overheadUIDataBuildings = new OverheadUIDataBuildings
                    {
                        state = OverheadUIDataBuildings.State.RoomStorage,
                    };
                    overheadUIDataBuildings.ApplyData(overheadIcon.instance);
                }
            }
            else
            {
                Debug.LogWarningFormat("{0}: Missing Overhead UI Icon prefab.", GetType().Name);
            }

            // Sends the current ratio once, so the building is correct even if no storage change
            // happens after start.
            OnStorageUpdated();
        }

        private void OnStorageUpdated()
        {
            if (storageObj)
            {
                storageObj.OnStorageUpdated(Storage.CapacityRatio);
            }
        }

        private void OnLevelUp(int level)
        {
            UpdateOverheadUi();
        }

        private void UpdateOverheadUi()
        {
            if (overheadIcon != null && overheadIcon.icon != null)
            {
                overheadIcon.icon.gameObject.SetActive(true);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // The null-conditional guards cover a destroy that happens before injection has set
            // the signals.
            LevelUp?.RemoveListener(OnLevelUp);
            StorageUpdated?.RemoveListener(OnStorageUpdated);
        }

        protected override void OnClick(UnityEngine.EventSystems.BaseEventData arg)
        {
            WindowRequestSignal.Dispatch(new View.UI.WindowTypes.Storage());
        }
    }
}
