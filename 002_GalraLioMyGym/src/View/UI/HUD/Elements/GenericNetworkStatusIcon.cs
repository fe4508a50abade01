using GalraLio.MyGym.Core.Network;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.HUD.Elements
{
    /// <summary>The icon the HUD shows for one network status.</summary>
    [System.Serializable]
    public class GenericNetworkStatusIcon
    {
        public GenericNetworkStatus status;
        public Sprite icon;
    }
}
