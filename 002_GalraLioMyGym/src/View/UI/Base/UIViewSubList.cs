using System.Collections.Generic;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.Base
{
    /// <summary>
    /// A pooled list of items inside a view (not a window of its own). Items already under
    /// itemsRoot join the pool; more are made from itemPrefab, or copied from the first item when
    /// there is no prefab. items is the shown part of the pool, in order.
    /// </summary>
    public abstract class UIViewSubList<T> : UIGenericMonoBehaviour where T : UIBaseViewListItem
    {
        public GameObject itemPrefab;

        [HideInInspector] public Transform itemsRoot;

        [HideInInspector] public List<T> items = new List<T>();

        public UIBaseViewList<T>.OnItemSelectedDelegate OnItemSelected_Callback;

        private readonly List<T> itemsAll = new List<T>();
        private bool poolCollected;

        public T this[int index] => items[index];

        public int Count() => items.Count;

        public void UpdateItemsCount(int count)
        {
            CollectPlacedItems();
            while (itemsAll.Count < count)
                if (!CreateNewItem())
                    break; // no prefab and no placed item to copy: the list stays short

            items.Clear();
            for (var i = 0; i < itemsAll.Count; i++)
            {
                var shown = i < count;
                itemsAll[i].gameObject.SetActive(shown);
                if (shown)
                    items.Add(itemsAll[i]);
            }
            OnItemsCountUpdated();
        }

        protected virtual void OnItemsCountUpdated()
        {
        }

        private void CollectPlacedItems()
        {
            if (poolCollected)
                return;
            poolCollected = true;
            var root = Root;
            for (var i = 0; i < root.childCount; i++)
            {
                var item = root.GetChild(i).GetComponent<T>();
                if (item != null)
                    Register(item);
            }
        }

        private Transform Root => itemsRoot != null ? itemsRoot : transform;

        private bool CreateNewItem()
        {
            var template = itemPrefab != null ? itemPrefab : itemsAll.Count > 0 ? itemsAll[0].gameObject : null;
            if (template == null)
            {
                Debug.LogError($"{GetType().Name}: no item prefab to make list items from");
                return false;
            }
            Register(UIBaseView.InstantiatePrefab<T>(template, Root, "item_" + itemsAll.Count));
            return true;
        }

        private void Register(T item)
        {
            item.idx = itemsAll.Count;
            item.OnClickCallback = OnItemClick;
            itemsAll.Add(item);
        }

        private void OnItemClick(UIBaseViewListItem item)
        {
            foreach (var shown in items)
                shown.selected = shown == item;
            OnItemSelected_Callback?.Invoke(item as T);
        }
    }
}
