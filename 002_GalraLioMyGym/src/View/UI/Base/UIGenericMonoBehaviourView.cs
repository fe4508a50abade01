/*
 * Gives views built on strange's mediation View the same lazy lookup and initialization of the
 * UIGenericView on their own object. When a parent exists but no UIGenericView lies above, Init
 * receives null.
 */
using UnityEngine;
using strange.extensions.mediation.impl;


namespace GalraLio.MyGym.View.UI.Base
{
    public abstract class UIGenericMonoBehaviourView : strange.extensions.mediation.impl.View
    {
        private UIGenericView _genericView;

        public UIGenericView genericView
        {
            get
            {
                if (_genericView != null)
                    return _genericView;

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
