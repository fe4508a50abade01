/*
 * Drives a tutorial overlay made of named generic-view parts. Each Show call activates the window
 * itself. ShowRectAt stores a function that gives the highlight's screen target, and LateUpdate
 * moves the rect to that target plus the stored offset every frame. ShowBlockRect and HideRect
 * clear that function, which stops the following.
 */
using System;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.OverheadUI;
using GalraLio.MyGym.View.UI.WindowTypes;
using UnityEngine;

namespace GalraLio.MyGym.View.UI
{
    /// <summary>
    /// Tutorial overlay: a text hint from the tutor (left or right side, optional own avatar) and a
    /// highlight rect that follows a world point or a UI element, with an optional shadow around
    /// it. A block rect covers the whole screen. The window manager leaves its visibility alone.
    /// </summary>
    public class TutorialMsgView : UIBaseView
    {
        /// <summary>
        /// This is null whenever no highlight is following anything.
        /// </summary>
        private Func<Vector3> rectTarget;
        private Vector2 rectOffset;

        public override WindowType Type => new TutorialMsg();

        /// <summary>
        /// The rect is looked up through the generic view on every access.
        /// </summary>
        private RectTransform Rect => genericView.GetTransform("rect") as RectTransform;

        public void ShowTextHint(string contentLocId, bool anchoredAtLeftSide, Sprite customAvatar = null)
        {
            gameObject.SetActive(true);
            genericView.SetActive("textHint");
            genericView.SetActive("hintLeft", anchoredAtLeftSide);
            genericView.SetActive("hintRight", !anchoredAtLeftSide);
            genericView.SetText("hintText", Loc.Get(contentLocId));
            // The avatar image is shown only when one is passed, and its sprite is set only then.
            genericView.SetActive("customAvatar", customAvatar != null);
            if (customAvatar != null)
                genericView.SetSprite("customAvatar", customAvatar);
        }

        public void HideTextHint()
        {
            genericView.SetActive("textHint", false);
        }

        public void ShowRectAt(IWorldPositionProvider provider, Vector2 rectSize, Vector2 offset, bool isShadowVisible = true)
        {
            var rect = StartRect(offset, isShadowVisible);
            if (rect != null)
                rect.sizeDelta = rectSize;
            // The world position is converted to a screen point on every call through Camera.main.
            // With no main camera the world position is used unchanged.
            rectTarget = () =>
            {
                var camera = Camera.main;
                return camera != null ? camera.WorldToScreenPoint(provider.GetWorldPosition()) : provider.GetWorldPosition();
            };
            // Calling this right away places the rect before the first LateUpdate.
            FollowTarget();
        }

        public void ShowRectAt(RectTransform target, Vector2 offset, bool isShadowVisible = true)
        {
            ShowRectAt(target, offset, 0f, isShadowVisible);
        }

        public void ShowRectAt(RectTransform target, Vector2 offset, float zOffset, bool isShadowVisible = true)
        {
            var rect = StartRect(offset, isShadowVisible);
            // The size is copied from the target's rect once, when this is called, and is not
            // updated as the rect follows.
            if (rect != null)
                rect.sizeDelta = target.rect.size;
            // The position is read on each call, so the highlight tracks a UI element that moves.
            rectTarget = () => target.position + Vector3.forward * zOffset;
            FollowTarget();
        }

        public void ShowBlockRect(bool isShadowVisible = true)
        {
            gameObject.SetActive(true);
            // Clearing the target stops LateUpdate from moving the hidden rect.
            rectTarget = null;
            genericView.SetActive("rect", false);
            genericView.SetActive("blockRect");
            genericView.SetActive("shadow", isShadowVisible);
        }

        public void HideRect()
        {
            rectTarget = null;
            genericView.SetActive("rect", false);
            genericView.SetActive("blockRect", false);
            genericView.SetActive("shadow", false);
        }

        private RectTransform StartRect(Vector2 offset, bool isShadowVisible)
        {
            gameObject.SetActive(true);
            rectOffset = offset;
            genericView.SetActive("blockRect", false);
            genericView.SetActive("rect");
            genericView.SetActive("shadow", isShadowVisible);
            return Rect;
        }

        /// <summary>
        /// LateUpdate runs after Update, so targets moved in Update are followed in the same frame.
        /// </summary>
        private void LateUpdate() => FollowTarget();

        private void FollowTarget()
        {
            var rect = rectTarget != null ? Rect : null;
            if (rect == null)
                return;
            var point = rectTarget();
            // The offset shifts only x and y, and z comes from the target. For example, point
            // (300, 200, 5) with offset (10, -20) gives (310, 180, 5).
            rect.position = new Vector3(point.x + rectOffset.x, point.y + rectOffset.y, point.z);
        }
    }
}
