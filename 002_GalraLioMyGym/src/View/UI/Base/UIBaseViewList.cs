/*
 * Pooled list view. itemsAll keeps every item ever instantiated from itemPrefab under itemsRoot,
 * and items is the active front part of that pool that is on display. UpdateItemsCount grows the
 * pool as needed, hides the rest and resizes the grid container. A click on any item goes through
 * OnItemClick to SetSelectedItem, which updates the selected flags and may notify
 * OnItemSelected_Callback.
 */
using System.Collections.Generic;
using System.Linq;
using GalraLio.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.Base
{
    public abstract class UIBaseViewList<T> : UIBaseView where T : UIBaseViewListItem
    {
        public delegate void OnItemSelectedDelegate(T item);
        
        #region Public variables

            public GameObject itemPrefab;

            [HideInInspector] public List<T> items = new List<T>();

            public T selectedItem { get; private set; }
            
            [HideInInspector] 
            public OnItemSelectedDelegate OnItemSelected_Callback;		

        #endregion

        #region Private variables

            /// <summary>
            /// Must hold a GridLayoutGroup and have a ScrollRect above it; this class reads it but
            /// never assigns it.
            /// </summary>
            protected Transform itemsRoot;

            private List<T> itemsAll = new List<T>();

        #endregion

        #region Events

            /// <summary>
            /// Sets the selected item.
            /// </summary>
            /// <param name="item">Item.</param>
            /// <param name="needUpdate">If set to <c>true</c> need update.</param>
            public void SetSelectedItem(T item, bool needUpdate)
            {
                selectedItem = item;
                UpdateSelectection(needUpdate);
            }

            public void UpdateItemsCount(int count)
            {
                // Compares against the visible count only, so an unchanged count skips
                // reactivation and just resizes.
                if (items.Count == count)
                {
                    MakeSizeGood();
                    return;
                }

                //create new if needed
                if (itemsAll.Count < count)
                {
                    // Example: with a pool of 5, count 8 creates 3 items and shows all 8; a later
                    // count of 3 hides 5 without destroying them.
                    var amount = count - itemsAll.Count;
                    for (var i = 0; i < amount; i++)
                        CreateNewItem();
                }

                items.Clear();
                foreach (var item in itemsAll)
                    item.gameObject.SetActive(false);

                for (var i = 0; i < count; i++)
                {
                    itemsAll[i].gameObject.SetActive(true);
                    items.Add(itemsAll[i]);
                }

                MakeSizeGood();
            }

            private void MakeSizeGood()
            {
                var grid = itemsRoot.GetComponent<GridLayoutGroup>();

                var elementHeight = grid.cellSize.y;
                var vOffset       = grid.spacing.y;
                var columns       = grid.constraintCount;
                // Ceiling division: 7 items in 3 columns gives 3 rows. With cell height 100 and
                // spacing 10 the height is 100*3 + 10*4 = 340, because spacing is counted above,
                // between and below the rows.
                var rows          = (items.Count + columns - 1) / columns;
                var bckgHeight    = elementHeight * rows + vOffset * (rows + 1);

                itemsRoot.rectTransform().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, bckgHeight);
                // Stops scroll inertia and resets the content position, so the resized list starts
                // from its anchored origin.
                itemsRoot.GetComponentsInParent<ScrollRect>(true)[0].StopMovement();
                itemsRoot.rectTransform().anchoredPosition = Vector2.zero;
            }

            protected virtual T CreateNewItem()
            {
                // Named by pool index; idx is not set here.
                var newItem = InstantiatePrefab<T>(itemPrefab, itemsRoot, "item_" + itemsAll.Count);
                newItem.OnClickCallback = OnItemClick;
                newItem.selected        = false;
                itemsAll.Add(newItem);
                return newItem;
            }

            /// <summary>
            /// Raises the item click event.
            /// </summary>
            /// <param name="item">Item.</param>
            private void OnItemClick(UIBaseViewListItem item)
            {
                // An item that is not a T becomes null, which clears every selected flag.
                SetSelectedItem(item as T, true);
            }

            protected void UpdateSelectection(bool needUpdate)
            {
                SetSelected(selectedItem);
                // With needUpdate false only the flags change and no callback runs.
                if (needUpdate)
                    OnItemSelectionUpdate();
            }

            protected virtual void OnItemSelectionUpdate()
            {
                if (OnItemSelected_Callback != null)
                    OnItemSelected_Callback(selectedItem);
            }

            private void SetSelected(UIBaseViewListItem item)
            {
                // Every pooled item is updated, hidden ones included, so none keeps a stale
                // selected flag.
                foreach (var temp in itemsAll)
                    temp.selected = temp == item;
            }

            public T GetItemByIndex(int index)
            {
                // Searches the whole pool, hidden items included, by idx; returns null when
                // nothing matches and the first match when several share an idx.
                return itemsAll.FirstOrDefault(item => item.idx == index);
            }
        #endregion
    }
}
