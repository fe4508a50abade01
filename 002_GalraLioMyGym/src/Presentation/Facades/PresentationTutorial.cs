/*
 * Presentation helpers driven by the tutorial logic. They suspend flagged HUD elements, show text
 * hints and highlight rectangles, lock the camera, and find rooms, actors and fruit trees through
 * the interaction providers. Arrows come in two kinds, both keyed by an owner object. Overhead
 * icons follow a world position provider and are kept for reuse once hidden. UI arrows are
 * instantiated from a prefab under a target transform and destroyed when hidden. Each ShowArrow
 * call hides both kinds for its owner first, so one owner shows at most one arrow at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate.Info;
using GalraLio.MyGym.Data.Person.Info;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.View.Actors;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.HUD.Elements;
using GalraLio.MyGym.View.UI.HUD.Elements.Buttons;
using GalraLio.MyGym.View.UI.OverheadUI;
using GalraLio.MyGym.View.Rooms;
using GalraLio.MyGym.View.CameraHelpers;
using GalraLio.MyGym.Presentation.Base;
using UnityEngine;

namespace GalraLio.MyGym.Presentation.Facades
{
    public class PresentationTutorial : BasePresenter<PresentationTutorial, LogicTutorial>
    {
        [SerializeField]
        protected GameObject tutorialArrowPrefab;
        [SerializeField]
        protected GameObject overheadIconArrowPrefab;
        /// <summary>
        /// Entries are never removed, so an owner's overhead icon holder is created once and reused
        /// across show and hide.
        /// </summary>
        private Dictionary<object, OverheadIconInstanceHolderTransform> overheadArrowUi = new Dictionary<object, OverheadIconInstanceHolderTransform>();
        /// <summary>
        /// Unlike the overhead map, entries here are removed and their objects destroyed in
        /// HideArrow.
        /// </summary>
        private Dictionary<object, GameObject> uiArrow = new Dictionary<object, GameObject>();

        /// <summary>
        /// Makes the base GUI reference public for the tutorial logic.
        /// </summary>
        public new GUIRoot gui { get { return base.gui; } }

        public void CustomDefaultHud()
        {
            // Only elements flagged SuspendOnTutorial are suspended; the rest of the HUD is
            // untouched.
            foreach (var elem in gui.hud.GetAll<HudElement>().Where(element => element.SuspendOnTutorial))
            {
                elem.IsSuspended = true;
            }
        }

        public void SetHudState(bool enable)
        {
            if (enable)
            {
                // Enabling clears the tutorial default view and unsuspends flagged elements.
                // Disabling only installs CustomDefaultHud as the HUD's custom default view
                // instead of suspending elements directly.
                gui.hud.CustomDefaultView = null;
                foreach (var elem in gui.hud.GetAll<HudElement>().Where(element => element.SuspendOnTutorial))
                {
                    elem.IsSuspended = false;
                }
            }
            else
            {
                gui.hud.CustomDefaultView = CustomDefaultHud;
            }
            // Window and skip-panel button handling is ignored while the HUD is disabled, and a
            // HUD refresh is requested in both cases.
            gui.windows.SetIgnoreButtonHandlingMode(!enable);
            gui.hud.skipPanel.SetIgnoreButtonHandlingMode(!enable);
            gui.hud.RequestUpdateHUD();
        }

        public void ShowTextHintMessage(string contentLocId, bool anchoredAtLeftSide, Sprite customAvatar = null)
        {
            gui.tutorialMsg.ShowTextHint(contentLocId, anchoredAtLeftSide, customAvatar);
        }

        private GameObject GetUiArrow(object forStep)
        {
            if (uiArrow.ContainsKey(forStep))
            {
                return uiArrow[forStep];
            }

            // Creates one arrow per owner on first use; the assignment expression returns the new
            // instance.
            return uiArrow[forStep] = Instantiate(tutorialArrowPrefab);
        }

        public IWorldPositionProvider GetWorldPositionProvider(IPersonInfo personInfo)
        {
            // Expects an actor for the id; the result is null when its default provider is not an
            // IWorldPositionProvider.
            return characterInteractionProvider.GetCharacterActorBy(personInfo.id).defaultWorldPositionProvider as IWorldPositionProvider;
        }

        public IWorldPositionProvider GetWorldPositionProvider(IEquipmentInfo equipmentInfo)
        {
            return equipmentInteractionProvider.GetEquipmentActor(equipmentInfo.id).defaultWorldPositionProvider as IWorldPositionProvider;
        }

        public OverheadIconInstanceHolderTransform ShowArrow(object arrowOwner, Func<IWorldPositionProvider> worldPositionProviderGetter, Vector3 screenPositionShift, Vector3 rotationEuler)
        {
            // The owner's previous arrows are hidden before any check, so even the error returns
            // below leave none showing.
            HideArrow(arrowOwner);

            if (overheadIconArrowPrefab == null)
            {
                Debug.LogErrorFormat("{0}: Missing tutorial arrow Overhead UI prefab.", GetType().Name);
                return null;
            }

            if (worldPositionProviderGetter == null)
            {
                Debug.LogErrorFormat("{0}: Missing world position provider getter function.", GetType().Name);
                return null;
            }

            OverheadIconInstanceHolderTransform arrowIcon;
            // TryGetValue leaves arrowIcon null when the key is absent, so an absent key and a
            // stored null both lead to a new holder.
            overheadArrowUi.TryGetValue(arrowOwner, out arrowIcon);
            if (arrowIcon == null)
            {
                arrowIcon = new OverheadIconInstanceHolderTransform(overheadIconArrowPrefab.transform);
                overheadArrowUi.Add(arrowOwner, arrowIcon);
            }

            arrowIcon.icon.transform.eulerAngles = rotationEuler;
            arrowIcon.icon.screenPositionShift = screenPositionShift;
            // The getter runs once here, so the icon follows this provider until the next
            // ShowArrow for the owner.
            arrowIcon.icon.worldPositionProvider = worldPositionProviderGetter();
            arrowIcon.icon.gameObject.SetActive(true);

            return arrowIcon;
        }

        public void ShowArrow(object arrowOwner, Func<Transform> target, Vector3 positionOffset, Vector3 rotationEuler)
        {
            // A null target returns before hiding, so any arrow the owner already shows stays
            // visible.
            if (target() == null)
            {
                return;
            }

            HideArrow(arrowOwner);

            var instance = GetUiArrow(arrowOwner);
            instance.SetActive(true);
            // Passing false keeps local values rather than world position, and the offset and
            // rotation are then set relative to the target.
            instance.transform.SetParent(target(), false);
            instance.transform.localPosition = positionOffset;
            instance.transform.localEulerAngles = rotationEuler;
        }

        public void HideArrow(object arrowOwner)
        {
            OverheadIconInstanceHolderTransform overheadArrow;
            // Overhead icons are only deactivated for reuse, while UI arrows are destroyed and
            // forgotten.
            if (overheadArrowUi.TryGetValue(arrowOwner, out overheadArrow) && overheadArrow != null)
            {
                overheadArrow.icon.gameObject.SetActive(false);
            }

            if (uiArrow.ContainsKey(arrowOwner))
            {
                Destroy(uiArrow[arrowOwner]);
                uiArrow.Remove(arrowOwner);
            }
        }

        public void ShowRectAt(IWorldPositionProvider provider, Vector2 rectSize, Vector2 rectOffset, bool isShadowVisible = true)
        {
            gui.tutorialMsg.ShowRectAt(provider, rectSize, rectOffset, isShadowVisible);
        }

        public void ShowRectAt(RectTransform rectTransform, Vector2 rectOffset, bool isShadowVisible = true)
        {
            gui.tutorialMsg.ShowRectAt(rectTransform, rectOffset, isShadowVisible);
        }

        public void ShowRectAt(RectTransform rectTransform, Vector2 rectOffset, float zOffset, bool isShadowVisible = true)
        {
            gui.tutorialMsg.ShowRectAt(rectTransform, rectOffset, zOffset, isShadowVisible);
        }

        public void ShowBlockRect(bool isShadowVisible = true)
        {
            gui.tutorialMsg.ShowBlockRect(isShadowVisible);
        }

        public void HideRect()
        {
            gui.tutorialMsg.HideRect();
        }

        public bool IsClubInEditingMode()
        {
            return equipmentInteractionProvider.isInEditMode;
        }

        public void SetFriendsButtonActive(bool active)
        {
            // Clears suspension first so the forced show state applies even if the tutorial
            // suspended the button.
            gui.hud.Get<FriendsHudButton>().IsSuspended = false;
            gui.hud.Get<FriendsHudButton>().ForceShow(active);
        }

        public void LockCamera(bool lockValue)
        {
            Debug.Log(string.Format("Locking camera to {0}", lockValue));

            // Blocks only manual camera input; scripted camera moves are not covered by this flag.
            Camera.main.gameObject.GetComponent<CameraController>().states.ManualInputForbidden = lockValue;
        }

        public IRoomView GetRoomView(RoomType type_)
        {
            return clubInteractionProvider.GetRoomOfType(type_);
        }

        public IFruitTreeActor GetFruitTreeActor(int index)
        {
            IRoomView room = clubInteractionProvider.GetRoomOfType(RoomType.ChewingGumRoom);
            // Uses Unity's object truthiness, so a destroyed room object counts as missing.
            if (room != null && room.RoomObject)
            {
                // Includes inactive children; index is the tree's position in that array, e.g.
                // with 2 trees index 2 returns null.
                var trees = room.RoomObject.GetComponentsInChildren<IFruitTreeActor>(true);
                if (trees.Length > index)
                {
                    return trees[index];
                }
            }
            return null;
        }
    }
}
