/*
 * Gives a behaviour lazy access to the UIGenericView on its own object, initializing it on first
 * access with the transform of the nearest UIGenericView above it, or with its own transform when
 * it has no parent.
 */
using UnityEngine;

namespace GalraLio.MyGym.View.UI.Base
{
    public abstract class UIGenericMonoBehaviour : MonoBehaviour
    {
        private UIGenericView _genericView;

        public UIGenericView genericView
        {
            get
            {
                if (_genericView != null)
                    return _genericView;

                // Without such a component the lookup repeats on every access.
                _genericView = GetComponent<UIGenericView>();
                if (_genericView != null)
                    _genericView.Init(_genericView.transform.parent != null
                        ? _genericView.transform.parent.GetComponentInParent<UIGenericView>()?.transform
                        : _genericView.transform);
                return _genericView;
            }
        }
    }
}
