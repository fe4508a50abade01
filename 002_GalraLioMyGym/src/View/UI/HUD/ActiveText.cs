/*
 * Every frame, polls a text getter and shows its result on a child Text, hiding that Text whenever
 * the result is null or empty.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.HUD
{
    [AddComponentMenu("Kingdom/View/UI/HUD/Active Text")]
    [DisallowMultipleComponent]
    public class ActiveText : MonoBehaviour
    {
        public ActiveTextDelegate textGetter;

        protected Text text_;

        protected string timeValue
        {
            set {
                // try to get it once
                if (text_ == null) {
                    // try to locate it
                    text_ = GameObjectExtension.GetComponentInSelfOrChild<Text>(gameObject, "ActiveText");
                    // If no Text is found the value is dropped, and the lookup is retried on the
                    // next frame's assignment.
                    if (text_ == null)
                        return;
                }

                text_.text = value;
                text_.gameObject.SetActive(!string.IsNullOrEmpty(value));
            }
        }

        void Update()
        {
            timeValue = textGetter != null ? textGetter() : string.Empty;
        }
    }
}
