using GalraLio.MyGym.View.Actors.Helpers;
using GalraLio.MyGym.View.UI.Base;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.HUD.PersonPanel
{
    /// <summary>
    /// A panel of the HUD's person panel about the selected character: its name, its portrait
    /// (placed in the "portrait" part) and the panel's background colour.
    /// </summary>
    [RequireComponent(typeof(UIGenericView))]
    public abstract class HUDCharacterPanelBase : UIGenericMonoBehaviour
    {
        protected Image bgImage;

        private CharacterPortrait shownPortrait;

        public string personName
        {
            set { genericView.SetText("personName", value); }
        }

        public Color bgColor
        {
            get { return bgImage != null ? bgImage.color : Color.white; }
            set
            {
                if (bgImage != null)
                    bgImage.color = value;
            }
        }

        /// <summary>Shows this portrait in the panel instead of the one shown before.</summary>
        public CharacterPortrait portrait
        {
            set
            {
                if (shownPortrait != null && shownPortrait != value)
                    shownPortrait.Hide();
                shownPortrait = value;
                if (value != null)
                    value.Show(genericView.GetTransform("portrait"));
            }
        }

        protected virtual void Awake()
        {
            if (bgImage == null)
                bgImage = GetComponent<Image>();
        }
    }
}
