using GalraLio.MyGym.View.UI.Base;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.HUD.PersonPanel
{
    /// <summary>
    /// The HUD's panel about the selected character: either the visitor page or the trainer page
    /// is shown, and neither once the character is deselected.
    /// </summary>
    public class HUDPersonPanel : UIGenericMonoBehaviour
    {
        public HUDVisitorPanel visitor;
        public HUDTrainerPanel trainer;

        private void Awake()
        {
            if (visitor == null)
                visitor = GetComponentInChildren<HUDVisitorPanel>(true);
            if (trainer == null)
                trainer = GetComponentInChildren<HUDTrainerPanel>(true);
        }

        public void ShowVisitor() => Show(visitor);

        public void ShowTrainer() => Show(trainer);

        public void OnCharacterDeselected() => Show(null);

        private void Show(HUDCharacterPanelBase shown)
        {
            gameObject.SetActive(shown != null);
            if (visitor != null)
                visitor.gameObject.SetActive(visitor == shown);
            if (trainer != null)
                trainer.gameObject.SetActive(trainer == shown);
        }
    }
}
