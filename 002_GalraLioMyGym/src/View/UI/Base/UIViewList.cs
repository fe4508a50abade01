using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.Base
{
    /// <summary>
    /// A pooled list of items inside a view whose items root grows to fit its rows when it is laid
    /// out by a column-constrained grid.
    /// </summary>
    public abstract class UIViewList<T> : UIViewSubList<T> where T : UIBaseViewListItem
    {
        protected override void OnItemsCountUpdated()
        {
            var grid = itemsRoot != null ? itemsRoot.GetComponent<GridLayoutGroup>() : null;
            if (grid == null || grid.constraintCount <= 0)
                return;
            var rows = (items.Count + grid.constraintCount - 1) / grid.constraintCount;
            var height = grid.cellSize.y * rows + grid.spacing.y * (rows + 1);
            ((RectTransform) itemsRoot).SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
        }
    }
}
