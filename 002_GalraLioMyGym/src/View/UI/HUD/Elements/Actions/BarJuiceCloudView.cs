using System.Collections.Generic;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.View.UI.OverheadUI;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.HUD.Elements.Actions
{
    /// <summary>
    /// Overhead cloud over the juice bar with the ready juices (icon and count each); a click on
    /// btn collects them. Slots beyond the ready kinds are hidden, and so is the cloud when none
    /// are ready.
    /// </summary>
    public class BarJuiceCloudView : MonoBehaviour
    {
        public Button btn;
        public Image[] slotIcons = new Image[0];
        public Text[] slotCounts = new Text[0];
        public GameObject content;

        public List<StorageItemInfo> items
        {
            set
            {
                for (var i = 0; i < slotIcons.Length; i++)
                {
                    var shown = value != null && i < value.Count;
                    slotIcons[i].gameObject.SetActive(shown);
                    if (!shown)
                        continue;
                    slotIcons[i].sprite = Storable.GetIcon(value[i].type);
                    if (i < slotCounts.Length)
                        slotCounts[i].text = value[i].count.ToString();
                }
                if (content != null)
                    content.SetActive(value != null && value.Count > 0);
            }
        }

        [System.Serializable]
        public class Holder : OverheadIconInstanceHolder<BarJuiceCloudView>
        {
            public Holder() { }
            public Holder(BarJuiceCloudView prefab, MonoBehaviour owner = null, bool persistent = false) : base(prefab, owner, persistent) { }
        }
    }
}
