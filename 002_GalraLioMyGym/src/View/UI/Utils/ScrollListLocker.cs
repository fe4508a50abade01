using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.View.UI.Utils
{
    /// <summary>
    /// Locks a scroll list while its content is rebuilt: while Locked, the ScrollRect neither
    /// scrolls nor keeps moving.
    /// </summary>
    public class ScrollListLocker : MonoBehaviour
    {
        [SerializeField] private ScrollRect scrollRect;

        public bool Locked
        {
            get { return Scroll != null && !Scroll.enabled; }
            set
            {
                if (Scroll == null)
                    return;
                if (value)
                    Scroll.StopMovement();
                Scroll.enabled = !value;
            }
        }

        private ScrollRect Scroll => scrollRect != null ? scrollRect : scrollRect = GetComponentInChildren<ScrollRect>(true);
    }
}
