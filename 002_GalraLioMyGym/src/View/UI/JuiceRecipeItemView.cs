/*
 * An item view for a juice recipe that takes its icon image and drag handler from the generic
 * view's icon element, and exposes setters for the sprite and an attention marker.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.Juice;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI
{
    [DisallowMultipleComponent, RequireComponent(typeof(UIGenericView))]
    public class JuiceRecipeItemView : UIGenericMonoBehaviour
    {
        public Sprite icon { set {image.sprite = value;} }

        public bool attention {set { genericView.SetActive("attention", value);} }

        private Image image;
        public JuiceDragHandler dragHandler;

        public GameObject imgObj { get { return image.gameObject; } }
        
        [UsedImplicitly]
        private void Awake()
        {
            image = genericView.GetComponent<Image>("icon");
            dragHandler = genericView.GetComponent<JuiceDragHandler>("icon");
        }
    }
}
