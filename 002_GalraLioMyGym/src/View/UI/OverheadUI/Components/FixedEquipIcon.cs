using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.OverheadUI.Components
{
    /// <summary>
    /// Overhead icon over equipment a friend has fixed: shows the friend's avatar, and a click
    /// confirms the fix.
    /// </summary>
    public class FixedEquipIcon : MonoBehaviour
    {
        public Button button;
        public Image avatarImage;

        public Button.ButtonClickedEvent OnClick => button.onClick;

        public Sprite Avatar
        {
            set
            {
                avatarImage.sprite = value;
                avatarImage.enabled = value != null;
            }
        }
    }
}
