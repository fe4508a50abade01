/*
 * Looks up a view's named parts by walking its transform tree, and wraps common UI edits on them.
 * Find drives every single-part call: GetTransform logs an error for a missing required part, and
 * the setters built on GetComponent then do nothing instead of throwing. Collect walks the same
 * tree to build itemsDic, which HideItems uses. Both walks stop at a nested UIGenericView, so its
 * parts are reachable only through GetSubView. Nothing is cached, so each call searches again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.Base
{
    /// <summary>
    /// A view whose parts are addressed by name. A part is a descendant whose UIGenericViewItem or
    /// UIGenericView alias, or else whose object name, equals the name asked for. A nested
    /// UIGenericView is a sub-view: it is found by its alias, and its own parts belong to it, not
    /// to this view. With optional set, a missing part gives null without an error.
    /// </summary>
    [DisallowMultipleComponent]
    public class UIGenericView : MonoBehaviour
    {
        public string alias;

        /// <summary>The transform of the generic view this one is a part of (its own for a root).</summary>
        public Transform parentView { get; private set; }

        public void Init(Transform parentViewTransform)
        {
            // parentView stays null until Init is called; nothing in this class reads it.
            parentView = parentViewTransform;
        }

        public Transform GetTransform(string itemName, bool optional = false)
        {
            // The search starts at the children, so this view's own object never matches its own
            // name.
            var found = Find(transform, itemName);
            if (found == null && !optional)
                Debug.LogError($"UIGenericView {name}: no element '{itemName}'");
            return found;
        }

        public GameObject GetGameObject(string itemName, bool optional = false) =>
            GetTransform(itemName, optional)?.gameObject;

        /// <summary>The parts prefix1 .. prefixCount.</summary>
        public GameObject[] GetGameObjects(string prefix, int count)
        {
            var result = new GameObject[count];
            // Names are numbered from 1: prefix "slot" with count 3 asks for slot1, slot2 and
            // slot3. A missing one logs an error and leaves null at its index.
            for (int i = 0; i < count; i++)
                result[i] = GetGameObject(prefix + (i + 1));
            return result;
        }

        public T GetComponent<T>(string itemName) where T : class
        {
            // GetTransform is called without optional, so a missing part logs an error and yields
            // null. Every setter below inherits this and then skips its work.
            var part = GetTransform(itemName);
            return part == null ? null : part.GetComponent<T>();
        }

        public UIGenericView GetSubView(string itemName) => GetComponent<UIGenericView>(itemName);

        /// <summary>Shows the sub-view and hides the other sub-views beside it.</summary>
        public UIGenericView IsolateSubView(string itemName)
        {
            var subView = GetSubView(itemName);
            if (subView == null)
                return null;
            var parent = subView.transform.parent;
            // Only siblings that are generic views are toggled; plain siblings keep their state.
            // The parent always exists because a found sub-view is a descendant of this view.
            for (int i = 0; i < parent.childCount; i++)
            {
                var sibling = parent.GetChild(i);
                if (sibling.GetComponent<UIGenericView>() != null)
                    sibling.gameObject.SetActive(sibling == subView.transform);
            }
            return subView;
        }

        public void SetActive(string itemName, bool active = true)
        {
            var part = GetGameObject(itemName);
            if (part != null)
                part.SetActive(active);
        }

        public bool GetActive(string itemName)
        {
            var part = GetGameObject(itemName);
            // activeSelf ignores the parents, so this is true for an enabled part under a hidden
            // parent.
            return part != null && part.activeSelf;
        }

        public void HideChildren(string itemName)
        {
            var part = GetTransform(itemName);
            if (part == null)
                return;
            for (int i = 0; i < part.childCount; i++)
                part.GetChild(i).gameObject.SetActive(false);
        }

        public void DestroyChildren()
        {
            // Removes every direct child, whether or not it has a name, sub-views included.
            for (int i = transform.childCount - 1; i >= 0; i--)
                Destroy(transform.GetChild(i).gameObject);
        }

        public void SetText(string itemName, string text)
        {
            var label = GetComponent<Text>(itemName);
            if (label != null)
                label.text = text;
        }

        public void SetSprite(string itemName, Sprite sprite)
        {
            var image = GetComponent<Image>(itemName);
            if (image != null)
                image.sprite = sprite;
        }

        public void SetSliderValue(string itemName, float value)
        {
            var slider = GetComponent<Slider>(itemName);
            if (slider != null)
                slider.value = value;
        }

        /// <summary>Replaces the click listeners of the part's button with the callback.</summary>
        public void SetButtonCallback(string itemName, Action callback)
        {
            var button = GetComponent<Button>(itemName);
            if (button == null)
                return;
            // RemoveAllListeners clears only listeners added from code, so ones set up in the
            // inspector still fire. A null callback leaves the button with no code listeners.
            button.onClick.RemoveAllListeners();
            if (callback != null)
                button.onClick.AddListener(() => callback());
        }

        public void ResetButtonCallback(string itemName)
        {
            GetComponent<Button>(itemName)?.onClick.RemoveAllListeners();
        }

        /// <summary>Every part of this view by its name, built afresh on each access.</summary>
        public Dictionary<string, Transform> itemsDic
        {
            get
            {
                // Each access walks the whole tree again, so every read of itemsDic costs one full
                // walk.
                var parts = new Dictionary<string, Transform>();
                Collect(transform, parts);
                return parts;
            }
        }

        /// <summary>Hides every aliased item (UIGenericViewItem) of this view.</summary>
        public void HideItems()
        {
            // Parts inside sub-views and later parts with a duplicate key are not in itemsDic, so
            // they stay as they are.
            foreach (var part in itemsDic.Values)
                if (part.GetComponent<UIGenericViewItem>() != null)
                    part.gameObject.SetActive(false);
        }

        private static void Collect(Transform scope, Dictionary<string, Transform> parts)
        {
            for (int i = 0; i < scope.childCount; i++)
            {
                var child = scope.GetChild(i);
                var subView = child.GetComponent<UIGenericView>();
                var item = child.GetComponent<UIGenericViewItem>();
                // A sub-view's alias wins over an item's alias, and an empty alias falls back to
                // the object name.
                var partAlias = subView != null ? subView.alias : item != null ? item.alias : null;
                var key = string.IsNullOrEmpty(partAlias) ? child.name : partAlias;
                // On a duplicate key the first part in depth-first order is kept, which is the
                // same part Find returns for that name.
                if (!parts.ContainsKey(key))
                    parts.Add(key, child);
                // A sub-view is recorded under its alias but not entered, because its parts belong
                // to it.
                if (subView == null)
                    Collect(child, parts);
            }
        }

        private static Transform Find(Transform scope, string itemName)
        {
            for (int i = 0; i < scope.childCount; i++)
            {
                var child = scope.GetChild(i);
                var subView = child.GetComponent<UIGenericView>();
                if (subView != null)
                {
                    // A sub-view is matched but never searched inside, so a part of it with the
                    // asked name is not found here.
                    if (Matches(subView.alias, child, itemName))
                        return child;
                    continue;
                }
                var item = child.GetComponent<UIGenericViewItem>();
                if (Matches(item != null ? item.alias : null, child, itemName))
                    return child;
                // The search is depth-first, so a match deep under an earlier child wins over a
                // later direct child.
                var deeper = Find(child, itemName);
                if (deeper != null)
                    return deeper;
            }
            return null;
        }

        private static bool Matches(string partAlias, Transform part, string itemName) =>
            string.IsNullOrEmpty(partAlias) ? part.name == itemName : partAlias == itemName;
    }
}
