using UnityEngine;

namespace GalraLio.MyGym.View.UI.GlobalView
{
    /// <summary>The icon a zone's sign shows.</summary>
    [System.Serializable]
    public class ZoneIcon
    {
        public GameZone Zone;
        public Sprite Icon;
    }
}
