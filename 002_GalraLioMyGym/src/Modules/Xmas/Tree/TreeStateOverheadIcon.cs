/*
 * Inspector-editable pair that links a tree icon state to the prefab shown for it.
 */
using System;
using GalraLio.MyGym.View.UI.OverheadUI;

namespace GalraLio.MyGym.Modules.Xmas.Tree
{
    [Serializable]
    public class TreeStateOverheadIcon
    {
        public XmasTreeIcon State;
        public OverheadUIIcon Prefab;
    }
}
