/*
 * One row in the sportsmen list. Setters push the name, selection highlight, icon and time icon
 * into named generic view elements. Setting showTimeIcon also records isTraining, so apart from
 * sportType, the time icon is the only state that can be read back. Awake sets Sportsman_0 so that
 * a row shows an icon before any data is assigned.
 */
using UnityEngine;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.Core.Assets;

namespace GalraLio.MyGym.View.UI {
    public class SportsmenViewItem : UIBaseViewListItem {
        private SportsmanType _sportType;

        public bool isTraining { get; private set; }

        public override bool selected {
            set { genericView.SetActive("selected", value); }
        }

        public SportsmanType sportType {
            get {
                return _sportType;
            }

            set {
                SetIcon(value);
                _sportType = value;
            }
        }

        public string text {
            set { genericView.SetText("txtName", value); }
        }

        public bool showTimeIcon {
            set { genericView.SetActive("timeIcon", value);
                  // isTraining mirrors the time icon; there is no other way to set it.
                  isTraining = value;
            }
        }

        protected new void Awake() {
            base.Awake();
            sportType = SportsmanType.Sportsman_0;
        }

        private void SetIcon(SportsmanType value) {
            // When the icon collection singleton is not available, the sprite is left as it was,
            // but the setter still stores the new type.
            if (SingletonResource<GUICollections>.instance != null) {
                var sprite = SingletonResource<GUICollections>.instance.sportsmenIcons.items[(int)value].sprite;
                genericView.SetSprite("icon", sprite);
            }
        }
    }
}
