/*
 * Finds the scene's GUIRoot by the object name _GUIRoot on first use and keeps it, so later reads
 * skip the search.
 */
using GalraLio.MyGym.View.UI;
using UnityEngine;

namespace GalraLio.MyGym.Presentation.Base
{
    public struct BasePresentationCommon
    {
        private GUIRoot _gui;

        public GUIRoot gui => GetGUI();

        private GUIRoot GetGUI()
        {
            if (_gui != null)
            {
                return _gui;
            }
            _gui = GameObjectExtension.FindComponent<GUIRoot>("_GUIRoot");
            return _gui;
        }
    }
}
