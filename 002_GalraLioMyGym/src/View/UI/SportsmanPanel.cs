/*
 * Panel showing the selected sportsman's icon and name. After Init receives a character
 * interaction provider, selecting a person who is a sportsman shows the panel with that
 * sportsman's current or next type and name. Any deselection hides it, and the handlers are
 * detached in OnDestroy. The icon comes from the shared GUI collections resource, and the panel
 * hides itself when that resource or the sprite is missing.
 */
using GalraLio.MyGym.Core.Assets;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Presentation.Providers;
using GalraLio.MyGym.View.UI.Base;
using UnityEngine;

namespace GalraLio.MyGym.View.UI
{
    public class SportsmanPanel : UIGenericMonoBehaviour
    {
        public SportsmanType icon { set { SetIcon(value); } }
        public string text { set { genericView.SetText("txtName", value); } }

        private ICharacterInteractionProvider characterInteractionProvider = null;

        void Awake()
        {
            // Setting the default icon at wake also hides the panel if the icon resources are
            // unavailable.
            icon = SportsmanType.Sportsman_0;
        }

        public void Init(ICharacterInteractionProvider characterInteractionProvider)
        {
            // A null provider is ignored, and the panel then gets no selection events.
            if (characterInteractionProvider != null)
            {
                this.characterInteractionProvider = characterInteractionProvider;
                this.characterInteractionProvider.onCharacterSelected += OnCharacterSelected;
                this.characterInteractionProvider.onCharacterDeselected += OnCharacterDeselected;
            }
        }

        void OnDestroy()
        {
            if (this.characterInteractionProvider != null)
            {
                this.characterInteractionProvider.onCharacterSelected -= OnCharacterSelected;
                this.characterInteractionProvider.onCharacterDeselected -= OnCharacterDeselected;
                this.characterInteractionProvider = null;
            }
        }

        private void SetIcon(SportsmanType value)
        {
            if (SingletonResource<GUICollections>.instance == null)
            {
                gameObject.SetActive(false);
                return;
            }

            // Indexes the icon list by the enum's numeric value, so the list order must match
            // SportsmanType.
            var sportsmenIcon = SingletonResource<GUICollections>.instance.sportsmenIcons.items[(int)value].sprite;
            if (sportsmenIcon == null)
            {
                gameObject.SetActive(false);
                return;
            }

            genericView.SetSprite("icon", sportsmenIcon);
        }

        public void OnCharacterSelected(Data.Person.Info.IPersonInfo personInfo, bool focus)
        {
            // Other selections are ignored and leave the panel as it was.
            if (!(personInfo is Data.Person.Info.IPersonSportsmanInfo))
                return;
            var sportsmanInfo = personInfo as Data.Person.Info.IPersonSportsmanInfo;
            if (sportsmanInfo != null)
			{
				// The panel is activated before the icon is set, so SetIcon can still hide it when
				// the sprite is missing.
				gameObject.SetActive(true);
				icon = sportsmanInfo.currentOrNextSportsmanType;
                text = sportsmanInfo.name;
            }
        }

        public void OnCharacterDeselected(Data.Person.Info.IPersonInfo personInfo)
        {
            // Hides the panel for any deselected person, sportsman or not.
            gameObject.SetActive(false);
        }
    }
}
