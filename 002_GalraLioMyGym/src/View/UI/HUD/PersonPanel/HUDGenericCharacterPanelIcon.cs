using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.HUD.PersonPanel
{
    /// <summary>
    /// One task slot of a character panel: the exercise icon with its tier, a progress text, and
    /// the done mark. An empty slot shows no task and takes emptyColor instead of enabledColor.
    /// </summary>
    public class HUDGenericCharacterPanelIcon : MonoBehaviour
    {
        public Image icon;
        public Image background;
        public Text countText;
        public GameObject doneMark;
        public GameObject[] tierMarks = new GameObject[0];

        [HideInInspector] public Color enabledColor = Color.white;
        [HideInInspector] public Color emptyColor = Color.gray;

        public Sprite exerciseSprite
        {
            set
            {
                if (icon != null)
                    icon.sprite = value;
            }
        }

        /// <summary>Shows the first tier marks (none for tier 0).</summary>
        public int tier
        {
            set
            {
                for (var i = 0; i < tierMarks.Length; i++)
                    tierMarks[i].SetActive(i < value);
            }
        }

        public string txtCount
        {
            set
            {
                if (countText != null)
                    countText.text = value;
            }
        }

        public bool done
        {
            set
            {
                if (doneMark != null)
                    doneMark.SetActive(value);
            }
        }

        public bool empty
        {
            set
            {
                if (icon != null)
                    icon.gameObject.SetActive(!value);
                if (countText != null)
                    countText.gameObject.SetActive(!value);
                if (value)
                {
                    done = false;
                    tier = 0;
                }
                if (background != null)
                    background.color = value ? emptyColor : enabledColor;
            }
        }
    }
}
